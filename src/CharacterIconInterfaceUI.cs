using UnityEngine;

/// <summary>
/// The big portrait of the hero under control: its task, its effects and its madness icons.
/// It follows the controlled hero by itself.
/// </summary>
public class CharacterIconInterfaceUI : CharacterIconBaseUI
{
    [SerializeField]
    private EffectsContainerUI effectsContainer;

    [SerializeField]
    private EffectsContainerUI madnessContainer;

    public EffectsContainerUI MadnessContainer
    {
        get { return this.madnessContainer; }
    }

    protected override void Update()
    {
        Hero hero = InputController.CurrentCharacter;
        if (hero != this.CurrentCharacter)
        {
            this.CurrentCharacter = hero;
            if (hero != null)
            {
                this.characterHighlighter = hero.GetComponent<ObjectHighlight>();
                this.SetHeroButton(hero);
            }
        }
        if (this.CurrentCharacter == null)
        {
            return;
        }
        base.Update();
        this.effectsContainer.FillEffects(this.CurrentCharacter.Entity);
        this.madnessContainer.FillEffects(this.CurrentCharacter.Entity);
    }
}
