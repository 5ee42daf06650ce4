// Stand-in for FullSerializer's fsJsonPrinter: writes fsData as compact or indented JSON text.
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace FullSerializer
{
    public static class fsJsonPrinter
    {
        public static string CompressedJson(fsData data)
        {
            var writer = new StringWriter(CultureInfo.InvariantCulture);
            Write(data, writer, -1);
            return writer.ToString();
        }

        public static void CompressedJson(fsData data, StreamWriter outputStream)
        {
            Write(data, outputStream, -1);
        }

        public static string PrettyJson(fsData data)
        {
            var writer = new StringWriter(CultureInfo.InvariantCulture);
            Write(data, writer, 0);
            return writer.ToString();
        }

        static void Write(fsData data, TextWriter w, int indent)
        {
            var inner = indent < 0 ? -1 : indent + 1;
            switch (data.Type)
            {
                case fsDataType.Null:
                    w.Write("null");
                    break;
                case fsDataType.Boolean:
                    w.Write(data.AsBool ? "true" : "false");
                    break;
                case fsDataType.Int64:
                    w.Write(data.AsInt64.ToString(CultureInfo.InvariantCulture));
                    break;
                case fsDataType.Double:
                    w.Write(FormatDouble(data.AsDouble));
                    break;
                case fsDataType.String:
                    w.Write(JsonConvert.ToString(data.AsString));
                    break;
                case fsDataType.Array:
                    var list = data.AsList;
                    w.Write('[');
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (i > 0) w.Write(',');
                        NewLine(w, inner);
                        Write(list[i], w, inner);
                    }
                    if (list.Count > 0) NewLine(w, indent);
                    w.Write(']');
                    break;
                case fsDataType.Object:
                    var dict = data.AsDictionary;
                    var first = true;
                    w.Write('{');
                    foreach (var pair in dict)
                    {
                        if (!first) w.Write(',');
                        first = false;
                        NewLine(w, inner);
                        w.Write(JsonConvert.ToString(pair.Key));
                        w.Write(indent < 0 ? ":" : ": ");
                        Write(pair.Value, w, inner);
                    }
                    if (dict.Count > 0) NewLine(w, indent);
                    w.Write('}');
                    break;
            }
        }

        static void NewLine(TextWriter w, int indent)
        {
            if (indent < 0) return;
            w.Write('\n');
            w.Write(new string(' ', indent * 4));
        }

        static string FormatDouble(double d)
        {
            if (double.IsNaN(d)) return "NaN";
            if (double.IsInfinity(d)) return d > 0 ? "Infinity" : "-Infinity";
            var s = d.ToString("R", CultureInfo.InvariantCulture);
            return s.IndexOfAny(new[] { '.', 'E', 'e' }) < 0 ? s + ".0" : s;
        }
    }
}
