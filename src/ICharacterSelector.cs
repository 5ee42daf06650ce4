using System.Collections.Generic;
using Balance;

/// <summary>
/// Returns the characters it selects from a given sequence of character entities.
/// </summary>
public interface ICharacterSelector
{
    IEnumerable<CharacterEntity> GetCharacters(IEnumerable<CharacterEntity> characters);
}
