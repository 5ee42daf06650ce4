/// <summary>
/// An entry for topological ordering, with a settable order and two projection endpoints.
/// </summary>
public interface ITopologicalEntry
{
    int topologicalOrder { get; set; }
    UnityEngine.Vector2 startProjectionPoint { get; }
    UnityEngine.Vector2 endProjectionPoint { get; }
}
