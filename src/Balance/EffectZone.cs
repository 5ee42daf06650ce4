/*
 * Abstract base for areas that track which characters are inside and tell subclasses when they
 * enter or leave. Derived types call CharacterEnter and CharacterExit, which update
 * charactersInside and then run the abstract hook. Every entry point does nothing until
 * initialized is true, so calls made before then are dropped.
 */
using FullInspector;
using System.Collections.Generic;
using UnityEngine;

namespace Balance
{
    public abstract class EffectZone : BaseBehavior
    {
        protected bool initialized = false;

        protected List<CharacterEntity> charactersInside = new List<CharacterEntity>();

        protected abstract void OnCharacterEnter(CharacterEntity character);
        protected abstract void OnCharacterUpdate(CharacterEntity character, double time);
        protected abstract void OnCharacterExit(CharacterEntity character);

        protected void Update()
        {
            if (!initialized)
            {
                return;
            }
            for (int i = 0; i < charactersInside.Count; i++)
            {
                LogModule<LogModuleConfigs.Global>.e("TODO rewrite zone logic");
            }
        }

        protected void CharacterEnter(CharacterEntity character)
        {
            if (!initialized)
            {
                return;
            }
            // Duplicates are not checked, so a character entering twice is listed twice and its
            // enter hook runs twice.
            charactersInside.Add(character);
            OnCharacterEnter(character);
        }
        protected void CharacterExit(CharacterEntity character)
        {
            if (!initialized)
            {
                return;
            }
            // Removing a character that is not listed changes nothing, but the exit hook still
            // runs.
            charactersInside.Remove(character);
            OnCharacterExit(character);
        }
    }
}
