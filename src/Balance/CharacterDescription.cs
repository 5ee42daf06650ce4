/*
 * Balance data describing a character. Small holder classes pair an item with an amount and give
 * left and right step sounds per room tag. CharacterDescription gathers behaviour, visuals,
 * starting items and effects, state configs, item multipliers and stats. Speed and cooling rates
 * are derived on each read from the base stat preset. Texts are localized under keys built from
 * the object's name. CreateStats turns the base and personal stat lists into a Stats object for
 * one entity.
 */
using Balance;
using FullInspector;
using System;
using UnityEngine;
using System.Collections.Generic;
using UniLinq;

namespace Balance
{
    public class ItemInstanceDescription
    {
        public Item item;
        public int amount;
    }

    public class RoomStepSound
    {
        public string roomTag;
        public SoundConfig soundsLeft = new SoundConfig();
        public SoundConfig soundsRight = new SoundConfig();
    }

    public class CharacterDescription : BalanceObject<CharacterDescription>, IViewable
    {
        [InspectorHideIf("IsHero")]
        public NPCBehaviour Behaviour { get; private set; }

        public bool isWomen;

        public WalkSoundsConfig walkSoundsConfig;

        [InspectorShowIf("IsHero")]
        public Achievement UnlockAchievement { get; private set; }

        public AssetRef<RuntimeAnimatorController> animatorController { get; private set; }

        public StatPreset baseStats { get; private set; }

        public Perk[] perks { get; private set; }

        public ItemInstanceDescription[] startItems { get; private set; }

        public ICharacterModifyAction[] startEffects { get; private set; }

        public float WalkAnimSyncRate { get; private set; }

        public float RunAnimSyncRate { get; private set; }

        public CharacterStatValue WalkSpeedValue { get; set; }

        public CharacterStatValue RunSpeedValue { get; set; }

        public CharacterStatValue CoolingRateValue { get; set; }

        /// <summary>
        /// Computed on every read by passing the chosen CharacterStatValue to the matching
        /// base-stat entry, so changing WalkSpeedValue changes the result at once. RunSpeed and
        /// CoolingRate work the same way.
        /// </summary>
        public float WalkSpeed { get { return baseStats.WalkSpeed.Value(WalkSpeedValue); } }

        public float RunSpeed { get { return baseStats.RunSpeed.Value(RunSpeedValue); } }

        public float CoolingRate { get { return baseStats.CoolingRate.Value(CoolingRateValue); } }

        public float AccelerationRate { get; set; }

        public float Temperature { get; private set; }

        public int MaxMadnessCount { get; private set; }

        public int inventoryCapacity = 20;

        /// <summary>
        /// Limited to 1 to 3 in the inspector and copied into Stats by CreateStats, as are Accuracy
        /// and Intelligence.
        /// </summary>
        [InspectorRange(1, 3)]
        public int Srtength = 1;

        [InspectorRange(1, 3)]
        public int Accuracy = 1;

        [InspectorRange(1, 3)]
        public int Intelligence = 1;

        public AssetRef<Character> Prefab { get; private set; }

        public Outerwear ActiveOuterwear { get; private set; }

        public OuterwearSettings Outerwear { get; private set; }

        public JacketConfig jacketConfig;

        public Dictionary<CharacterState.StateType, CharStateConfig> StateDesc { get; private set; }

        public Stat[] personalStats { get; private set; }

        public AssetRef<Sprite> icon;
        public AssetRef<Sprite> lockedIcon;
        public AssetRef<Sprite> fullLengthIcon;
        public AssetRef<Sprite> fullLengthIconLight;
        public AssetRef<Sprite> madnessIcon;
        public AssetRef<Sprite> miniMapIcon;

        public AssetRef<GameObject> model;
        public AssetRef<GameObject> chemicalProtection;

        public Sprite Icon { get { return icon.asset; } }

        public ToolWeapon toolWeapon;

        public Accessory accessory;

        public string Caption { get { return LC.T(name + "_caption"); } }

        public string Description { get { return LC.T(name + "_description"); } }

        /// <summary>
        /// Falls back to the caption alone when the description is empty; otherwise the caption and
        /// description are joined by a newline.
        /// </summary>
        public string FullDescription { get { var caption = Caption; var descr = Description; return string.IsNullOrEmpty(descr) ? caption : caption + Environment.NewLine + descr; } }

        /// <summary>
        /// True only when Prefab is set and its asset is a Hero. The inspector attributes above use
        /// it to hide Behaviour and show UnlockAchievement.
        /// </summary>
        public bool IsHero { get { return Prefab != null && Prefab.asset is Hero; } }

        public Task[] StartTasks { get; private set; }

        public Dictionary<Item, double> DurabilityMultipliers { get; private set; }

        /// <summary>
        /// Probability is limited to 0 to 1 in the inspector and is paired with a multiplier per
        /// item in ItemMultipliers.
        /// </summary>
        public struct ItemMultiplier
        {
            [InspectorRange(0, 1)]
            public float probability;
            public float multiplier;
        }

        public Dictionary<Item, ItemMultiplier> ItemMultipliers { get; private set; }

        public EffectApplierSettings effectManagerSettings;

        /// <summary>
        /// Base stats are written first and personal stats after, so a personal stat of the same
        /// type replaces the base one. If both lists define a speed stat, the personal entry is
        /// kept. Each Stat is built bound to the given entity.
        /// </summary>
        public Stats CreateStats(CharacterEntity entity)
        {
            Stats result = new Stats();
            result.Srtength = Srtength;
            result.Accuracy = Accuracy;
            result.Intelligence = Intelligence;
            foreach (var stat in baseStats.stats)
            {
                result[stat.type] = new Stat(stat, entity);
            }
            foreach (var stat in personalStats)
            {
                result[stat.type] = new Stat(stat, entity);
            }
            return result;
        }
    }
}
