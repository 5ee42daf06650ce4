using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sound as the clips it may play; an empty list means silence.
/// </summary>
[Serializable]
public class SoundConfig
{
    public List<AudioClip> clips = new List<AudioClip>();
}
