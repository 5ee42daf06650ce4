using System;
using System.Collections.Generic;

namespace Balance
{
    /// <summary>
    /// The hub of game progress: every change reported here rechecks the registered condition
    /// owners and raises OnActionConditionMet for each one whose conditions are all met.
    /// </summary>
    public class ProgressActions : IProgressActions
    {
        public class ActionInfo
        {
            public IConditionOwner owner;
        }

        private readonly List<ActionInfo> actions = new List<ActionInfo>();

        public event Action<ActionInfo> OnActionConditionMet;

        public ProgressActions(IGameSessionEnvironment env)
        {
        }

        /// <summary>
        /// With checkMet the owner is checked at once instead of on the next change.
        /// </summary>
        public void AddAction(IConditionOwner owner, bool checkMet = false)
        {
            var action = new ActionInfo { owner = owner };
            actions.Add(action);
            if (checkMet)
                Check(action);
        }

        public void RemoveActions(IConditionOwner owner)
        {
            actions.RemoveAll(a => a.owner == owner);
        }

        public void ClearActions()
        {
            actions.Clear();
        }

        private void CheckActions()
        {
            // Handlers may register and remove actions, so a copy is walked and removed ones are
            // skipped.
            foreach (var action in actions.ToArray())
            {
                if (actions.Contains(action))
                    Check(action);
            }
        }

        private void Check(ActionInfo action)
        {
            if (action.owner.IsAllMet && OnActionConditionMet != null)
                OnActionConditionMet(action);
        }

        public void OnGameDataChanged()
        {
            CheckActions();
        }

        public void OnUpdateTime()
        {
            CheckActions();
        }

        public void OnQuestChanged()
        {
            CheckActions();
        }

        public void OnSquadChaned()
        {
            CheckActions();
        }

        public void OnTaskChanged(TaskInstance task)
        {
            CheckActions();
        }

        public void OnItemChanged(ItemInstance item, int amount, ItemChangedType type)
        {
            CheckActions();
        }

        public void OnDayChanged()
        {
            CheckActions();
        }

        public void OnAnomalyChanged()
        {
            CheckActions();
        }
    }
}
