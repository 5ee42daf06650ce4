/*
 * Animated name label for a prop that replays each time it is enabled. It waits delayTime, grows
 * the start rect's height over growthTime, shows the end part, then types the localized name into
 * the text over timeForText. Ctor must run first to store the name, the starting height and a
 * mirroring scale for left or bottom placement. OnDisable turns the label edge-on and restores the
 * starting height, so the next enable starts again from the beginning.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class PropsLabel : MonoBehaviour
{
    [SerializeField] private RectTransform start;
    [SerializeField] private RectTransform end;
    [SerializeField] private Text text;
    [SerializeField] private float minHeight;
    [SerializeField] private float delayTime;
    [SerializeField] private float growthTime;
    [SerializeField] private float timeForText;

    private float startHeight;
    private Vector3 labelLocalScale;
    private float radialFDistance;
    private string propsName;

    public Text Text
    {
        get { return this.text; }
    }

    public Coroutine Appearance
    {
        get;
        private set;
    }

    private TaskLocatorRadialLayout radial;

    public void SetText(string textId)
    {
        this.propsName = LC.T(textId);
    }
    
    public void Ctor(string textId, TaskLocatorRadialLayout radial = null, bool directionLeft = false, bool directionBottom = false)
    {
        this.SetText(textId);
        this.startHeight = this.start.sizeDelta.y;
        this.text.text = string.Empty;
        this.radial = radial;
        // A negative axis mirrors the label toward the left or the bottom. OnEnable applies the
        // same scale to the text as well.
        this.labelLocalScale = new Vector3(directionLeft ? -1 : 1, directionBottom ? -1 : 1, 1);
        if (directionBottom)
        {
            this.end.GetComponent<VerticalLayoutGroup>().padding.bottom = -70;
        }
    }

    private void OnEnable()
    {
        this.transform.localPosition = Vector3.zero;
        this.transform.localScale = this.labelLocalScale;
        this.text.transform.localScale = this.labelLocalScale;
        this.Appearance = this.StartCoroutine(this.Animation());
    }

    private void OnDisable()
    {
        // Turned 90 degrees on Y so the label stays edge-on until Animation resets the rotation
        // after the delay.
        this.transform.localEulerAngles = Vector3.up * 90;
        if (this.end != null)
        {
            this.end.gameObject.SetActive(false);
        }
        if (this.start == null)
        {
            return;
        }
        var size = this.start.sizeDelta;
        size.y = this.startHeight;
        this.start.sizeDelta = size;
        this.text.text = string.Empty;
    }

    private IEnumerator Animation()
    {
        // Zero-duration fades hide the label during the delay and show it at once afterwards.
        this.gameObject.DOFade(0, 0);
        yield return new WaitForSeconds(this.delayTime);
        this.gameObject.DOFade(1, 0);
        this.transform.localEulerAngles = Vector3.zero;
        if (this.radial != null)
        {
            var activeChildren = 0;
            for (var i = 0; i < this.radial.transform.childCount; i++)
            {
                if (this.radial.transform.GetChild(i).gameObject.activeInHierarchy)
                {
                    activeChildren++;
                }
            }
            if (activeChildren> 1)
            {
                // Circumradius of a regular polygon with side distance and one corner per active
                // child. For example, distance 100 with 4 children gives 100/(2·sin 45°) ≈ 70.7.
                // With one or no active child, the previous value (initially 0) is kept.
                this.radialFDistance = this.radial.distance / (2 * Mathf.Sin(Mathf.PI / activeChildren));
            }
        }
        var time = 0f;
        var height = this.radialFDistance + this.minHeight;
        var startSize = this.start.sizeDelta;
        do
        {
            time += Time.deltaTime;
            // On the last frame the fraction passes 1 and Lerp clamps it, so the height ends
            // exactly at the target.
            var size = Mathf.Lerp(startSize.y, height, time / this.growthTime);
            this.start.sizeDelta = new Vector2(startSize.x, size);
            yield return null;
        } while (time < growthTime);

        this.end.SetActive(true);

        yield return text.SmoothText(this.propsName, this.timeForText);
    }
}
