/*
 * Per-state character settings: flags for moving, selecting and control, the state's tasks, and
 * the actions run on entering and leaving it.
 */
using FullInspector;
using System.Collections.Generic;

namespace Balance
{
    public class CharStateConfig : BalanceObject<CharStateConfig>
    {
        public virtual bool CanMove { get; private set; }

        public virtual bool CanSelect { get; private set; }

        public virtual bool CanControl { get; private set; }

        public virtual List<Task> Tasks { get; private set; }

        public virtual ICharacterModifyAction[] OnStateEnterActions { get; private set; }

        public virtual ICharacterModifyAction[] OnStateExitActions { get; private set; }
    }
}
