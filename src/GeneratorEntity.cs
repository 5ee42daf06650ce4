using Balance;

/// <summary>
/// A generator: its room is lit while it has fuel.
/// </summary>
public class GeneratorEntity : FuelEntity
{
    public GeneratorEntity(FuelProps props) : base(props)
    {
    }
}
