using UnityEngine;

/// <summary>
/// Makes positional (3D) audio sources on objects of their own, so a source can be destroyed
/// without its owner.
/// </summary>
public static class AudioSourceCreator
{
    /// <summary>
    /// A new object with a 3D source, a child of parent at its origin when parent is given.
    /// </summary>
    public static AudioSource Create3DAudioSource(GameObject parent = null)
    {
        GameObject sourceObject = new GameObject("AudioSource");
        if (parent != null)
        {
            sourceObject.transform.SetParent(parent.transform, false);
        }
        AudioSource source = sourceObject.AddComponent<AudioSource>();
        source.spatialBlend = 1f;
        return source;
    }

    /// <summary>
    /// Plays sound from owner's position on a new source, which is removed when a single play ends.
    /// </summary>
    public static float PlaySound(SoundManager manager, GameObject owner, SoundConfig sound, bool loop = false)
    {
        AudioSource source = Create3DAudioSource(owner);
        float time = manager.PlaySound(source, sound, loop);
        if (!loop)
        {
            Object.Destroy(source.gameObject, time);
        }
        return time;
    }
}
