using System;

namespace Balance
{
    /// <summary>
    /// Kinds of a prop to choose from by weight, such as the lantern models along lanes.
    /// </summary>
    [Serializable]
    public class GameResource : ProbabilityTable<CommonProps>
    {
        /// <summary>
        /// A new entity of a kind drawn from the table.
        /// </summary>
        public PropsEntity CreateEntity(Random rand)
        {
            var props = this.GetProbabilities().RandomChoiceProbability(rand, entry => entry.GetProbability()).obj;
            return GameplayGenerator.CreateEntity(props);
        }
    }
}
