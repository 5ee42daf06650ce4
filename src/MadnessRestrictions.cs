/*
 * Three madness restrictions, each answering CanApply: no conflicting madness present, no listed
 * zone, and a squad-wide limit on how often a madness was applied.
 */
using System;
using UniLinq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Balance;


public class RestrictMadnessByOther : IMadnessRestriction
{
    public Madness[] list;
    public bool checkAllCharacters;


    public bool CanApply(CharacterEntity character, Madness madness)
    {
        // With checkAllCharacters, any squad character holding any listed madness blocks it;
        // otherwise only the given character is checked.
        if (checkAllCharacters)
        {
            var res = list.All(m => R.game.env.squad.Characters.All(c => !c.HasEffect(m)) );
            if (!res)
                LogModule<LogModuleConfigs.Global>.i("MadnessRestricted By Other!");
            return res;
        }
        return list.All(m => !character.HasEffect(m));
    }
}

public class RestrictMadnessByZone : IMadnessRestriction
{
    public Balance.ArcticZoneConfig[] zones;

    public bool CanApply(CharacterEntity character, Madness madness)
    {
        var zone = R.game.world.CurrentZone;

        // Having no current zone also blocks the madness.
        return zone != null && !zones.Contains(zone.Shape.config);
    }
}
public class RestrictByCount : IMadnessRestriction
{
    public int numberOfTriggering;

    public bool CanApply(CharacterEntity character, Madness madness)
    {
        var dict = 0;
        foreach (var h in R.game.env.squad.Heroes)
        {
            int times;
            // A hero without an entry leaves times at 0. With numberOfTriggering 2, a total of 1
            // allows the madness and a total of 2 does not.
            h.EffectAppliedTimes.TryGetValue((Balance.Effect)madness, out times);
            dict += times;
        }
        return dict < numberOfTriggering;
    }
}
