using System.Collections.Generic;
using System.Linq;
using Balance;
using UnityEngine;

/// <summary>
/// Row of big effect icons of one character: either its madness effects or its other visible
/// effects. Icons of new effects blink in; those of ended effects are removed.
/// </summary>
public class EffectsContainerUI : MonoBehaviour
{
    [SerializeField]
    private EffectIconBigUI effectIconPrefab;

    [SerializeField]
    private bool madness;

    private readonly Dictionary<Effect, EffectIconBigUI> icons = new Dictionary<Effect, EffectIconBigUI>();

    private CharacterEntity character;

    /// <summary>
    /// Called every frame. Effects already there when the character changes, or when the icons
    /// were cleared from outside, appear without blinking.
    /// </summary>
    public void FillEffects(CharacterEntity character)
    {
        bool force = character != this.character || this.icons.Values.Any(icon => icon == null);
        this.character = character;
        List<Effect> effects = character.Effects.Select(instance => instance.effect).Where(effect => !effect.hidden && (effect is Madness) == this.madness).Distinct().ToList();
        // Icons destroyed from outside (the container cleared) are forgotten too.
        foreach (KeyValuePair<Effect, EffectIconBigUI> pair in this.icons.Where(pair => pair.Value == null || !effects.Contains(pair.Key)).ToList())
        {
            if (pair.Value != null)
            {
                Destroy(pair.Value.gameObject);
            }
            this.icons.Remove(pair.Key);
        }
        foreach (Effect effect in effects.Where(effect => !this.icons.ContainsKey(effect)))
        {
            EffectIconBigUI icon = Instantiate(this.effectIconPrefab);
            icon.SetParent(this.transform);
            icon.transform.localScale = Vector3.one;
            icon.Ctor(effect, force);
            this.icons.Add(effect, icon);
        }
    }
}
