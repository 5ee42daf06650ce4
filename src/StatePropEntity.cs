using System.Collections.Generic;
using System.Linq;
using Balance;

/// <summary>
/// A prop with named states, each with its own tasks; its tasks are those of the current state,
/// and its scene object shows that state.
/// </summary>
public class StatePropEntity : PropsEntity
{
    State currentState;

    public StatePropEntity(CommonProps props) : base(props)
    {
        this.States = props.states.Select(state => new State(state.name, state.tasks.Select(task => new TaskInstance(task, this)).ToList())).ToList();
        this.currentState = this.States[0];
        this.Tasks = this.currentState.TaskInstances;
    }

    public class State
    {
        public State(string name, List<TaskInstance> taskInstances)
        {
            this.Name = name;
            this.TaskInstances = taskInstances;
        }

        public string Name { get; private set; }
        public List<TaskInstance> TaskInstances { get; private set; }
    }

    public List<State> States { get; private set; }

    public State CurrentState
    {
        get { return this.currentState; }
        set
        {
            this.currentState = value;
            this.Tasks = value.TaskInstances;
            if (this.Instance != null)
            {
                this.Instance.SetState(value);
            }
        }
    }
}
