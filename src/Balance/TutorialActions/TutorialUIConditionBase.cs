using System;

namespace Balance.TutorialActions
{
    /// <summary>
    /// A check of the interface's state that a tutorial step waits for.
    /// </summary>
    [Serializable]
    public abstract class TutorialUIConditionBase
    {
        public abstract bool IsMet { get; }
    }
}
