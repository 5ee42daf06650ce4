// Stand-in for FullSerializer's fsData: one JSON value (null, bool, double, long, string, list or string-keyed object).
using System;
using System.Collections.Generic;

namespace FullSerializer
{
    public enum fsDataType
    {
        Array,
        Object,
        Double,
        Int64,
        Boolean,
        String,
        Null
    }

    public sealed class fsData
    {
        internal object Value;

        internal fsData(object value)
        {
            Value = value;
        }

        /// <summary>
        /// Each read makes a new fsData in this stub, whereas in FullSerializer Null is one shared
        /// static instance.
        /// </summary>
        public static fsData Null
        {
            get { return new fsData(null); }
        }

        public static fsData CreateDictionary()
        {
            return new fsData(new Dictionary<string, fsData>(StringComparer.Ordinal));
        }

        public fsDataType Type
        {
            get
            {
                if (Value == null) return fsDataType.Null;
                if (Value is bool) return fsDataType.Boolean;
                if (Value is double) return fsDataType.Double;
                if (Value is long) return fsDataType.Int64;
                if (Value is string) return fsDataType.String;
                return Value is List<fsData> ? fsDataType.Array : fsDataType.Object;
            }
        }

        public bool IsNull
        {
            get { return Value == null; }
        }

        public bool AsBool
        {
            get { return Cast<bool>(); }
        }

        public double AsDouble
        {
            get { return Cast<double>(); }
        }

        public long AsInt64
        {
            get { return Cast<long>(); }
        }

        public string AsString
        {
            get { return Cast<string>(); }
        }

        public Dictionary<string, fsData> AsDictionary
        {
            get { return Cast<Dictionary<string, fsData>>(); }
        }

        public List<fsData> AsList
        {
            get { return Cast<List<fsData>>(); }
        }

        T Cast<T>()
        {
            if (Value is T) return (T)Value;
            throw new InvalidCastException("Unable to cast <" + fsJsonPrinter.CompressedJson(this) + "> (with type = " + Type + ") to type " + typeof(T));
        }
    }
}
