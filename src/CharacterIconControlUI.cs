/*
 * Drives a controllable hero's portrait on top of the base icon logic. Ctor binds the hero, a
 * health slider process and the effect tooltip. On each frame, Update syncs health, runs the base
 * update, greys out a dead hero and refreshes the effect icon. A change to the visible effects
 * blinks the red back and the effect icon. Selection changes icon alpha and frames, then scales
 * the portrait in unscaled time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Balance;
using UnityEngine;
using UnityEngine.UI;

public class CharacterIconControlUI : CharacterIconBaseUI
{
    [SerializeField]
    private Image healthIcon;

    [SerializeField]
    private Slider health;

    [SerializeField]
    private Image persIcon;

    [SerializeField]
    private Image persFrameImage;

    [SerializeField]
    private Image hotKeyFrameImage;

    [SerializeField]
    private Sprite selectedFrame;

    [SerializeField]
    private Sprite unselectedFrame;

    [SerializeField]
    private Image effectIcon;

    [SerializeField]
    private Sprite manyEffectsIcon;

    private string defaultKey;

    private DescriptionToolTip effectIconTooltip;

    private Coroutine scaleCoroutine;

    private Vector3 startScale = Vector3.one;

    [SerializeField]
    private Vector3 selectedScale = new Vector3(0.8f, 0.8f, 1f);

    [SerializeField]
    private float duration = 0.5f;

    [SerializeField]
    private Text hotKeyNumber;

    private StatSliderProcess process;

    private IEnumerable<Effect> activeEffects;

    /// <summary>
    /// The hotkey is parsed from the label's text, so a label of "3" gives 3.
    /// </summary>
    public int HotKey => Convert.ToInt32(hotKeyNumber.text);

    public void SetKeyText(string text)
    {
	    if (hotKeyNumber != null)
	    {
		    hotKeyNumber.text = text;
	    }
    }

    /// <summary>
    /// This must run before Update, because Update reads CurrentCharacter and the process. The
    /// scale captured here is the one that deselection returns to.
    /// </summary>
    public void Ctor(Hero character)
    {
	    characterHighlighter = character.GetComponent<ObjectHighlight>();
	    CurrentCharacter = character;
	    Stats stats = character.Entity.stats;
	    process = new IconSliderProcess(health, stats[StatType.Health], healthIcon);
	    effectIconTooltip = effectIcon.GetComponent<DescriptionToolTip>();
	    defaultKey = effectIconTooltip.TextLocalizationKey;
	    SetHeroButton(character);
	    // force suppresses the blink for effects that are already present when the icon is
	    // created.
	    FillEffects(force: true);
	    startScale = base.gameObject.transform.localScale;
    }

    protected override void Update()
    {
	    if (process != null)
	    {
		    process.Update();
	    }
	    base.Update();
	    DeadIcon();
	    FillEffects();
    }

    private void DeadIcon()
    {
	    if (CurrentCharacter.IsDead)
	    {
		    persFrameImage.sprite = selectedFrame;
		    hotKeyFrameImage.transform.parent.SetActive(value: false);
		    characterButton.interactable = false;
		    persFrameImage.color = Color.gray;
	    }
    }

    private void FillEffects(bool force = false)
    {
	    IEnumerable<Effect> oldEffects = activeEffects;
	    // Hidden effects and Madness are left out; Madness is shown through the portrait sprite in
	    // the base class.
	    IEnumerable<Effect> enumerable = from effect in CurrentCharacter.Entity.Effects
	    where !effect.effect.hidden && !(effect.effect is Madness)
	    select effect.effect;
	    int num = enumerable.Count();
	    switch (num)
	    {
	    case 1:
		    effectIcon.gameObject.SetActive(value: true);
		    SetEffectIcon((Sprite)enumerable.First().Icon, enumerable.First().FullDescription);
		    break;
	    case 0:
		    effectIcon.gameObject.SetActive(value: false);
		    break;
	    }
	    if (num > 1)
	    {
		    effectIcon.gameObject.SetActive(value: true);
		    // Several effects share a generic icon whose tooltip uses the key captured in Ctor.
		    SetEffectIcon(manyEffectsIcon, LC.T(defaultKey));
	    }
	    activeEffects = enumerable.ToList();
	    // This returns true when the old set has the same count and each old effect is still
	    // present. Old {A,B} against new {B,A} counts as unchanged; old {A} against new {B} counts
	    // as changed.
	    Func<bool> func = delegate
	    {
		    if (oldEffects.Count() != num)
		    {
			    return false;
		    }
		    foreach (Effect oldEffect in oldEffects)
		    {
			    if (!activeEffects.Contains(oldEffect))
			    {
				    return false;
			    }
		    }
		    return true;
	    };
	    // An unchanged, non-empty set returns early, so a steady set never blinks again. An empty
	    // new set falls through but starts nothing.
	    if (num > 0 && oldEffects != null && oldEffects.Any() && func())
	    {
		    return;
	    }
	    if (num == 1)
	    {
		    Effect effect = activeEffects.First();
		    effectIcon.gameObject.SetActive(value: true);
		    SetEffectIcon((Sprite)effect.Icon, effect.FullDescription);
	    }
	    // After creation, any change that leaves at least one visible effect blinks both the red
	    // back and the effect icon.
	    if (!force && num > 0)
	    {
		    characterBlinking = StartCoroutine(CharacterIconBlinking());
		    coroutine = SceneObj<GamePanel>.SceneInstance.StartBlinking(Enumerable.Repeat(effectIcon.gameObject, 1));
	    }
    }

    private void SetEffectIcon(Sprite icon, string text)
    {
	    effectIcon.sprite = icon;
	    effectIconTooltip.Text = text;
    }

    public void SelectDeselect(bool selected)
    {
	    StartCoroutine(SelectDeselectCoroutine(selected));
    }

    private IEnumerator SelectDeselectCoroutine(bool selected)
    {
	    Color taskColor = taskIcon.color;
	    Color persColor = persIcon.color;
	    // Unselected heroes show their task and portrait icons at half alpha.
	    taskColor.a = ((!selected) ? 0.5f : 1f);
	    persColor.a = ((!selected) ? 0.5f : 1f);
	    taskIcon.color = taskColor;
	    persIcon.color = persColor;
	    persFrameImage.sprite = ((!selected) ? unselectedFrame : selectedFrame);
	    hotKeyFrameImage.sprite = ((!selected) ? unselectedFrame : selectedFrame);
	    // A scale animation that is still running is allowed to finish before the new one starts,
	    // so two animations never fight over localScale.
	    if (scaleCoroutine != null)
	    {
		    yield return scaleCoroutine;
	    }
	    if (selected)
	    {
		    scaleCoroutine = StartCoroutine(DoScaleUnscaled(selectedScale, duration));
	    }
	    else
	    {
		    scaleCoroutine = StartCoroutine(DoScaleUnscaled(startScale, duration));
	    }
	    yield return null;
    }

    /// <summary>
    /// Unscaled time keeps the animation moving while Time.timeScale is 0. With a duration of 0.5,
    /// after 0.25 s t is 0.5, which puts the scale halfway. Vector3.Lerp clamps an overshoot past
    /// 1.
    /// </summary>
    private IEnumerator DoScaleUnscaled(Vector3 targetScale, float duration)
    {
	    float time = 0f;
	    Vector3 start = base.transform.localScale;
	    while (time < duration)
	    {
		    time += Time.unscaledDeltaTime;
		    float t = time / duration;
		    base.transform.localScale = Vector3.Lerp(start, targetScale, t);
		    yield return null;
	    }
	    scaleCoroutine = null;
    }
}
