using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace Tools
{
    /// <summary>
    /// Walks a JSON text token by token. PropertyName keeps the last property name read, so it
    /// still names the property while its value (or the array or object it opens) is the current
    /// token. Strings give Token String, numbers, booleans and null give NotString with their text
    /// in Value (null gives ""). A syntax error gives one Undefined token, then Read returns false.
    /// </summary>
    public class JsonReader
    {
        public enum EToken
        {
            Undefined = 0,
            StartObject,
            EndObject,
            StartArray,
            EndArray,
            PropertyName,
            String,
            NotString,
            Number = NotString
        }

        private struct Item
        {
            public EToken Token;
            public string Value;
        }

        private readonly List<Item> m_Items = new List<Item>();
        private int m_Pos = -1;

        public EToken Token { get; private set; }
        public string Value { get; private set; }
        public string PropertyName { get; private set; }

        public JsonReader(string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text ?? "");
            var r = new Utf8JsonReader(data, new JsonReaderOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            try
            {
                while (r.Read())
                {
                    switch (r.TokenType)
                    {
                        case JsonTokenType.StartObject: Add(EToken.StartObject, null); break;
                        case JsonTokenType.EndObject: Add(EToken.EndObject, null); break;
                        case JsonTokenType.StartArray: Add(EToken.StartArray, null); break;
                        case JsonTokenType.EndArray: Add(EToken.EndArray, null); break;
                        case JsonTokenType.PropertyName: Add(EToken.PropertyName, r.GetString()); break;
                        case JsonTokenType.String: Add(EToken.String, r.GetString()); break;
                        case JsonTokenType.Number: Add(EToken.NotString, Encoding.UTF8.GetString(r.ValueSpan)); break;
                        case JsonTokenType.True: Add(EToken.NotString, "true"); break;
                        case JsonTokenType.False: Add(EToken.NotString, "false"); break;
                        case JsonTokenType.Null: Add(EToken.NotString, ""); break;
                    }
                }
            }
            catch (JsonException)
            {
                Add(EToken.Undefined, null);
            }
            if (m_Items.Count == 0)
                Add(EToken.Undefined, null);
        }

        /// <summary>
        /// The top-level objects of a reply (an array of objects, or one object) as name/value maps of
        /// their plain values; of a repeated name (or an array of values) the first value is kept.
        /// </summary>
        public static List<Dictionary<string, string>> ReadObjects(string text)
        {
            var res = new List<Dictionary<string, string>>();
            Dictionary<string, string> cur = null;
            int depth = 0;
            var j = new JsonReader(text ?? "");
            while (j.Read())
            {
                switch (j.Token)
                {
                    case EToken.StartObject:
                        if (++depth == 1)
                            cur = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        break;
                    case EToken.EndObject:
                        if (--depth == 0 && cur != null)
                        {
                            res.Add(cur);
                            cur = null;
                        }
                        break;
                    case EToken.String:
                    case EToken.NotString:
                        if (depth == 1 && cur != null && j.PropertyName != null && !cur.ContainsKey(j.PropertyName))
                            cur[j.PropertyName] = j.Value;
                        break;
                }
            }
            return res;
        }

        private void Add(EToken t, string v)
        {
            m_Items.Add(new Item { Token = t, Value = v });
        }

        /// <summary>
        /// Moves to the next token; false after the last one.
        /// </summary>
        public bool Read()
        {
            if (m_Pos + 1 >= m_Items.Count)
                return false;
            Item it = m_Items[++m_Pos];
            Token = it.Token;
            Value = it.Value;
            if (it.Token == EToken.PropertyName)
                PropertyName = it.Value;
            return true;
        }
    }
}
