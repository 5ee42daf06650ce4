namespace Balance
{
    /// <summary>
    /// Moves a state prop on to its next state, such as a closed door to open; the last state
    /// stays. Holders without states have none to change.
    /// </summary>
    public class SetNextStateAction : ITaskAction
    {
        public void Action(ITaskHolder taskHolder)
        {
            var props = taskHolder as StatePropEntity;
            if (props == null)
            {
                return;
            }

            var index = props.States.IndexOf(props.CurrentState);
            if (index + 1 < props.States.Count)
            {
                props.CurrentState = props.States[index + 1];
            }
        }
    }
}
