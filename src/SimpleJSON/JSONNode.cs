/*
 * The base of every node in a JSON tree, with the node types, binary tags and text modes. A plain
 * node has no children: key and index reads give null, and writes, Add and Remove do nothing.
 * Parse reads JSON text into JSONObject, JSONArray, JSONString, JSONNumber, JSONBool and JSONNull
 * nodes and throws a FormatException on malformed text. ToString() writes a node compactly and
 * ToString(indent) writes it indented by that many spaces a level.
 */
using System;
using System.Text;
using System.IO;
using System.Globalization;
using System.Collections.Generic;

namespace SimpleJSON
{
  public enum JSONNodeType
  {
    Array, Object, String, Number, Null, Bool, None
  }

  // The first byte of each node's binary form.
  public enum JSONBinaryTag
  {
    Array = 1, Object = 2, String = 3, Number = 4, Bool = 5, Null = 6
  }

  public enum JSONTextMode
  {
    Compact, Indent
  }

  public abstract class JSONNode
  {
    public abstract JSONNodeType Tag { get; }
    public virtual bool IsObject { get { return false; } }

    public virtual JSONNode this[string aKey] { get { return null; } set {} }
    public virtual JSONNode this[int aIndex] { get { return null; } set {} }
    public virtual int Count { get { return 0; } }

    public virtual void Add(string aKey, JSONNode aItem) {}
    public virtual JSONNode Remove(string aKey) { return null; }
    public virtual JSONNode Remove(int aIndex) { return null; }
    public virtual JSONNode Remove(JSONNode aNode) { return null; }

    public virtual IEnumerable<JSONNode> Children { get { yield break; } }

    public abstract void Serialize(BinaryWriter aWriter);
    internal abstract void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode);

    public override string ToString()
    {
      var sb = new StringBuilder();
      WriteToStringBuilder(sb, 0, 0, JSONTextMode.Compact);
      return sb.ToString();
    }

    public string ToString(int aIndent)
    {
      var sb = new StringBuilder();
      WriteToStringBuilder(sb, 0, aIndent, JSONTextMode.Indent);
      return sb.ToString();
    }

    /// <summary>
    /// Escapes a string for use between quotes: backslash, quote and the control characters.
    /// </summary>
    internal static string Escape(string aText)
    {
      var sb = new StringBuilder(aText.Length);
      foreach (char c in aText)
      {
        switch (c)
        {
          case '\\': sb.Append("\\\\"); break;
          case '\"': sb.Append("\\\""); break;
          case '\n': sb.Append("\\n"); break;
          case '\r': sb.Append("\\r"); break;
          case '\t': sb.Append("\\t"); break;
          case '\b': sb.Append("\\b"); break;
          case '\f': sb.Append("\\f"); break;
          default:
            if (c < ' ')
              sb.Append("\\u").Append(((int)c).ToString("x4"));
            else
              sb.Append(c);
            break;
        }
      }
      return sb.ToString();
    }

    public static JSONNode Parse(string aJSON)
    {
      int i = 0;
      JSONNode node = ParseValue(aJSON, ref i);
      SkipSpace(aJSON, ref i);
      if (i < aJSON.Length)
        throw Error(i, "text after the value");
      return node;
    }

    private static FormatException Error(int aPos, string aWhat)
    {
      return new FormatException("JSON: " + aWhat + " at " + aPos);
    }

    private static void SkipSpace(string s, ref int i)
    {
      while (i < s.Length && char.IsWhiteSpace(s[i]))
        i++;
    }

    private static void Expect(string s, ref int i, char c)
    {
      SkipSpace(s, ref i);
      if (i >= s.Length || s[i] != c)
        throw Error(i, "expected '" + c + "'");
      i++;
    }

    private static bool Word(string s, ref int i, string aWord)
    {
      if (string.CompareOrdinal(s, i, aWord, 0, aWord.Length) != 0)
        return false;
      i += aWord.Length;
      return true;
    }

    private static JSONNode ParseValue(string s, ref int i)
    {
      SkipSpace(s, ref i);
      if (i >= s.Length)
        throw Error(i, "missing value");
      char c = s[i];
      if (c == '{' || c == '[')
      {
        bool isObject = c == '{';
        char close = isObject ? '}' : ']';
        JSONNode node = isObject ? new JSONObject() : new JSONArray();
        i++;
        SkipSpace(s, ref i);
        if (i < s.Length && s[i] == close)
        {
          i++;
          return node;
        }
        while (true)
        {
          // Object entries go through the indexer, so an empty key stays empty and a repeated key
          // keeps its last value.
          if (isObject)
          {
            SkipSpace(s, ref i);
            string key = ParseString(s, ref i);
            Expect(s, ref i, ':');
            node[key] = ParseValue(s, ref i);
          }
          else
            node.Add(null, ParseValue(s, ref i));
          SkipSpace(s, ref i);
          if (i < s.Length && s[i] == ',')
          {
            i++;
            continue;
          }
          Expect(s, ref i, close);
          return node;
        }
      }
      if (c == '"')
        return new JSONString(ParseString(s, ref i));
      if (Word(s, ref i, "true"))
        return new JSONBool(true);
      if (Word(s, ref i, "false"))
        return new JSONBool(false);
      if (Word(s, ref i, "null"))
        return new JSONNull();
      int start = i;
      while (i < s.Length && "+-.eE0123456789".IndexOf(s[i]) >= 0)
        i++;
      double d;
      if (!double.TryParse(s.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture, out d))
        throw Error(start, "bad value");
      return new JSONNumber(d);
    }

    private static string ParseString(string s, ref int i)
    {
      Expect(s, ref i, '"');
      var sb = new StringBuilder();
      while (true)
      {
        if (i >= s.Length)
          throw Error(i, "unterminated string");
        char c = s[i++];
        if (c == '"')
          return sb.ToString();
        if (c != '\\')
        {
          sb.Append(c);
          continue;
        }
        if (i >= s.Length)
          throw Error(i, "unterminated string");
        c = s[i++];
        switch (c)
        {
          case 'n': sb.Append('\n'); break;
          case 'r': sb.Append('\r'); break;
          case 't': sb.Append('\t'); break;
          case 'b': sb.Append('\b'); break;
          case 'f': sb.Append('\f'); break;
          case 'u':
            int code;
            if (i + 4 > s.Length || !int.TryParse(s.Substring(i, 4), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out code))
              throw Error(i, "bad \\u escape");
            sb.Append((char)code);
            i += 4;
            break;
          // \" \\ \/ and any other escaped character stand for themselves.
          default: sb.Append(c); break;
        }
      }
    }
  }
}
