using Balance;

/// <summary>
/// A door prop standing on a door shape of a building.
/// </summary>
public class DoorEntity : PropsEntity
{
    public DoorEntity(DoorProps props, DoorShape shape) : base(props)
    {
        this.Shape = shape;
    }

    public DoorShape Shape { get; private set; }
}
