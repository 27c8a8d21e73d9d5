/*
 * Scans a Serilog JSON settings file token by token, skipping comments, and collects one SinkData
 * per property named after Property.Name. ParseSerilog finds each such property, and ParseSinkData
 * reads the sink's name and any path-like string that follows. Reading stops at the first end of
 * an object.
 */
using System.IO;
using System.Collections.Generic;
using System.Text.Json;
using System;
using System.Linq;
using FENROBEX.Logging.Enum;

namespace FENROBEX.Logging.Sink
{
    internal class SinkReaderUtility
    {
        public static List <SinkData> ParseSerilog(string filePath)
        {
            ReadOnlySpan<byte> jsonReadOnlySpan = File.ReadAllBytes(filePath);
            if (jsonReadOnlySpan.StartsWith(new ReadOnlySpan<byte>(new byte[] { 0xEF, 0xBB, 0xBF })))
            {
                jsonReadOnlySpan = jsonReadOnlySpan.Slice(3);
            }
            Utf8JsonReader jsonReader = new Utf8JsonReader(jsonReadOnlySpan, new JsonReaderOptions
            {
                CommentHandling = JsonCommentHandling.Skip
            });
            List<SinkData> sinkDatas = new List<SinkData>();

            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonTokenType.PropertyName)
                {
                    // Any property with this name anywhere in the document starts a new entry, not
                    // only those inside a sink list.
                    if (jsonReader.GetString().Equals(Property.Name.ToString()))
                    {
                        // Utf8JsonReader is a struct passed by value, so ParseSinkData advances
                        // its own copy and this loop resumes right after the name token.
                        sinkDatas.Add(ParseSinkData(jsonReader));
                    }
                }
            }

            return sinkDatas;
        }

        private static SinkData ParseSinkData(Utf8JsonReader reader)
        {
            // Starting with the name property as current makes the first string read, the value of
            // that property, become SinkName.
            var currentProp = Property.Name.ToString();
            var sinkData = new SinkData();

            while (reader.Read())
            {
                switch (reader.TokenType)
                {
                    case JsonTokenType.PropertyName:
                        currentProp = reader.GetString(); 
                        break;
                    case JsonTokenType.String:
                        if (Property.Name.ToString().Equals(currentProp))
                        {
                            string sinkName = reader.GetString();
                            sinkData.SinkName = sinkName;
                        }
                        // Substring match, so keys such as "path" or "pathFormat" both set
                        // SinkPath. For {"Name": "File", "Args": {"path": ""}} the result is
                        // SinkName "File" and SinkPath "".
                        if (currentProp.Contains(Property.Path.ToString()) || (currentProp.Contains(Property.path.ToString())))
                        {
                            string path = reader.GetString();
                            sinkData.SinkPath = path;
                        }
                        break;
                    // Returns at the first closing brace, which is usually the end of the nested
                    // Args object after its path has been read.
                    case JsonTokenType.EndObject:
                        return sinkData;
                    case JsonTokenType.StartObject:
                        break;
                    case JsonTokenType.StartArray:
                        break;
                    case JsonTokenType.EndArray:
                        break;
                }
            }

            return sinkData;
        }
    }
}
