using Balance;

/// <summary>
/// A stove: it heats its room with its props' Heat while it has fuel.
/// </summary>
public class FurnaceEntity : FuelEntity
{
    public FurnaceEntity(FuelProps props) : base(props)
    {
    }
}
