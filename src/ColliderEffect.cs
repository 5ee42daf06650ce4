/*
 * Feeds EffectZone from 2D trigger contacts: colliders carrying a Character component enter or
 * leave the zone through that character's entity, and any other collider is ignored.
 */
using UnityEngine;
using Balance;

public abstract class ColliderEffect : EffectZone
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        var character = other.GetComponent<Character>();
        if (character == null)
        {
            return;
        }
        CharacterEnter(character.Entity);
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        var character = other.GetComponent<Character>();
        if (character == null)
        {
            return;
        }
        CharacterExit(character.Entity);
    }
}
