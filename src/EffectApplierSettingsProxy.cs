/// <summary>
/// Settings whose Introducers are read from the entry the TableProxy singleton returns for this
/// instance. The lookup is repeated on every access, so changes to that entry show at once.
/// </summary>
public class EffectApplierSettingsProxy : Balance.EffectApplierSettings
{
    private Balance.EffectApplierSettings Current
    {
        get
        {
            return Balance.SingletonBalanceObject<TableProxy>.Instance.Get(this);
        }
    }

    public override EffectIntroducer[] Introducers
    {
        get
        {
            return Current.Introducers;
        }
    }
}
