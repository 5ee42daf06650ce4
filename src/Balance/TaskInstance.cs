using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Balance
{
    /// <summary>
    /// A task offered by a holder (a prop or a character): its progress, its run state, its icons
    /// and the actions it yields while a character performs it.
    /// </summary>
    public class TaskInstance
    {
        private bool started;
        [SerializeField]
        private int completedCount;
        private double periodicActionElapsedTime;
        private QTE plannedQte;
        private double plannedQteTime;

        public TaskInstance(Task task, ITaskHolder holder)
        {
            this.task = task;
            TaskHolder = holder;
            lifeTime = task.GetLifeTime();
            enabled = true;
            Icon = task.Icon;
            AnimatedIcon = task.AnimatedIcon;
            InvertedIcon = task.InvertedIcon;
            DisabledIcon = task.DisabledIcon;
            EpicIcon = task.EpicIcon;
        }

        public Task task { get; private set; }

        public ITaskHolder TaskHolder { get; private set; }

        public ILifeTime lifeTime { get; private set; }

        public bool enabled { get; set; }

        public bool PotenialInProgress { get; set; }

        /// <summary>
        /// Scheduled by a character or being performed.
        /// </summary>
        public bool IsInProgress
        {
            get { return started || PotenialInProgress; }
        }

        public bool IsCompleted
        {
            get { return lifeTime.isCompleted; }
        }

        public bool IsTaskHolderBlocked
        {
            get { return TaskHolder != null && TaskHolder.IsBlocked; }
            set
            {
                if (TaskHolder != null)
                    TaskHolder.IsBlocked = value;
            }
        }

        public Action OnCompleteAction { get; set; }

        public ComplexAction CustomPostAction { get; set; }

        public ITriggerCondition CustomStartTriggerCondition { get; set; }

        public Sprite Icon { get; set; }

        public AnimatedTexture AnimatedIcon { get; set; }

        public Sprite InvertedIcon { get; set; }

        public Sprite DisabledIcon { get; set; }

        public AnimatedTexture EpicIcon { get; set; }

        /// <summary>
        /// The items the task surely gives when done: the fixed items of the AddSpecificItemsActions
        /// in its post action, complex actions included. Random drops are drawn only when it is done.
        /// </summary>
        public IEnumerable<ItemInstance> Loot
        {
            get { return Flatten(task.postAction).Concat(Flatten(CustomPostAction)).OfType<AddSpecificItemsAction>().SelectMany(action => action.GetItems()); }
        }

        private static IEnumerable<ICharacterModifyAction> Flatten(ICharacterModifyAction action)
        {
            var complex = action as ComplexAction;
            if (complex == null)
                return action == null ? Enumerable.Empty<ICharacterModifyAction>() : new[] { action };
            return (complex.Actions ?? Enumerable.Empty<ICharacterModifyAction>())
                .Concat(complex.CustomActions ?? Enumerable.Empty<ICharacterModifyAction>())
                .SelectMany(Flatten);
        }

        public bool CanStart(CharacterEntity context)
        {
            return task.CanStart(context, TaskHolder, lifeTime) &&
                (CustomStartTriggerCondition == null || CustomStartTriggerCondition.CanTrigger(context));
        }

        public bool CanContinue(CharacterEntity context)
        {
            return task.CanContinue(context);
        }

        public string GetConditionsMessage(CharacterEntity context)
        {
            var message = task.GetConditionsMessage(context, TaskHolder);
            if (CustomStartTriggerCondition == null || CustomStartTriggerCondition.CanTrigger(context))
                return message;
            return string.IsNullOrEmpty(message)
                ? CustomStartTriggerCondition.ConditionDescription
                : message + Environment.NewLine + CustomStartTriggerCondition.ConditionDescription;
        }

        /// <summary>
        /// Tasks bound to this one on the same holder share a single lifetime, the one with the
        /// most progress, so work done through any of them counts for all.
        /// </summary>
        public void BindLifeTime()
        {
            if (!task.BoundLifeTime || task.BoundTasks == null || TaskHolder == null)
                return;

            var bound = TaskHolder.Tasks.Where(t => t != this && task.BoundTasks.Contains(t.task)).ToList();
            var shared = bound.Select(t => t.lifeTime).Concat(new[] { lifeTime }).OrderByDescending(l => l.activeTime).First();
            foreach (var other in bound)
                other.lifeTime = shared;
            lifeTime = shared;
        }

        /// <summary>
        /// Picks at most one of the task's QTEs for this run, from those the current zone allows,
        /// to show when the progress reaches its time.
        /// </summary>
        public void ProcessQTEs(CharacterEntity context)
        {
            plannedQte = null;
            if (!task.UseQTE || task.Qtes == null || task.Qtes.Count == 0)
                return;

            var candidates = task.Qtes.Where(q => q.QTE != null && (!R.game.IsMultiPlayer || q.QTE.UseInMultiplayer)).ToList();
            var qte = R.game.world.CurrentZone.QteController.GetSuitableQTE(candidates.Select(q => q.QTE));
            if (qte == null)
                return;

            plannedQte = qte;
            plannedQteTime = candidates.First(q => q.QTE == qte).NormalizedTime;
        }

        public void Start(CharacterEntity context)
        {
            started = true;
            periodicActionElapsedTime = task.periodicActionRepeatTime;
        }

        /// <summary>
        /// A cancelled task that resets on cancel loses its progress; otherwise the progress stays.
        /// </summary>
        public void Stop()
        {
            started = false;
            plannedQte = null;
            if (!IsCompleted && task.ResetWhenCancel)
                lifeTime.Reset();
        }

        public IEnumerable<ICharacterModifyAction> Update(double time)
        {
            lifeTime.Update(time);

            if (task.periodicAction != null)
            {
                periodicActionElapsedTime -= time;
                while (periodicActionElapsedTime < 0)
                {
                    periodicActionElapsedTime = task.periodicActionRepeatTime > 0 ? periodicActionElapsedTime + task.periodicActionRepeatTime : 0;
                    yield return task.periodicAction;
                }
            }

            if (plannedQte != null && lifeTime.NormalizedTime >= plannedQteTime)
            {
                var qte = plannedQte;
                plannedQte = null;
                yield return new QTEAction(qte);
            }

            if (IsCompleted)
                yield return new StopTaskAction(this);
        }

        /// <summary>
        /// After a completion the task can be done again until its repeat count is used up; then
        /// the holder is told it is completed.
        /// </summary>
        public void TryRestartTask()
        {
            completedCount++;
            if (task.NotLimitedCount || completedCount < task.RepeatCount)
                lifeTime.Reset();
            else if (TaskHolder != null)
                TaskHolder.OnTaskCompleted(this);
        }

        private class QTEAction : ICharacterModifyAction
        {
            private readonly QTE qte;

            public QTEAction(QTE qte)
            {
                this.qte = qte;
            }

            public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
            {
                context.Instance.MakeDecision(qte, Enumerable.Empty<ICharacterModifyAction>());
                yield break;
            }
        }
    }
}
