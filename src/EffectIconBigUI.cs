/*
 * Shows a large icon for one effect, names its tutorial tooltip place after the effect, and copies
 * the effect's full description into the DescriptionToolTip on the same object. Unless force is
 * set, it then blinks blinkTimes times through the game panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class EffectIconBigUI : MonoBehaviour
{
    [SerializeField] Image light;
    [SerializeField] Image icon;
    [SerializeField] TutorialTooltipPlace tooltipPlace;
    [SerializeField] int blinkTimes = 3;
    [SerializeField] float blinkSpeed = 0.05f;
    [SerializeField] float blinkMinValue;

    [HideInInspector] public Balance.Effect effect;

    public void Ctor(Balance.Effect effect, bool force)
    {
        icon.sprite = effect.Icon;
        this.effect = effect;
        if (tooltipPlace != null)
            tooltipPlace.placeName = "effect_" + effect.name;
        // Needs a DescriptionToolTip on this object; assigning Text clears any localization key
        // there, so the description is shown as given.
        GetComponent<DescriptionToolTip>().Text = effect.FullDescription;
        if (force)
            return;
        Appear();
    }

    protected virtual void Appear()
    {
        SceneObj<GamePanel>.SceneInstance.BlinkUnscaled(gameObject, blinkTimes, blinkSpeed, blinkMinValue);
    }
}
