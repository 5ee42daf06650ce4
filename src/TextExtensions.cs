using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public static class TextExtensions
{
    /// <summary>
    /// Coroutine that types value into text letter by letter over time seconds.
    /// </summary>
    public static IEnumerator SmoothText(this Text text, string value, float time)
    {
        float elapsed = 0f;
        text.text = string.Empty;
        while (elapsed < time)
        {
            text.text = value.Substring(0, Mathf.FloorToInt(value.Length * elapsed / time));
            yield return null;
            elapsed += Time.deltaTime;
        }
        text.text = value;
    }
}
