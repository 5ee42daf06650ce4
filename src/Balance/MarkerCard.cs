/*
 * Declares a balance object type with no fields of its own beyond BalanceObject.
 */
using UnityEngine;

namespace Balance
{
    public class MarkerCard : BalanceObject<MarkerCard>
    {
    }
}
