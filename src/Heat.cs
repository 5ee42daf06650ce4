/// <summary>
/// Temperature contracts: a receiver's temperature can be set, while an emitter's can only be read.
/// </summary>
public interface IHeatReciever
{
    float Temperature { get; set; }
}

public interface IHeatEmitter
{
    float Temperature { get; }
}
