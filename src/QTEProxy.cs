/*
 * Stands in for a QTE entry by forwarding each overridden member to whatever TableProxy returns
 * for this object. Nothing is cached, so a change of the table shows on the next read.
 */
using System.Collections.Generic;
using Balance;
using UnityEngine;

/// <summary>
/// Forwards every member to the live entry from the balance table (single-player or co-op one);
/// each access performs a new lookup.
/// </summary>
public class QTEProxy : Balance.QTE
{
    private Balance.QTE Current
    {
        get
        {
            // The proxy itself is the key; two reads in a row may land on different entries if the
            // table changes between them.
            return Balance.SingletonBalanceObject<TableProxy>.Instance.Get(this);
        }
    }

    public override bool LockInput { get { return Current.LockInput; } }

    public override bool UseQTEOnlyForLocalPlayer { get { return Current.UseQTEOnlyForLocalPlayer; } }

    public override bool UseInMultiplayer { get { return Current.UseInMultiplayer; } }

    public override bool ShowQTEInScreenCenter { get { return Current.ShowQTEInScreenCenter; } }

    public override bool hideOtherQTE { get { return Current.hideOtherQTE; } }

    public override float Probability { get { return Current.Probability; } }

    public override List<IQTECondition> Conditions { get { return Current.Conditions; } }

    public override bool IsCoinQTE { get { return Current.IsCoinQTE; } }

    public override ICharacterModifyAction OnAppearAction { get { return Current.OnAppearAction; } }

    public override QTEButton YesButton { get { return Current.YesButton; } }

    public override QTEButton NoButton { get { return Current.NoButton; } }

    public override bool UseCustomPrefab { get { return Current.UseCustomPrefab; } }

    public override AssetRef<QTEDialogWindow> CustomQTEDialogWindow { get { return Current.CustomQTEDialogWindow; } }
}
