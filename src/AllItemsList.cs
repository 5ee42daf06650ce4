/*
 * Maps balance-data items and effects to their positions in the serialized lists. Each lookup
 * dictionary is built on the first request and reused for every later call, so entries added to
 * the lists after that first call get no index.
 */
using Balance;
using FullInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

public class AllItemsList : BalanceObject<AllItemsList>
{
  public List<Item> allItems;
  public List<Effect> allEffects;
  /// <summary>
  /// Runtime-only caches, left out of serialization and rebuilt lazily after load.
  /// </summary>
  [NonSerialized]
  private Dictionary<Effect, int> effectIndexes;
  [NonSerialized]
  private Dictionary<Item, int> itemIndexes;

  /// <summary>
  /// The index is the effect's position in allEffects. A duplicate entry makes Add throw while the
  /// cache is built, and an effect missing from the list throws on lookup.
  /// </summary>
  public int GetEffectIndex(Effect effect)
  {
    if (this.effectIndexes == null)
    {
      this.effectIndexes = new Dictionary<Effect, int>();
      int num = 0;
      foreach (Effect effect1 in this.allEffects)
      {
        this.effectIndexes.Add(effect1, num);
        ++num;
      }
    }
    return this.effectIndexes[effect];
  }

  /// <summary>
  /// Same scheme as GetEffectIndex, with positions taken from allItems.
  /// </summary>
  public int GetItemIndex(Item item)
  {
    if (this.itemIndexes == null)
    {
      this.itemIndexes = new Dictionary<Item, int>();
      int num = 0;
      foreach (Item key in this.allItems)
      {
        this.itemIndexes.Add(key, num);
        ++num;
      }
    }
    return this.itemIndexes[item];
  }

  [InspectorButton]
  public void RefreshItems()
  {
  }
}
