using System.Collections.Generic;

namespace Balance
{
    /// <summary>
    /// Changes the character's stats once per run, e.g. as an effect's periodic action.
    /// </summary>
    public class ChangeStats : ICharacterModifyAction
    {
        public StatValue[] Changes { get; private set; }

        public IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context)
        {
            foreach (var change in this.Changes)
            {
                change.ApplyToStat(context.stats);
            }
            yield break;
        }
    }
}
