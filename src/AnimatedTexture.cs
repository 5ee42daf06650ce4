using System;
using UnityEngine;

/// <summary>
/// A sprite-sheet animation: the sheet texture and how fast its frames run.
/// </summary>
[Serializable]
public class AnimatedTexture
{
    public Texture texture;

    public float framesPerSecond = 16f;
}
