// Stand-in for FullSerializer's fsJsonParser: reads JSON text (via Newtonsoft's reader) into fsData.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace FullSerializer
{
    public static class fsJsonParser
    {
        public static fsResult Parse(string input, out fsData data)
        {
            data = fsData.Null;
            if (string.IsNullOrEmpty(input)) return fsResult.Fail("No input");
            try
            {
                using (var reader = new JsonTextReader(new StringReader(input)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    Next(reader);
                    data = Read(reader);
                    while (reader.Read())
                    {
                        if (reader.TokenType != JsonToken.Comment) return fsResult.Fail("Unexpected content after the JSON value");
                    }
                }
                return fsResult.Success;
            }
            catch (JsonException e)
            {
                data = fsData.Null;
                return fsResult.Fail(e.Message);
            }
        }

        public static fsData Parse(string input)
        {
            fsData data;
            Parse(input, out data).AssertSuccess();
            return data;
        }

        static void Next(JsonReader reader)
        {
            do
            {
                if (!reader.Read()) throw new JsonReaderException("Unexpected end of JSON input");
            }
            while (reader.TokenType == JsonToken.Comment);
        }

        static fsData Read(JsonReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    var dict = fsData.CreateDictionary();
                    for (Next(reader); reader.TokenType != JsonToken.EndObject; Next(reader))
                    {
                        var key = (string)reader.Value;
                        Next(reader);
                        dict.AsDictionary[key] = Read(reader);
                    }
                    return dict;
                case JsonToken.StartArray:
                    var list = new List<fsData>();
                    for (Next(reader); reader.TokenType != JsonToken.EndArray; Next(reader)) list.Add(Read(reader));
                    return new fsData(list);
                case JsonToken.Integer:
                    if (reader.Value is long) return new fsData(reader.Value);
                    // An integer too large for long arrives here and becomes a double in this
                    // stub, whereas FullSerializer's own parser reports a bad Int64 format for it.
                    return new fsData(double.Parse(reader.Value.ToString(), CultureInfo.InvariantCulture));
                case JsonToken.Float:
                case JsonToken.String:
                case JsonToken.Boolean:
                    return new fsData(reader.Value);
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return fsData.Null;
                default:
                    throw new JsonReaderException("Unexpected token " + reader.TokenType);
            }
        }
    }
}
