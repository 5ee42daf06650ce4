/*
 * Compares objects by identity and hashes them with RuntimeHelpers.GetHashCode, which ignores any
 * overridden Equals or GetHashCode. Two distinct objects count as different keys even when they
 * compare equal.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class ObjectReferenceEqualityComparer<T> : EqualityComparer<T> where T : class
{
    private static System.Collections.Generic.IEqualityComparer<T> _defaultComparer;

    /// <summary>
    /// Hides EqualityComparer&lt;T&gt;.Default and returns a single cached instance of this
    /// comparer, created on first use.
    /// </summary>
    public static IEqualityComparer<T> Default
    {
        get
        {
            var defaultComparer = _defaultComparer;
            if (defaultComparer == null)
            {
                defaultComparer = new ObjectReferenceEqualityComparer<T>();
                _defaultComparer = defaultComparer;
            }
            return defaultComparer;
        }
    }

    public override bool Equals(T x, T y)
    {
        return object.ReferenceEquals(x, y);
    }

    public override int GetHashCode(T obj)
    {
        return RuntimeHelpers.GetHashCode(obj);
    }
}
