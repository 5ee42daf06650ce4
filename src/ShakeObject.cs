/*
 * Shakes the matched prop's own transform for duration seconds with strength strenght when Play
 * runs.
 */
using DG.Tweening;
using UnityEngine;

public class ShakeObject : AttachToPropStoryEventPlayer
{
    [SerializeField]
    float duration = 2;

    [SerializeField]
    float strenght = 1;

    protected override void Play()
    {
        ((Component)AttachedToProp.Instance).transform.DOShakePosition(duration, strenght);
    }
}
