/// <summary>
/// Selects one colour channel, either R, G, B or A, or hue, saturation or value.
/// </summary>
public enum ColorValues
{
    R,
    G,
    B,
    A,
    Hue,
    Saturation,
    Value
}
