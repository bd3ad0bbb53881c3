// Stand-in for the SimpleJSON plug-in: the app's files import its namespace but call nothing in it, so it holds a small real JSON reader.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    /// <summary>A parsed JSON value: object, array, string, number, boolean or null.</summary>
    public class JSONNode
    {
        Dictionary<string, JSONNode> members;
        List<JSONNode> items;
        string value;

        JSONNode() { }

        /// <summary>Parses JSON text.</summary>
        /// <exception cref="FormatException">The text is not JSON.</exception>
        public static JSONNode Parse(string json)
        {
            if (json == null) throw new ArgumentNullException(nameof(json));
            int pos = 0;
            JSONNode node = ReadValue(json, ref pos, 0);
            SkipWhitespace(json, ref pos);
            if (pos != json.Length) throw new FormatException("JSON: unexpected text at " + pos);
            return node;
        }

        /// <summary>The named member of an object; null when absent or when this is not an object.</summary>
        public JSONNode this[string key]
        {
            get
            {
                JSONNode child;
                return members != null && key != null && members.TryGetValue(key, out child) ? child : null;
            }
        }

        /// <summary>The item of an array at that position; null when out of range or when this is not an array.</summary>
        public JSONNode this[int index]
        {
            get { return items != null && index >= 0 && index < items.Count ? items[index] : null; }
        }

        /// <summary>A string's text, a number as written, "true"/"false", "null"; "" for an object or array.</summary>
        public string Value
        {
            get { return value ?? ""; }
        }

        static void SkipWhitespace(string s, ref int pos)
        {
            while (pos < s.Length && (s[pos] == ' ' || s[pos] == '\t' || s[pos] == '\n' || s[pos] == '\r' || s[pos] == '\uFEFF')) pos++;
        }

        static FormatException Error(string what, int pos)
        {
            return new FormatException("JSON: " + what + " at " + pos);
        }

        static JSONNode ReadValue(string s, ref int pos, int depth)
        {
            if (depth > 512) throw Error("nesting too deep", pos);
            SkipWhitespace(s, ref pos);
            if (pos >= s.Length) throw Error("value expected", pos);
            var node = new JSONNode();
            char c = s[pos];
            if (c == '{')
            {
                pos++;
                node.members = new Dictionary<string, JSONNode>();
                SkipWhitespace(s, ref pos);
                if (pos < s.Length && s[pos] == '}') { pos++; return node; }
                while (true)
                {
                    SkipWhitespace(s, ref pos);
                    if (pos >= s.Length || s[pos] != '"') throw Error("member name expected", pos);
                    string key = ReadString(s, ref pos);
                    SkipWhitespace(s, ref pos);
                    if (pos >= s.Length || s[pos] != ':') throw Error("':' expected", pos);
                    pos++;
                    node.members[key] = ReadValue(s, ref pos, depth + 1);
                    SkipWhitespace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    if (pos < s.Length && s[pos] == '}') { pos++; return node; }
                    throw Error("',' or '}' expected", pos);
                }
            }
            if (c == '[')
            {
                pos++;
                node.items = new List<JSONNode>();
                SkipWhitespace(s, ref pos);
                if (pos < s.Length && s[pos] == ']') { pos++; return node; }
                while (true)
                {
                    node.items.Add(ReadValue(s, ref pos, depth + 1));
                    SkipWhitespace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',') { pos++; continue; }
                    if (pos < s.Length && s[pos] == ']') { pos++; return node; }
                    throw Error("',' or ']' expected", pos);
                }
            }
            if (c == '"') { node.value = ReadString(s, ref pos); return node; }
            foreach (string word in new[] { "true", "false", "null" })
            {
                if (string.CompareOrdinal(s, pos, word, 0, word.Length) == 0) { pos += word.Length; node.value = word; return node; }
            }
            int start = pos;
            while (pos < s.Length && "+-.eE0123456789".IndexOf(s[pos]) >= 0) pos++;
            string number = s.Substring(start, pos - start);
            double parsed;
            if (number.Length == 0 || !double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
                throw Error("unexpected character", start);
            node.value = number;
            return node;
        }

        static string ReadString(string s, ref int pos)
        {
            pos++;
            var sb = new StringBuilder();
            while (true)
            {
                if (pos >= s.Length) throw Error("unterminated string", pos);
                char c = s[pos++];
                if (c == '"') return sb.ToString();
                if (c != '\\') { sb.Append(c); continue; }
                if (pos >= s.Length) throw Error("unterminated string", pos);
                char e = s[pos++];
                switch (e)
                {
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'u':
                        int code;
                        if (pos + 4 > s.Length || !int.TryParse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                            throw Error("bad \\u escape", pos);
                        sb.Append((char)code);
                        pos += 4;
                        break;
                    default: sb.Append(e); break; // \" \\ \/ and any other escaped character stand for themselves
                }
            }
        }
    }
}
