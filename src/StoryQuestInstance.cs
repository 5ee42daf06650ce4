using System;
using System.Collections.Generic;
using System.Linq;
using Balance;

/// <summary>
/// A story quest in play. An available quest waits for its trigger conditions, an active one for
/// its conditions; the quest's owner moves it on through ProgressActions.
/// </summary>
public class StoryQuestInstance : IConditionOwner
{
    public enum State
    {
        Available,
        Active,
        Completed
    }

    public StoryQuest quest;

    public State state;

    [NonSerialized]
    private IGameSessionEnvironment env;

    [NonSerialized]
    private List<ConditionInstance> conditions = new List<ConditionInstance>();

    public StoryQuestInstance(StoryQuest quest, State state, IGameSessionEnvironment env, bool checkMet)
    {
        this.quest = quest;
        this.state = state;
        this.env = env;
        SetActions(checkMet && !quest.DontCheckOnStart);
    }

    public bool IsAllMet
    {
        get { return conditions.All(c => c.IsMet); }
    }

    public void SetEnv(IGameSessionEnvironment env)
    {
        this.env = env;
    }

    public void SetActionsAfterLoading()
    {
        SetActions(false);
    }

    /// <summary>
    /// Moves to the next state, and on while the new state's conditions are already met, stopping
    /// at Completed. A completed quest starts again as available.
    /// </summary>
    public void ToNextState()
    {
        do
        {
            state = state == State.Available ? State.Active : state == State.Active ? State.Completed : State.Available;
            if (!quest.disableLogging)
                LogModule<LogModuleConfigs.Global>.i("Quest {0} is {1}.", quest.name, state);
            SetActions(false);
        }
        while (state != State.Completed && IsAllMet);
    }

    private void SetActions(bool checkMet)
    {
        env.ProgressActions.RemoveActions(this);
        var getters = state == State.Available ? quest.triggerCondtion : state == State.Active ? quest.condtion : null;
        conditions = getters == null ? new List<ConditionInstance>() : getters.Select(g => g.Create(env)).ToList();
        if (state != State.Completed)
            env.ProgressActions.AddAction(this, checkMet);
    }
}
