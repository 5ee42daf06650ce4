namespace Balance.TaskGeneration
{
    /// <summary>
    /// A rule a task holder must meet for a task table to be used on it.
    /// </summary>
    public interface ITaskGenerationRule
    {
        bool IsMet(ITaskHolder holder);
    }
}
