/*
 * Tool weapon equipment with repair data. Its repair recipe is the list of items required by a
 * repair task. That task is a handyman-specific one when one exists for the given character
 * description, otherwise the default task. The recipe is an empty list when the chosen task is
 * null.
 */
using System;
using System.Collections.Generic;
using Balance;
using UnityEngine;
using Object = UnityEngine.Object;

public class ToolWeapon : EquipmentTool
{
    public Task RepairTask { get; private set; }
    public Dictionary<CharacterDescription, Task> RepairTaskForHandyman { get; private set; }
    [SerializeField] public AssetRef<Sprite> repairIcon;
    [SerializeField] public AssetRef<Sprite> repairIconBroken;
    public bool showInToolsWindow;
    public bool isChargeable;

    public System.Collections.Generic.IEnumerable<ItemInstance> GetRepairRecipe(CharacterDescription character = null)
    {
        Task repairTask = RepairTask;

        if (character != null && RepairTaskForHandyman != null && RepairTaskForHandyman.ContainsKey(character))
            repairTask = RepairTaskForHandyman[character];

        return (repairTask == null) ? new System.Collections.Generic.List<ItemInstance>() : repairTask.RequiredItems;
    }
}
