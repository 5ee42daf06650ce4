/*
 * Describes a task a character can be assigned: its life time, start conditions, equipment needs,
 * animations, sounds, QTEs, and the actions run when it is scheduled, started, repeated, cancelled
 * or completed. CanStart answers whether the task may begin, and GetConditionsMessage turns
 * overlapping checks into a localized explanation, which is empty when none of them add text.
 * CanContinue re-checks a smaller set for a task already running, and IsRestrict lets the task
 * veto effects. Icons and texts are looked up when read, from taskIconTag and the asset name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text;
using FullInspector;

namespace Balance
{
    public class Task : BalanceObject<Task>, IActionContainer, IEffectRestriction, IViewable
    {
        /// <summary>
        /// Custom model attached to a named bone during the task animation; EquipTime and
        /// DisarmTime are edited from 0 to 1, and the offsets and the equip/disarm animation pair
        /// are used only when their flags are set.
        /// </summary>
        public class AnimCustomModels
        {
            [InspectorRange(0f, 1f)]
            public float EquipTime { get; private set; }

            [InspectorRange(0f, 1f)]
            public float DisarmTime { get; private set; }

            public AssetRef<GameObject> Model { get; private set; }

            public string BoneToAttach { get; private set; }

            public bool Offset { get; private set; }

            [FullInspector.InspectorShowIf("Offset")]
            public Vector3 PositionOffset { get; private set; }

            [FullInspector.InspectorShowIf("Offset")]
            public Vector3 RotationOffset { get; private set; }

            public bool EquipItemAnimationRequire { get; private set; }

            [FullInspector.InspectorShowIf("EquipItemAnimationRequire")]
            public KeyValuePair<CharacterEquipDisarmToolAnimations, CharacterEquipDisarmToolAnimations> EquipDisarmPair{ get; private set; }
        }

        [SerializeField]
        ILifeTimeGetter lifeTime;

        public TaskExecuter taskExecuter;

        [SerializeField]
        [FullInspector.InspectorTooltip("Условия для выполнения задачи.")]
        ITriggerCondition[] startConditions;

        public bool Lootable = true;
        public bool CanCancel = true;

        /// <summary>
        /// Consulted by IsRestrict; a single matching restriction is enough to veto an effect.
        /// </summary>
        [SerializeField]
        IEffectRestriction[] effectsRestrictions;

        [FullInspector.InspectorHideIf("AnomalyTask")]
        public TaskIconTag taskIconTag;

        public bool ChangeIconSize;

        [FullInspector.InspectorShowIf("ChangeIconSize")]
        public float IconScale = 1f;

        public Speciality Speciality { get; private set; }

        public bool AtDistance { get; private set; }

        [FullInspector.InspectorShowIf("AtDistance")]
        public bool FollowTarget { get; private set; }

        [FullInspector.InspectorShowIf("AtDistance")]
        public float Distance { get; private set; }

        public bool AnomalyTask { get; private set; }

        public bool BoundLifeTime { get; private set; }

        [FullInspector.InspectorShowIf("BoundLifeTime")]
        public List<Task> BoundTasks { get; private set; }

        [FullInspector.InspectorTooltip("Если галочка выставлена, то прогресс таски сбрасывается, а предметы возвращаются. Иначе прогресс сохраняется, предметы остаются заблокированными.")]
        public bool ResetWhenCancel { get; private set; }

        public bool NeedToPutFlashlight { get; private set; }

        [FullInspector.InspectorHideIf("NeedToPutFlashlight")]
        public bool FlashlightLayerOff { get; private set; }

        [FullInspector.InspectorTooltip("Нужно ли выключать свет когда фонарик оказался на полу?")]
        [FullInspector.InspectorShowIf("NeedToPutFlashlight")]
        public bool OffLight { get; set; }

        [FullInspector.InspectorShowIf("NeedToPutFlashlight")]
        [FullInspector.InspectorHeader("Put and take fhalshlight animations.")]
        public KeyValuePair<CharacterPutTakeFlashlightAnimations, CharacterPutTakeFlashlightAnimations> PutFlashlight { get; set; }

        [FullInspector.InspectorTooltip("Нужно ли экипировать какой либо предмет")]
        public bool EquipmentRequired { get; private set; }

        [FullInspector.InspectorShowIf("EquipmentRequired")]
        public bool ShowEquipmentAsItem { get; private set; }

        [FullInspector.InspectorShowIf("EquipmentRequired")]
        public Equipment WhatEquipment { get; private set; }

        [FullInspector.InspectorShowIf("EquipmentRequired")]
        public bool PreventDurabilityConsumption { get; private set; }

        /// <summary>
        /// True only when equipment is required and PreventDurabilityConsumption is set; it
        /// controls whether the inspector shows AnyDurability.
        /// </summary>
        public bool EquipmentWithDurability
        {
            get { return EquipmentRequired && PreventDurabilityConsumption; }
        }

        [FullInspector.InspectorShowIf("EquipmentWithDurability")]
        public bool AnyDurability { get; private set; }

        [FullInspector.InspectorShowIf("EquipmentRequired")]
        [FullInspector.InspectorTooltip("Удалить предмет из инвентаря после выполнения таски.")]
        public bool RemoveOnComplete { get; private set; }

        [FullInspector.InspectorHeader("Interaction animation")]
        public CharacterInteractionAnimationsType InteractionAnimation { get; private set; }

        public bool EquipCustomModels { get; private set; }

        [FullInspector.InspectorShowIf("EquipCustomModels")]
        public List<AnimCustomModels> CustomModels { get; private set; }

        public bool RestrictAnabiosis { get; private set; }

        public SoundConfig AnimationSound { get; private set; }

        public bool IsSoundLooped { get; private set; }

        public bool ignoreAnimator { get; private set; }

        public float AnimationSoundDelay { get; private set; }

        public bool ChangePoseAnimation { get; private set; }

        [FullInspector.InspectorShowIf("ChangePoseAnimation")]
        public KeyValuePair<CharacterChangePoseAnimations, CharacterChangePoseAnimations> PoseAnimtaionsPair { get; set; }

        public bool UseQTE { get; private set; }

        [InspectorOrder(1)]
        public bool NotLimitedCount { get; private set; }

        /// <summary>
        /// Hidden in the inspector when NotLimitedCount is set; RepeatCount returns it whatever
        /// that flag is.
        /// </summary>
        [InspectorOrder(2)]
        [InspectorShowIf("NotLimitedCount", false)]
        [SerializeField]
        int repeatCount = 1;

        public int RepeatCount
        {
            get { return repeatCount; }
        }

        /// <summary>
        /// Pairs a QTE with a time point in the task, edited from 0 to 1.
        /// </summary>
        public struct QTETime
        {
            public QTE QTE { get; private set; }

            [InspectorRange(0f, 1f)]
            public double NormalizedTime { get; private set; }
        }

        [FullInspector.InspectorShowIf("UseQTE")]
        public List<QTETime> Qtes { get; private set; }

        public ILifeTime GetLifeTime()
        {
            var result = lifeTime.Create();
            return result;
        }

        /// <summary>
        /// Lazily yields the item of each ItemRequire among the start conditions, in order; yields
        /// nothing when there are no start conditions.
        /// </summary>
        public IEnumerable<ItemInstance> RequiredItems
        {
            get
            {
                if (startConditions == null)
                    yield break;

                foreach (var condition in startConditions)
                {
                    if (condition is ItemRequire)
                        yield return (condition as ItemRequire).Item;
                }
            }
        }

        [FullInspector.InspectorTooltip("Действия выполнямые при назначении таски")]
        public ICharacterModifyAction onScheduledAction { get; private set; }

        [FullInspector.InspectorTooltip("Действия выполнямые при отмене назначенной таски, если таска не начала выполняться")]
        public ICharacterModifyAction onScheduledCancel { get; private set; }

        [FullInspector.InspectorTooltip("Действия выполнямые непосредственно перед началом выполнения таски")]
        public ICharacterModifyAction preAction { get; private set; }

        [FullInspector.InspectorTooltip("Действия выполнямые при отмене таски, которую уже начали выполнять")]
        public ICharacterModifyAction onCancelAction { get; private set; }

        [FullInspector.InspectorTooltip("Действия выполнямые при выполнении таски с указанным периодом")]
        public ICharacterModifyAction periodicAction { get; private set; }

        [FullInspector.InspectorTooltip("Период выполнения действий")]
        public double periodicActionRepeatTime { get; private set; }

        public ICharacterModifyAction postAction { get; private set; }

        /// <summary>
        /// Null unless EquipmentRequired is set, even when WhatEquipment is assigned.
        /// </summary>
        public Equipment RequiredEquipmentItem
        {
            get { return !EquipmentRequired ? null : WhatEquipment; }
        }

        /// <summary>
        /// Translates the key formed from the asset name plus _caption; Description uses the
        /// _description suffix in the same way.
        /// </summary>
        public string Caption
        {
            get { return LC.T(name + "_caption"); }
        }

        public string Description
        {
            get { return LC.T(name + "_description"); }
        }

        /// <summary>
        /// Returns the caption alone when the description is null or empty; otherwise it puts the
        /// caption and the description on separate lines.
        /// </summary>
        public string FullDescription
        {
            get
            {
                var caption = Caption;
                var desc = Description;

                if (!string.IsNullOrEmpty(desc))
                {
                    return caption + Environment.NewLine + desc;
                }

                return caption;
            }
        }


        /// <summary>
        /// Each icon property resolves through B.res by taskIconTag at read time, so changing the
        /// tag changes every icon.
        /// </summary>
        public AnimatedTexture AnimatedIcon
        {
            get
            {
                var result = B.res.GetAnimatedButton(taskIconTag);
                return result;
            }
        }

        public Sprite Icon
        {
            get
            {
                var result = B.res.GetTaskIcon(taskIconTag);
                return result;
            }
        }

        public Sprite InvertedIcon
        {
            get
            {
                var result = B.res.GetTaskInvertedIcon(taskIconTag);
                return result;
            }
        }

        public Sprite DisabledIcon
        {
            get
            {
                var result = B.res.GetTaskDisabledIcon(taskIconTag);
                return result;
            }
        }

        public AnimatedTexture EpicIcon
        {
            get
            {
                var result = B.res.GetTaskEpicIcon(taskIconTag);
                return result;
            }
        }

        /// <summary>
        /// Returns one localized reason and stops at the first blocking case among fallen state,
        /// unknown equipment, permission and restriction. After those, it builds a list of failed
        /// equipment and start conditions joined by newlines. A null context gives an empty string.
        /// </summary>
        public string GetConditionsMessage(CharacterEntity context, ITaskHolder th)
        {
            if (context == null) return string.Empty;

            // A fallen hero gets its own message: the cannot-move text in the Disappear state, the
            // fallen text otherwise.
            if (context.Instance.IsFallen)
                return LC.T((context.Instance.CurrentState == CharacterState.StateType.Disappear) ? "hero_cant_move_description" : "hero_fallen_description");

            var builder = new StringBuilder();
            bool hasEquiment = EquipmentRequired && WhatEquipment != null;

            // Equipment the squad does not know yet replaces every later reason, unless it is
            // shown as an ordinary item.
            if (hasEquiment && !R.game.world.squad.KnownEquipment.Contains(WhatEquipment) && !ShowEquipmentAsItem)
                return LC.T("equipment_unknown");

            // A task that is not allowed is explained differently when the character is carrying
            // something.
            if (!context.IsTaskAllowed(this, th))
            {
                if (context.Instance.Carried == null)
                    return LC.T("this_task_does_not_allowed");
                else
                    return LC.T("CanOnlyDropBody_task_restriction");
            }

            // A custom restriction key takes priority over the generic restricted text.
            if (context.RestrictedTasks.Contains(this))
            {
                var message = context.GetRestrictedTaskKey(this);

                if (message != null)
                    return LC.T(message);

                return LC.T("task_is_restricted");
            }

            // At most one equipment message is added. It is checked in this order: the item-style
            // text, the equipment condition description, then the item restriction message when
            // the equipment is present but the character may not use it.
            if (hasEquiment)
            {
                EquipmentRequire er = new EquipmentRequire();
                er.Equipment = WhatEquipment;
                er.canBeBroken = PreventDurabilityConsumption;

                if (ShowEquipmentAsItem && !er.CanTrigger(context))
                {
                    builder.AppendFormat(LC.T("EquipmentAsItemRequire_description", WhatEquipment.Caption));

                    // The separator is appended only when no start condition can trigger; if any
                    // passes, nothing is added.
                    if ((startConditions != null) && (startConditions.Length > 0))
                        builder.AppendFormat(startConditions.Any(c => c.CanTrigger(context)) ? string.Empty : Environment.NewLine);
                }
                else if (!er.CanTrigger(context))
                {
                    builder.AppendFormat("{0}{1}", er.ConditionDescription, startConditions != null && startConditions.Length > 0 ? Environment.NewLine : string.Empty);
                }
                else if (!context.CanUseItem(er.Equipment))
                {
                    builder.AppendFormat("{0}{1}", context.RestrictedItems[er.Equipment].Message, Environment.NewLine);
                }
            }

            if (startConditions != null)
            {
                // A failing condition adds its description; a passing ItemRequire whose item the
                // character may not use adds that item's restriction message. A newline follows
                // each entry except at the last index, so with three conditions where the second
                // and third fail, the text is desc2, a newline, then desc3.
                for (int i = 0; i < startConditions.Length; i++)
                {
                    var condition = startConditions[i];

                    if (!condition.CanTrigger(context))
                        builder.AppendFormat("{0}{1}", condition.ConditionDescription, i + 1 < startConditions.Length ? Environment.NewLine : string.Empty);
                    else if (condition is ItemRequire && !context.CanUseItem((condition as ItemRequire).Item.item))
                        builder.AppendFormat("{0}{1}", context.RestrictedItems[(condition as ItemRequire).Item.item].Message, i + 1 < startConditions.Length ? Environment.NewLine : string.Empty);
                }
            }

            return builder.ToString();
        }
        /// <summary>
        /// Stops at the first failure, checking in order: restricted tasks, task permission, fallen
        /// state, start conditions, then required equipment. With no start conditions and no
        /// equipment required, the task can start once the first three checks pass.
        /// </summary>
        public bool CanStart(CharacterEntity context, ITaskHolder th, ILifeTime time = null)
        {
            if (context.RestrictedTasks.Contains(this))
                return false;

            if (!context.IsTaskAllowed(this, th))
                return false;

            if (context.Instance.IsFallen)
                return false;

            if (((startConditions == null) || (startConditions.Length <= 0)))
            {
                if (!EquipmentRequired || WhatEquipment == null)
                    return true;
            }

            if (startConditions != null)
            {
                for (int i = 0; i < startConditions.Length; i++)
                {
                    // When progress is kept on cancel and the given SimpleLifeTime has already
                    // partly run, item requirements that are not tool weapons are skipped, since
                    // those items stay locked by the task. With time 10 and remainTime 4 they are
                    // skipped; with remainTime 10 they are checked.
                    if (!ResetWhenCancel && startConditions[i] is ItemRequire && !(startConditions[i] as ItemRequire).IsToolWeapon && time is SimpleLifeTime && (time as SimpleLifeTime).remainTime < (time as SimpleLifeTime).time)
                        continue;

                    if (!startConditions[i].CanTrigger(context))
                        return false;

                    // A satisfied ItemRequire still fails when the character may not use that
                    // item.
                    if (startConditions[i] is ItemRequire && !context.CanUseItem((startConditions[i] as ItemRequire).Item.item))
                        return false;
                }
            }

            // Equipment is checked through a temporary EquipmentRequire built the same way as in
            // GetConditionsMessage, with canBeBroken taken from PreventDurabilityConsumption.
            if (EquipmentRequired && WhatEquipment != null)
            {
                EquipmentRequire er = new EquipmentRequire();
                er.Equipment = WhatEquipment;
                er.canBeBroken = PreventDurabilityConsumption;

                if (!er.CanTrigger(context))
                    return false;

                if (!context.CanUseItem(er.Equipment))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// For a task already running, this re-checks only conditions flagged ContinueTrigger and
        /// does not check item usability. The equipment check runs whenever WhatEquipment is set,
        /// whatever EquipmentRequired is.
        /// </summary>
        public bool CanContinue(CharacterEntity context)
        {
            if (((startConditions == null) || (startConditions.Length <= 0)))
            {
                if (!EquipmentRequired || WhatEquipment == null)
                    return true;
            }

            if (startConditions != null)
            {
                for (int i = 0; i < startConditions.Length; i++)
                {
                    if (startConditions[i].ContinueTrigger && !startConditions[i].CanTrigger(context))
                        return false;
                }
            }

            if (WhatEquipment != null)
            {
                EquipmentRequire er = new EquipmentRequire();
                er.Equipment = WhatEquipment;
                er.canBeBroken = PreventDurabilityConsumption;

                if (!er.CanTrigger(context))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true as soon as any configured restriction applies to the effect; with none
        /// configured, nothing is restricted.
        /// </summary>
        public bool IsRestrict(Effect effect, CharacterEntity context)
        {
            if (effectsRestrictions == null || effectsRestrictions.Length == 0)
                return false;

            foreach (var restriction in effectsRestrictions)
            {
                if (restriction.IsRestrict(effect, context))
                    return true;
            }

            return false;
        }
    }
}
