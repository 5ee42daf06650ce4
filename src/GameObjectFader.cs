/*
 * Fades every UI graphic and colour-carrying renderer material under an object toward a target
 * alpha. Fade creates the shared runner on first use and stops any fade already running on that
 * object. It then gathers the graphics and materials and either sets the alpha at once or starts
 * FadeRoutine, recording it in fades. FadeRoutine captures the starting alphas, steps SetAlpha
 * each frame, and removes its own entry when done.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the alpha fades of GameObjectExtensions.DOFade, one at a time per object: a new fade of an
/// object replaces the one running. Lives on a hidden object kept across scenes.
/// </summary>
public class GameObjectFader : MonoBehaviour
{
    private static GameObjectFader instance;

    /// <summary>
    /// The running fade per target. An entry exists only while its coroutine runs, so Fade can stop
    /// it before starting another.
    /// </summary>
    private readonly Dictionary<GameObject, Coroutine> fades = new Dictionary<GameObject, Coroutine>();

    /// <summary>
    /// Sets the alpha of every UI graphic and renderer material under target to alpha over
    /// duration seconds of game time, or at once when duration is not positive.
    /// </summary>
    public static void Fade(GameObject target, float alpha, float duration)
    {
        if (instance == null)
        {
            GameObject runner = new GameObject("[GameObjectFader]");
            DontDestroyOnLoad(runner);
            instance = runner.AddComponent<GameObjectFader>();
        }
        Coroutine running;
        if (instance.fades.TryGetValue(target, out running))
        {
            instance.StopCoroutine(running);
            instance.fades.Remove(target);
        }
        // Passing true includes inactive children, so they fade as well.
        Graphic[] graphics = target.GetComponentsInChildren<Graphic>(true);
        List<Material> materials = new List<Material>();
        foreach (Renderer renderer in target.GetComponentsInChildren<Renderer>(true))
        {
            foreach (Material material in renderer.materials)
            {
                if (material.HasProperty("_Color"))
                {
                    materials.Add(material);
                }
            }
        }
        // The instant path stores no entry, and any running fade was already stopped above.
        if (duration <= 0f)
        {
            SetAlpha(graphics, materials, null, alpha, 1f);
            return;
        }
        instance.fades[target] = instance.StartCoroutine(instance.FadeRoutine(target, graphics, materials, alpha, duration));
    }

    private IEnumerator FadeRoutine(GameObject target, Graphic[] graphics, List<Material> materials, float alpha, float duration)
    {
        // Graphics come first, then materials at offset graphics.Length: with 2 graphics and 3
        // materials, material 1's starting alpha sits at index 3.
        float[] from = new float[graphics.Length + materials.Count];
        for (int i = 0; i < graphics.Length; i++)
        {
            from[i] = graphics[i].color.a;
        }
        for (int i = 0; i < materials.Count; i++)
        {
            from[graphics.Length + i] = materials[i].color.a;
        }
        // Time.deltaTime is scaled game time, so a time scale of zero stalls the fade. Example:
        // duration 2 and time 0.5 give progress 0.25, so alpha 1 fading to 0 reads 0.75.
        for (float time = 0f; time < duration && target != null; time += Time.deltaTime)
        {
            SetAlpha(graphics, materials, from, alpha, time / duration);
            yield return null;
        }
        if (target != null)
        {
            SetAlpha(graphics, materials, from, alpha, 1f);
        }
        this.fades.Remove(target);
    }

    private static void SetAlpha(Graphic[] graphics, List<Material> materials, float[] from, float alpha, float progress)
    {
        for (int i = 0; i < graphics.Length; i++)
        {
            // Skips children destroyed while the fade runs.
            if (graphics[i] != null)
            {
                Color color = graphics[i].color;
                // A null from marks the instant path, where alpha is set directly.
                color.a = from == null ? alpha : Mathf.Lerp(from[i], alpha, progress);
                graphics[i].color = color;
            }
        }
        for (int i = 0; i < materials.Count; i++)
        {
            if (materials[i] != null)
            {
                Color color = materials[i].color;
                color.a = from == null ? alpha : Mathf.Lerp(from[graphics.Length + i], alpha, progress);
                materials[i].color = color;
            }
        }
    }
}
