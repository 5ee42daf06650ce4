using System;
using System.Collections.Generic;
using Balance.TutorialActions;

namespace Balance
{
    /// <summary>
    /// Met while one of the game windows is in the wanted state (open or closed). GamePanel reports
    /// each window opening and closing through SetDialogOpened.
    /// </summary>
    [Serializable]
    public class DialogOpenedCondition : TutorialUIConditionBase
    {
        public enum DialogType
        {
            Inventory,
            Map,
            Tools,
            Bio,
            Lore
        }

        public enum Condition
        {
            Open,
            Close
        }

        static readonly Dictionary<DialogType, Condition> states = new Dictionary<DialogType, Condition>();

        public DialogType dialog;

        public Condition condition;

        public static void SetDialogOpened(DialogType dialog, Condition condition)
        {
            states[dialog] = condition;
        }

        public override bool IsMet
        {
            get
            {
                Condition state;
                if (!states.TryGetValue(this.dialog, out state))
                {
                    state = Condition.Close;
                }
                return state == this.condition;
            }
        }
    }
}
