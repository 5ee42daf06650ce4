using System;

namespace Balance.TutorialActions
{
    /// <summary>
    /// A step of a tutorial; the ITutorialActionPlayer registered for its type plays it.
    /// </summary>
    [Serializable]
    public abstract class TutorialActionBase
    {
    }
}
