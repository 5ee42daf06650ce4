using UnityEngine;

namespace Balance
{
    /// <summary>
    /// The effects a character spreads to others around it (see EffectApplier).
    /// </summary>
    public class EffectApplierSettings : BalanceObject<EffectApplierSettings>
    {
        [SerializeField]
        private EffectIntroducer[] introducers = new EffectIntroducer[0];

        public virtual EffectIntroducer[] Introducers
        {
            get { return this.introducers; }
        }
    }
}
