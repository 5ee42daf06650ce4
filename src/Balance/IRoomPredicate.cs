/*
 * A condition that a room entity either meets or fails, tested through IsMet.
 */
namespace Balance
{
    public interface IRoomPredicate
    {
        bool IsMet(RoomEntity r);
    }
}
