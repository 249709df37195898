// Stand-in for the JSONObject asset-store library (parse, build and print JSON).
// A string keeps its text exactly as written between the quotes (escapes included) and prints it back as is;
// a number prints as written.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    public Type type = Type.NULL;
    public List<JSONObject> list = new List<JSONObject>();
    public List<string> keys;
    public string str;
    string number;
    bool b;

    public bool IsNull => type == Type.NULL;
    public int Count => list.Count;

    public JSONObject() : this(Type.OBJECT) { }

    public JSONObject(Type t)
    {
        type = t;
        if (t == Type.OBJECT) keys = new List<string>();
    }

    public JSONObject(string json)
    {
        int pos = 0;
        SkipSpace(json ?? "", ref pos);
        if (pos < (json ?? "").Length) Parse(json, ref pos, this);
    }

    public static JSONObject Create() => new JSONObject();
    public static JSONObject Create(string json) => new JSONObject(json);

    static JSONObject StringObject(string text) =>
        text == null ? new JSONObject(Type.NULL) : new JSONObject(Type.STRING) { str = text };
    static JSONObject NumberObject(string text) => new JSONObject(Type.NUMBER) { number = text };

    public JSONObject this[string name] => GetField(name);

    public void Add(JSONObject obj) => list.Add(obj);
    public void Add(string text) => list.Add(StringObject(text));

    public void AddField(string name, JSONObject obj)
    {
        if (type != Type.OBJECT)
        {
            keys = new List<string>();
            if (type == Type.ARRAY) for (int i = 0; i < list.Count; i++) keys.Add(i.ToString());
            type = Type.OBJECT;
        }
        keys.Add(name);
        list.Add(obj);
    }
    public void AddField(string name, string text) => AddField(name, StringObject(text));
    public void AddField(string name, int value) => AddField(name, NumberObject(value.ToString(CultureInfo.InvariantCulture)));
    public void AddField(string name, float value) => AddField(name, NumberObject(value.ToString(CultureInfo.InvariantCulture)));

    public void SetField(string name, JSONObject obj)
    {
        int index = keys == null ? -1 : keys.IndexOf(name);
        if (index >= 0) list[index] = obj;
        else AddField(name, obj);
    }
    public void SetField(string name, string text) => SetField(name, StringObject(text));

    public bool HasField(string name) => keys != null && keys.Contains(name);

    public void RemoveField(string name)
    {
        int index = keys == null ? -1 : keys.IndexOf(name);
        if (index < 0) return;
        keys.RemoveAt(index);
        list.RemoveAt(index);
    }

    public JSONObject GetField(string name)
    {
        int index = keys == null ? -1 : keys.IndexOf(name);
        return index >= 0 ? list[index] : null;
    }

    public void GetField(string name, Action<JSONObject> found, Action<string> failed = null)
    {
        int index = keys == null ? -1 : keys.IndexOf(name);
        if (index >= 0) found?.Invoke(list[index]);
        else failed?.Invoke(name);
    }

    public override string ToString() => ToString(false);

    public string ToString(bool pretty)
    {
        StringBuilder sb = new StringBuilder();
        Print(sb, pretty, 0);
        return sb.ToString();
    }

    void Print(StringBuilder sb, bool pretty, int depth)
    {
        switch (type)
        {
            case Type.NULL: sb.Append("null"); return;
            case Type.STRING: sb.Append('"').Append(str).Append('"'); return;
            case Type.NUMBER: sb.Append(number); return;
            case Type.BOOL: sb.Append(b ? "true" : "false"); return;
        }
        bool isObject = type == Type.OBJECT;
        sb.Append(isObject ? '{' : '[');
        for (int i = 0; i < list.Count; i++)
        {
            if (i > 0) sb.Append(',');
            if (pretty) sb.Append('\n').Append('\t', depth + 1);
            if (isObject) sb.Append('"').Append(keys[i]).Append(pretty ? "\": " : "\":");
            list[i].Print(sb, pretty, depth + 1);
        }
        if (pretty && list.Count > 0) sb.Append('\n').Append('\t', depth);
        sb.Append(isObject ? '}' : ']');
    }

    static void SkipSpace(string s, ref int pos)
    {
        while (pos < s.Length && char.IsWhiteSpace(s[pos])) pos++;
    }

    // Reads the raw text between the quotes at pos (a backslash keeps the next character as is).
    static string ReadString(string s, ref int pos)
    {
        int start = ++pos;
        while (pos < s.Length && s[pos] != '"') pos += s[pos] == '\\' ? 2 : 1;
        string text = s.Substring(start, Math.Min(pos, s.Length) - start);
        pos++;
        return text;
    }

    static void Parse(string s, ref int pos, JSONObject into)
    {
        char c = s[pos];
        if (c == '{' || c == '[')
        {
            bool isObject = c == '{';
            into.type = isObject ? Type.OBJECT : Type.ARRAY;
            into.keys = isObject ? new List<string>() : null;
            pos++;
            SkipSpace(s, ref pos);
            while (pos < s.Length && s[pos] != (isObject ? '}' : ']'))
            {
                if (isObject)
                {
                    into.keys.Add(ReadString(s, ref pos));
                    SkipSpace(s, ref pos);
                    pos++; // ':'
                    SkipSpace(s, ref pos);
                }
                JSONObject value = new JSONObject(Type.NULL);
                Parse(s, ref pos, value);
                into.list.Add(value);
                SkipSpace(s, ref pos);
                if (pos < s.Length && s[pos] == ',') pos++;
                SkipSpace(s, ref pos);
            }
            pos++;
        }
        else if (c == '"')
        {
            into.type = Type.STRING;
            into.str = ReadString(s, ref pos);
        }
        else
        {
            int start = pos;
            while (pos < s.Length && ",}] \t\r\n".IndexOf(s[pos]) < 0) pos++;
            string word = s.Substring(start, pos - start);
            if (word == "true" || word == "false")
            {
                into.type = Type.BOOL;
                into.b = word == "true";
            }
            else if (word == "null") into.type = Type.NULL;
            else
            {
                into.type = Type.NUMBER;
                into.number = word;
            }
        }
    }
}
