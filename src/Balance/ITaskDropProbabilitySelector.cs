using System.Collections.Generic;

namespace Balance
{
    /// <summary>
    /// Decides whether an entry of a task table may drop on a holder, given what dropped before.
    /// </summary>
    public interface ITaskDropProbabilitySelector
    {
        bool IsMet(ObjectProbability<Task> p, ITaskHolder context, List<Task> dropped);
    }
}
