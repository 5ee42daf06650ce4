/*
 * Picks a QTE for an event and records each pick in a history that the QTE conditions read.
 * Candidates are filtered by their conditions, then one is drawn by cumulative probability from
 * the logic random, whose value is logged for sync.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

public class QTEController
{
    [SerializeField]
    List<Balance.QTE> qteHistory = new List<Balance.QTE>();

    public ReadOnlyCollection<Balance.QTE> History
    {
        get { return qteHistory.AsReadOnly(); }
    }

    public Balance.QTE GetSuitableQTE(IEnumerable<Balance.QTE> qtes)
    {
        var suitableQTEs = qtes.Where(qte => qte.Conditions == null || qte.Conditions.All(condition => condition.IsSuitable(qte, this)));

        if (!suitableQTEs.Any())
            return null;

        var probabilities = new List<KeyValuePair<Balance.QTE, float>>();
        float acc = 0;

        foreach (var qte in suitableQTEs)
        {
            acc += qte.Probability;
            probabilities.Add(new KeyValuePair<Balance.QTE, float>(qte, acc));
        }

        // syncronize qte random
        var rand = R.game.regime.GetLogicRandom().NextFloat();
        R.game.regime.NetLog("SYNC_RANDOM_QTE " + rand.ToString());
        // Each candidate owns the range from acc minus its Probability up to acc; weights 0.2 and
        // 0.5 give 0 to 0.2 and 0.2 to 0.7, so 0.4 picks the second, and 0.8 finds nothing and
        // returns null.
        var selected = probabilities.Find(probability => rand >= (probability.Value - probability.Key.Probability) && rand < probability.Value);

        if (selected.Key != null)
        {
            qteHistory.Add(selected.Key);
            return selected.Key;
        }

        return null;
    }
}
