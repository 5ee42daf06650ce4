/*
 * Maps proxy keys to balance objects and keeps two variants per key: the pair's Key is returned
 * outside multiplayer or when no game exists, and its Value when the current regime is
 * MultiPlayer.
 */
using System.Collections.Generic;
using UnityEngine;

public class TableProxy : Balance.SingletonBalanceObject<TableProxy>
{
    class Table<U, T>
    {
        [SerializeField]
        Dictionary<U, KeyValuePair<T, T>> dict;

        public T GetT(U proxy)
        {
            var isMp = R.game != null && R.game.regime is MultiPlayer;
            // A proxy missing from the table makes the dictionary indexer throw
            // KeyNotFoundException.
            var t = dict[proxy];
            return isMp ? t.Value : t.Key;
        }
    }

    [SerializeField]
    Table<EffectProxy, Balance.Effect> effects;
    [SerializeField]
    Table<QTEProxy, Balance.QTE> qtes;
    [SerializeField]
    Table<CharStateConfigProxy, Balance.CharStateConfig> states;
    [SerializeField]
    Table<EffectApplierSettingsProxy, Balance.EffectApplierSettings> settings;

    public Balance.Effect Get(EffectProxy proxy) { return effects.GetT(proxy); }
    public Balance.QTE Get(QTEProxy proxy) { return qtes.GetT(proxy); }
    public Balance.CharStateConfig Get(CharStateConfigProxy proxy) { return states.GetT(proxy); }
    public Balance.EffectApplierSettings Get(EffectApplierSettingsProxy proxy) { return settings.GetT(proxy); }
}
