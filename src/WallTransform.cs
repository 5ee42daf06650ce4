/// <summary>
/// Marker data of one wall segment: the building, the room whose wall it is (null for the
/// building's outer wall) and the side of the room or building it is on.
/// </summary>
public class WallTransform
{
    public BuildingEntity Building { get; set; }
    public RoomEntity Room { get; set; }
    public GridAnchor Anchor { get; set; }
}
