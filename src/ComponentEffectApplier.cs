using UnityEngine;

/// <summary>
/// Applies a character's screen or sound effects on the object that renders them (the camera or
/// the audio listener) while Enable is set, that is while the character is the selected one.
/// </summary>
public class ComponentEffectApplier
{
    public GameObject targetGameObject;

    public bool Enable { get; set; }
}
