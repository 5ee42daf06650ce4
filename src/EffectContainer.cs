using Balance;

/// <summary>
/// Effects a place gives to characters: enter applies its effects when a character comes in, exit
/// when it leaves, each followed by the container's matching action.
/// </summary>
public class EffectContainer
{
    public EffectApplier enter;
    public EffectApplier exit;
    public EffectIntroducerContainer container;

    public void OnCharacterEnter(CharacterEntity character)
    {
        this.enter.Update(character);
        if (this.container.OnEnter != null)
        {
            character.HandleAction(this.container.OnEnter);
        }
    }

    public void OnCharacterExit(CharacterEntity character)
    {
        this.exit.Update(character);
        if (this.container.OnExit != null)
        {
            character.HandleAction(this.container.OnExit);
        }
    }
}
