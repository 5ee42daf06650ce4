using System;
using UnityEngine;

/// <summary>
/// A texture that goes into saves with its pixels (see Texture2DConverter).
/// </summary>
[Serializable]
public class SerializableTexture2D
{
    public Texture2D Texture;
}
