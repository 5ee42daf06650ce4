/*
 * A generic min and max pair for struct value types, plus placement options for positioning.
 */
using System;

public struct Range<T> where T : struct, IFormattable, IConvertible, IComparable, IComparable<T>, IEquatable<T>
{
    public T min;
    public T max;
}

public enum Position
{
    NearWall,
    Apart,
    Random,
    CornerRight,
    CornerLeft,
    FarWallStreet
}
