/*
 * Balance object listing the achievements as a set, so each one appears at most once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[Serializable]
public class Achievements: Balance.BalanceObject<Achievements>
{
    public HashSet<Achievement> Achs { get; private set; }
}
