/*
 * Decides whether a madness may be applied to a character entity.
 */
using Balance;
using UnityEngine;

public interface IMadnessRestriction
{
    bool CanApply(CharacterEntity character, Madness madness);
}
