using UniLinq;

namespace Balance
{
    /// <summary>
    /// A condition of play for quests and QTE buttons: met while a hero of the squad meets the
    /// trigger condition.
    /// </summary>
    public class SquadCondition : IConditionGetter
    {
        public ITriggerCondition condition;

        public ConditionInstance Create(IGameSessionEnvironment env)
        {
            return new Instance { condition = condition, env = env };
        }

        class Instance : ConditionInstance
        {
            public ITriggerCondition condition;
            public IGameSessionEnvironment env;

            public override bool IsMet
            {
                get { return env.squad.Heroes.Any(hero => condition.CanTrigger(hero)); }
            }
        }
    }
}
