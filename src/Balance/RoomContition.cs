/*
 * Checks where the character stands. With streetRoom set, it passes only when the character is in
 * no room. Otherwise it passes when the character's current room survives the room selector. A
 * missing selector fails the check.
 */
using UnityEngine;
using UniLinq;
using FullInspector;

namespace Balance
{
    public class RoomContition : ITriggerCondition
    {
        [SerializeField]
        private bool streetRoom;

        [InspectorHideIf("streetRoom")]
        [SerializeField]
        private IRoomSelector selector;

        public override bool CanTrigger(CharacterEntity character)
        {
            if (character.CurrentRoom == null)
            {
                return streetRoom;
            }
            else
            {
                if (streetRoom || selector == null)
                {
                    return false;
                }
                return selector.GetRooms(Enumerable.Repeat<RoomEntity>(character.CurrentRoom, 1)).Any();
            }
        }
    }
}
