/*
 * Copies the slider's value into the fillAmount of every listed Image each frame. The slider falls
 * back to one on this object when unassigned.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class SyncSliderToImageFill : MonoBehaviour
{
    public Slider slider;

    public List<Image> images;
    void Start()
    {
        if (slider == null)
        {
            slider = GetComponent<Slider>();
        }
    }

    void Update()
    {
        if (images == null)
        {
            return;
        }
        foreach (var image in images)
        {
            image.fillAmount = slider.value;
        }
    }
}
