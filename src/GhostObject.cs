/*
 * Shows a fading ghost at a matched prop. Play fades the ghost model and its light in over
 * fadeTime and can switch its animator to one animation. With the Time disappearance it also
 * schedules a fade-out and destruction. With None nothing is scheduled and the ghost stays.
 */
using DG.Tweening;
using UnityEngine;
using FullInspector;

public class GhostObject : AttachToPropStoryEventPlayer
{
    [Tooltip("Время, за которое появляется и исчезает призрак.")]
    [SerializeField]
    float fadeTime;

    [SerializeField]
    [InspectorRange(0f, 1f)]
    [InspectorTooltip("Максимальная прозрачность призрака.")]
    float fadeAppearanceScale;

    [SerializeField]
    DisappearanceType disappearance;

    [SerializeField]
    [InspectorShowIf("disappearance", DisappearanceType.Time)]
    [InspectorTooltip("Время, через которое призрак начнёт исчезать. То есть время жизни призрака = этот параметр + fadeTime * 2.")]
    float disappearanceTime;

    [SerializeField]
    bool useAnimation;
    [InspectorShowIf("useAnimation")]
    [InspectorTooltip("Имя анимации, которую следует включить при появлении.")]
    [SerializeField]
    CharacterInteractionAnimationsType animation;

    [SerializeField]
    GameObject ghost;
    [SerializeField]
    Light ghostLight;

    enum DisappearanceType
    {
        Time,
        None
    }

    protected override void Play()
    {
        // The light's configured intensity is the fade target, so it is read before being zeroed.
        float intensity = ghostLight.intensity;
        ghostLight.intensity = 0;
        ghostLight.DOIntensity(intensity, fadeTime);

        ghost.DOFade(fadeAppearanceScale, fadeTime);

        if (useAnimation)
        {
            var a = ghost.GetComponent<Animator>();

            // Sets every task animation flag, true only for the one whose name matches
            // animation.name.
            foreach (var i in B.gameSettings.tagSettings.TaskAnimationTypes)
            {
                a.SetBool(i, i == animation.name);
            }
        }

        switch (disappearance)
        {
            case DisappearanceType.Time:
                // Example: a disappearanceTime of 5 and a fadeTime of 1 start the fade-out 5 s
                // after Play and destroy the object at 6 s, when the fade-out ends.
                Invoke("Disappear", disappearanceTime);
                Destroy(gameObject, disappearanceTime + fadeTime);
                break;
        }
    }

    void Disappear()
    {
        ghost.DOFade(0, fadeTime);
        ghostLight.DOIntensity(0f, fadeTime);
    }
}
