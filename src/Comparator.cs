/*
 * IsMet compares x with value once and reads the sign through operation. x is on the left, so Less
 * with value -20 and x = -25 gives true.
 */
using System;

/// <summary>
/// A test of a value against a configured one, e.g. "temperature &lt; -20".
/// </summary>
[Serializable]
public class Comparator<T> where T : IComparable<T>
{
    public enum Operation
    {
        Less,
        LessOrEqual,
        Equal,
        NotEqual,
        GreaterOrEqual,
        Greater
    }

    public Operation operation;

    public T value;

    public bool IsMet(T x)
    {
        var comparison = x.CompareTo(this.value);
        switch (this.operation)
        {
            case Operation.Less: return comparison < 0;
            case Operation.LessOrEqual: return comparison <= 0;
            case Operation.Equal: return comparison == 0;
            case Operation.NotEqual: return comparison != 0;
            case Operation.GreaterOrEqual: return comparison >= 0;
            // Greater, and any operation number outside the named ones, lands here.
            default: return comparison > 0;
        }
    }
}
