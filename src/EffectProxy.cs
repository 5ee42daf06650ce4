/*
 * Effect whose overridden properties and methods all forward to the effect the TableProxy
 * singleton returns for this proxy. The effect is looked up again on every access and nothing is
 * cached. Code holding the proxy therefore sees the current entry's tags, flags, texts, icon,
 * actions, lifetime and repeat timings.
 */
using FullInspector;
using Balance;

public class EffectProxy : Balance.Effect
{
    /// <summary>
    /// Each property read runs a fresh table lookup, so several reads in a row can come from
    /// different entries if the table changes between them.
    /// </summary>
    private Balance.Effect Current
    {
        get
        {
            return Balance.SingletonBalanceObject<TableProxy>.Instance.Get(this);
        }
    }

    public override EffectTag[] tags
    {
        get
        {
            return Current.tags;
        }
    }

    public override bool hidden
    {
        get
        {
            return Current.hidden;
        }
    }

    public override bool spread
    {
        get
        {
            return Current.spread;
        }
    }

    public override bool CanApplyOnDead
    {
        get
        {
            return Current.CanApplyOnDead;
        }
    }

    public override bool DontSubstituteTheSame
    {
        get
        {
            return Current.DontSubstituteTheSame;
        }
    }

    public override bool CanStack
    {
        get
        {
            return Current.CanStack;
        }
    }

    public override Balance.AssetRef<UnityEngine.Sprite> Icon
    {
        get
        {
            return Current.Icon;
        }
    }

    public override string Caption
    {
        get
        {
            return Current.Caption;
        }
    }

    public override string Description
    {
        get
        {
            return Current.Description;
        }
    }

    public override string FullDescription
    {
        get
        {
            return Current.FullDescription;
        }
    }

    public override Balance.IEffectRestriction[] EffectsRestrictions
    {
        get
        {
            return Current.EffectsRestrictions;
        }
    }

    public override Balance.ICharacterModifyAction HeroDeselectedAction
    {
        get
        {
            return Current.HeroDeselectedAction;
        }
    }

    public override Balance.ICharacterModifyAction HeroSelectedAction
    {
        get
        {
            return Current.HeroSelectedAction;
        }
    }

    public override bool DontRunHeroSelectedActionOnLoad
    {
        get
        {
            return Current.DontRunHeroSelectedActionOnLoad;
        }
    }

    public override Balance.ILifeTimeGetter LifeTime
    {
        get
        {
            return Current.LifeTime;
        }
    }

    public override Balance.ICharacterModifyAction onApplyAction
    {
        get
        {
            return Current.onApplyAction;
        }
    }

    public override Balance.ICharacterModifyAction preAction
    {
        get
        {
            return Current.preAction;
        }
    }

    public override Balance.ICharacterModifyAction periodicAction
    {
        get
        {
            return Current.periodicAction;
        }
    }

    public override bool RandomRepeatTime
    {
        get
        {
            return Current.RandomRepeatTime;
        }
    }

    /// <summary>
    /// The fixed repeat time and its min/max pair are forwarded as they are; this proxy does not
    /// choose between them.
    /// </summary>
    public override double periodicActionRepeatTime
    {
        get
        {
            return Current.periodicActionRepeatTime;
        }
    }

    public override double periodicActionRepeatTimeMin
    {
        get
        {
            return Current.periodicActionRepeatTimeMin;
        }
    }

    public override double periodicActionRepeatTimeMax
    {
        get
        {
            return Current.periodicActionRepeatTimeMax;
        }
    }

    /// <summary>
    /// The effect and context are passed through unchanged to the resolved effect's check.
    /// </summary>
    public override bool IsRestrict(Balance.Effect effect, CharacterEntity context)
    {
        return Current.IsRestrict(effect, context);
    }

    /// <summary>
    /// Returns whatever lifetime object the resolved effect creates, without wrapping it.
    /// </summary>
    public override Balance.ILifeTime GetLifeTime()
    {
        return Current.GetLifeTime();
    }
}
