using FullInspector;

/// <summary>
/// An Effect subtype that adds no members of its own.
/// </summary>
public class Madness : Balance.Effect
{
}
