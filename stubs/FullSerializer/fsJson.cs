// Stand-in for FullSerializer (namespace FullSerializer): fsJsonParser and fsJsonPrinter, JSON text to
// and from fsData. The JSON text itself is read and written by Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Numerics;
using Newtonsoft.Json;

namespace FullSerializer
{
    public static class fsJsonParser
    {
        /// <summary>Parses JSON text; throws when the text is not valid JSON.</summary>
        public static fsData Parse(string input)
        {
            fsData data;
            fsResult result = Parse(input, out data);
            if (result.Failed)
            {
                throw new Exception(result.FormattedMessages);
            }
            return data;
        }

        /// <summary>
        /// Parses JSON text into data. Whole numbers become Int64, numbers with a fraction or exponent
        /// Double.
        /// </summary>
        public static fsResult Parse(string input, out fsData data)
        {
            data = null;
            if (string.IsNullOrEmpty(input))
            {
                return fsResult.Fail("No input");
            }
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(input)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    if (!ReadToken(reader))
                    {
                        return fsResult.Fail("No JSON value in input");
                    }
                    data = ReadValue(reader);
                    if (ReadToken(reader))
                    {
                        data = null;
                        return fsResult.Fail("Unexpected content after the JSON value at line " + reader.LineNumber);
                    }
                }
            }
            catch (JsonException e)
            {
                data = null;
                return fsResult.Fail(e.Message);
            }
            return fsResult.Success;
        }

        // Reads the next token that is not a comment.
        private static bool ReadToken(JsonTextReader reader)
        {
            while (reader.Read())
            {
                if (reader.TokenType != JsonToken.Comment)
                {
                    return true;
                }
            }
            return false;
        }

        private static fsData ReadValue(JsonTextReader reader)
        {
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                {
                    fsData obj = fsData.CreateDictionary();
                    while (ReadToken(reader) && reader.TokenType == JsonToken.PropertyName)
                    {
                        string key = (string)reader.Value;
                        if (!ReadToken(reader))
                        {
                            throw new JsonReaderException("Missing value for " + key);
                        }
                        obj.AsDictionary[key] = ReadValue(reader);
                    }
                    if (reader.TokenType != JsonToken.EndObject)
                    {
                        throw new JsonReaderException("Unterminated object");
                    }
                    return obj;
                }
                case JsonToken.StartArray:
                {
                    fsData list = fsData.CreateList();
                    while (ReadToken(reader) && reader.TokenType != JsonToken.EndArray)
                    {
                        list.AsList.Add(ReadValue(reader));
                    }
                    if (reader.TokenType != JsonToken.EndArray)
                    {
                        throw new JsonReaderException("Unterminated array");
                    }
                    return list;
                }
                case JsonToken.Integer:
                    if (reader.Value is BigInteger)
                    {
                        return new fsData((double)(BigInteger)reader.Value);
                    }
                    return new fsData(Convert.ToInt64(reader.Value, CultureInfo.InvariantCulture));
                case JsonToken.Float:
                    return new fsData(Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture));
                case JsonToken.String:
                    return new fsData((string)reader.Value);
                case JsonToken.Boolean:
                    return new fsData((bool)reader.Value);
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return fsData.Null;
                default:
                    throw new JsonReaderException("Unexpected " + reader.TokenType + " at line " + reader.LineNumber);
            }
        }
    }

    /// <summary>
    /// FullSerializer's printer also has PrettyJson for indented output; this stub has only
    /// CompressedJson, so Print always gets Formatting.None and the indentation it sets never
    /// shows.
    /// </summary>
    public static class fsJsonPrinter
    {
        /// <summary>JSON text on one line, without spaces.</summary>
        public static string CompressedJson(fsData data)
        {
            return Print(data, Formatting.None);
        }

        private static string Print(fsData data, Formatting formatting)
        {
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                writer.Formatting = formatting;
                writer.Indentation = 4;
                Write(writer, data);
            }
            return text.ToString();
        }

        private static void Write(JsonTextWriter writer, fsData data)
        {
            switch (data.Type)
            {
                case fsDataType.Null:
                    writer.WriteNull();
                    break;
                case fsDataType.Boolean:
                    writer.WriteValue(data.AsBool);
                    break;
                case fsDataType.Int64:
                    writer.WriteValue(data.AsInt64);
                    break;
                // NaN and the infinities come out here as quoted text, because JsonTextWriter's
                // default float handling writes them as strings, so they parse back as String
                // data; FullSerializer's own printer writes them bare and its parser reads them
                // back as Double.
                case fsDataType.Double:
                    // Written so that it reads back as a Double (1.0, not 1).
                    writer.WriteValue(data.AsDouble);
                    break;
                case fsDataType.String:
                    writer.WriteValue(data.AsString);
                    break;
                case fsDataType.Object:
                    writer.WriteStartObject();
                    foreach (KeyValuePair<string, fsData> pair in data.AsDictionary)
                    {
                        writer.WritePropertyName(pair.Key);
                        Write(writer, pair.Value);
                    }
                    writer.WriteEndObject();
                    break;
                case fsDataType.Array:
                    writer.WriteStartArray();
                    foreach (fsData item in data.AsList)
                    {
                        Write(writer, item);
                    }
                    writer.WriteEndArray();
                    break;
            }
        }
    }
}
