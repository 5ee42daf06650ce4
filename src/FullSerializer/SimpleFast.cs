/*
 * Wraps FullSerializer in one-call helpers that turn an object into JSON text, UTF-8 bytes or a
 * file, and turn JSON text or a file back into an object. Each helper reports problems as an
 * fsResult instead of throwing. A separate writer flattens an fsData tree into a binary stream.
 */
using FullSerializer;
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace FullSerializer
{
    public static class fsJsonSerializer
    {
        /// <summary>
        /// A fresh fsSerializer is created on every call. When serialization fails, json is set to
        /// empty and the failing result is returned without printing anything.
        /// </summary>
        public static fsResult TrySerialize<T>(T instance, out string json, bool pretty = false)
        {
            fsData data;
            fsResult r;

            fsSerializer fsSerializer = new fsSerializer();
            r = fsSerializer.TrySerialize<T>(instance, out data);
            if (r.Failed)
            {
                json = string.Empty;
                return r;
            }

            if (!pretty)
                json = fsJsonPrinter.CompressedJson(data);
            else
                json = fsJsonPrinter.PrettyJson(data);
            return r;
        }

        /// <summary>
        /// Does the same as the string overload, but encodes the printed JSON as UTF-8. bytes is
        /// null when serialization fails.
        /// </summary>
        public static fsResult TrySerialize<T>(T instance, out byte[] bytes, bool pretty = false)
        {
            fsData data;
            fsResult r;

            fsSerializer fsSerializer = new fsSerializer();
            r = fsSerializer.TrySerialize<T>(instance, out data);
            if (r.Failed)
            {
                bytes = null;
                return r;
            }

            string result;

            if (!pretty)
                result = fsJsonPrinter.CompressedJson(data);
            else
                result = fsJsonPrinter.PrettyJson(data);

            bytes = Encoding.UTF8.GetBytes(result);
            return r;
        }

        public static fsResult TryDeserialize<T>(string json, out T instance)
        {
            fsData data;
            fsResult r;
            instance = default(T);

            // For null or empty input, instance stays default(T) and the call fails before the
            // parser is reached.
            if (json == null || json.Length == 0)
            {
                return fsResult.Fail("Json is empty");
            }

            r = fsJsonParser.Parse(json, out data);
            if (r.Failed)
            {
                return r;
            }

            fsSerializer fsSerializer = new fsSerializer();
            r = fsSerializer.TryDeserialize<T>(data, ref instance);
            return r;
        }

        /// <summary>
        /// A serialization failure is returned before the file is touched. Any write exception
        /// becomes a failed result that carries the exception text.
        /// </summary>
        public static fsResult TrySerialize<T>(T instance, FileInfo file, bool pretty = false)
        {
            string json;
            fsResult res = TrySerialize<T>(instance, out json, pretty);

            if (res.Failed)
            {
                return res;
            }
            try
            {
                File.WriteAllText(file.FullName, json);
            }
            catch (Exception e)
            {
                return fsResult.Fail(e.ToString());
            }

            return res;
        }

        /// <summary>
        /// A read exception becomes a failed result with instance set to default(T). Otherwise, the
        /// text goes through the string TryDeserialize, so an empty file fails as "Json is empty".
        /// </summary>
        public static fsResult TryDeserialize<T>(FileInfo file, out T instance)
        {
            string json = string.Empty;
            try
            {
                json = File.ReadAllText(file.FullName);
            }
            catch (Exception e)
            {
                instance = default(T);
                return fsResult.Fail(e.ToString());
            }

            fsResult res = TryDeserialize<T>(json, out instance);

            return res;
        }
    }

    public static class fsDataBinaryWriter
    {
        /// <summary>
        /// The output carries no type markers and no element counts. To read it back, a reader must
        /// already know the shape of the data. Null is written as a four-byte int 0, and doubles
        /// are written as invariant-culture strings, for example 1.5 as "1.5".
        /// </summary>
        private static void BuildBinary(fsData data, BinaryWriter writer)
        {
            switch (data.Type)
            {
                case fsDataType.Null:
                    writer.Write(0);
                    break;
                case fsDataType.Boolean:
                    writer.Write(data.AsBool);
                    break;
                case fsDataType.Double:
                    writer.Write(ConvertDoubleToString(data.AsDouble));
                    break;
                case fsDataType.Int64:
                    writer.Write(data.AsInt64);
                    break;
                case fsDataType.String:
                    writer.Write(data.AsString);
                    break;
                case fsDataType.Object:
                    // Each key is written just before its value, in the order the dictionary
                    // enumerates.
                    foreach (var entry in data.AsDictionary)
                    {
                        writer.Write(entry.Key);
                        BuildBinary(entry.Value, writer);
                    }
                    break;
                case fsDataType.Array:
                    foreach (var entry in data.AsList)
                    {
                        BuildBinary(entry, writer);
                    }
                    break;
            }
        }

        private static string ConvertDoubleToString(double d)
        {
            if (Double.IsInfinity(d) || Double.IsNaN(d))
            {
                // make sure to update this if the formatting below ever changes
                return d.ToString(CultureInfo.InvariantCulture);
            }

            return d.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The returned stream is left positioned after the last written byte, so a reader must
        /// seek to 0 first.
        /// </summary>
        public static MemoryStream GenerateBinary(fsData data)
        {
            var resultStream = new MemoryStream();
            var resultWriter = new BinaryWriter(resultStream);
            BuildBinary(data, resultWriter);

            return resultStream;
        }
    }
}
