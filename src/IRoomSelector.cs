/*
 * Returns the rooms it selects from a given sequence of room entities.
 */
using System.Collections.Generic;

public interface IRoomSelector
{
    IEnumerable<RoomEntity> GetRooms(IEnumerable<RoomEntity> rooms);
}
