/*
 * Reuses the prop matching and placement of AttachToPropStoryEventPlayer, so it survives Awake
 * only when a matching prop is found.
 */
using DG.Tweening;
using UnityEngine;

public class FadeInObject : AttachToPropStoryEventPlayer
{
    protected override void Play()
    {
    }
}
