/*
 * Contracts for actions that change a character. A container holds an action for before, one
 * repeated at periodicActionRepeatTime, and one for after, and handling or cancelling an action
 * returns further actions.
 */
using System.Collections.Generic;

namespace Balance
{
    public interface IActionContainer
    {
        ICharacterModifyAction preAction { get; }
        ICharacterModifyAction periodicAction { get; }
        double periodicActionRepeatTime { get; }
        ICharacterModifyAction postAction { get; }
    }

    public interface ICharacterModifyAction
    {
        IEnumerable<ICharacterModifyAction> Handle(CharacterEntity context);
    }

    public interface ICharacterModifyActionCancel
    {
        IEnumerable<ICharacterModifyAction> Cancel(CharacterEntity context);
    }
}
