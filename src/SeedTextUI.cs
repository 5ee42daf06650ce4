/*
 * Shows R.Seed as text once, at Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class SeedTextUI : MonoBehaviour
{
    [SerializeField]
    Text text;

    void Start ()
    {
        this.text.text = R.Seed.ToString();
    }
}
