namespace Balance
{
    /// <summary>
    /// Something done to a task holder (a prop, a door, a character).
    /// </summary>
    public interface ITaskAction
    {
        void Action(ITaskHolder taskHolder);
    }
}
