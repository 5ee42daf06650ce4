/*
 * Serializable snapshots for syncing a character. SyncState bundles item entries, lists of effect
 * and ignored-effect ids, and CharacterStats, which holds an NPC flag, a current time, and health,
 * food, stamina and warmth, each with a matching Dt field.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public struct ItemSync
{
    public int itemIndex;
    /// <summary>
    /// This one double carries either an item's amount or its durability.
    /// </summary>
    public double itemAmountOrDurability;
}

[Serializable]
public struct CharacterStats
{
    public bool isNPC;
    public double currentTime;
    public double health;
    public double food;
    public double stamina;
    public double warmth;
    public double healthDt;
    public double foodDt;
    public double staminaDt;
    public double warmthDt;
}

[Serializable]
public struct SyncState
{
    public List<ItemSync> items;
    public List<int> effects;
    public List<int> ignoreEffects;
    public CharacterStats stats;
}
