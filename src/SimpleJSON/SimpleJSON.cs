/*
 * Implements the object node of a JSON tree, keeping named children in a Dictionary. Children can
 * be read by key or by position in the Dictionary's enumeration order. The node writes itself as
 * text, indented or compact, or in a tagged binary form. JSON.Parse forwards to JSONNode.Parse.
 */
using System.Text;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

namespace SimpleJSON
{
  public class JSONObject : JSONNode, IEnumerable
  {
    private Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

    /// <summary>
    /// When true, this object and everything nested in it are written compactly, even inside
    /// indented output.
    /// </summary>
    public bool inline = false;

    public JSONObject() {}
    public override JSONNodeType Tag { get { return JSONNodeType.Object; } }
    public override bool IsObject { get { return true; } }

    public override JSONNode this[string aKey]
    {
      get
      {
        // Reading a missing key returns a JSONLazyCreator for this object and key, never null; the
        // read itself adds nothing to m_Dict.
        if (m_Dict.ContainsKey(aKey))
          return m_Dict[aKey];
        else
          return new JSONLazyCreator(this, aKey);
      }
      set
      {
        // Null is stored as a JSONNull, so the key is still kept.
        if (value == null)
          value = new JSONNull();
        if (m_Dict.ContainsKey(aKey))
          m_Dict[aKey] = value;
        else
          m_Dict.Add(aKey, value);
      }
    }

    public override JSONNode this[int aIndex]
    {
      get
      {
        // Each positional lookup walks the dictionary with ElementAt; an out-of-range read gives
        // null.
        if (aIndex < 0 || aIndex >= m_Dict.Count)
          return null;
        return m_Dict.ElementAt(aIndex).Value;
      }
      set
      {
        if (value == null)
          value = new JSONNull();
        // An out-of-range write is ignored and adds no entry.
        if (aIndex < 0 || aIndex >= m_Dict.Count)
          return;
        string key = m_Dict.ElementAt(aIndex).Key;
        m_Dict[key] = value;
      }
    }

    public override int Count
    {
      get { return m_Dict.Count; }
    }

    public override void Add(string aKey, JSONNode aItem)
    {
      if (aItem == null)
        aItem = new JSONNull();

      // A null or empty key gets a fresh GUID string, so the item is always added; an existing key
      // is overwritten.
      if (!string.IsNullOrEmpty(aKey))
      {
        if (m_Dict.ContainsKey(aKey))
          m_Dict[aKey] = aItem;
        else
          m_Dict.Add(aKey, aItem);
      }
      else
        m_Dict.Add(Guid.NewGuid().ToString(), aItem);
    }

    public override JSONNode Remove(string aKey)
    {
      // A missing key gives null instead of throwing.
      if (!m_Dict.ContainsKey(aKey))
        return null;
      JSONNode tmp = m_Dict[aKey];
      m_Dict.Remove(aKey);
      return tmp;
    }

    public override JSONNode Remove(int aIndex)
    {
      if (aIndex < 0 || aIndex >= m_Dict.Count)
        return null;
      var item = m_Dict.ElementAt(aIndex);
      m_Dict.Remove(item.Key);
      return item.Value;
    }

    public override JSONNode Remove(JSONNode aNode)
    {
      try
      {
        // First throws when no value matches with ==, and the catch turns that into null.
        var item = m_Dict.Where(k => k.Value == aNode).First();
        m_Dict.Remove(item.Key);
        return aNode;
      }
      catch
      {
        return null;
      }
    }

    public override IEnumerable<JSONNode> Children {
      get {
        foreach (KeyValuePair<string, JSONNode> N in m_Dict)
          yield return N.Value;
      }
    }

    /// <summary>
    /// Enumeration yields KeyValuePair&lt;string, JSONNode&gt; entries, while Children yields only
    /// the values.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
      foreach (KeyValuePair<string, JSONNode> N in m_Dict)
        yield return N;
    }

    public override void Serialize (System.IO.BinaryWriter aWriter)
    {
      // Binary layout: the object tag byte, then the entry count as a four-byte int, then for each
      // entry a length-prefixed key string followed by the child's own serialized form.
      aWriter.Write((byte)JSONBinaryTag.Object);
      aWriter.Write(m_Dict.Count);
      foreach (string K in m_Dict.Keys)
      {
        aWriter.Write(K);
        m_Dict[K].Serialize(aWriter);
      }
    }

    internal override void WriteToStringBuilder (StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
    {
      aSB.Append('{');

      bool first = true;

      // inline overrides the mode passed in, and the changed mode is also handed down to the
      // children.
      if(inline)
        aMode = JSONTextMode.Compact;

      foreach (var k in m_Dict)
      {
        if (!first)
          aSB.Append (',');
        first = false;
        // In indented mode each entry starts on a new line indented by aIndent + aIndentInc; with
        // aIndent 0 and aIndentInc 2, {"a":1} becomes a brace, a line with two spaces and "a" : 1,
        // then a closing brace line.
        if (aMode == JSONTextMode.Indent)
          aSB.AppendLine ();
        if (aMode == JSONTextMode.Indent)
          aSB.Append (' ', aIndent+aIndentInc);
        aSB.Append ('\"').Append (Escape(k.Key)).Append ('\"');
        // Compact mode writes a bare colon, and any other mode writes " : ".
        if (aMode == JSONTextMode.Compact)
          aSB.Append(':');
        else
          aSB.Append(" : ");
        k.Value.WriteToStringBuilder (aSB, aIndent + aIndentInc, aIndentInc, aMode);
      }
      // The closing brace goes on its own line at the parent's indent.
      if (aMode == JSONTextMode.Indent)
        aSB.AppendLine ().Append (' ', aIndent);
      aSB.Append ('}');
    }
  }


  public static class JSON
  {
    public static JSONNode Parse(string aJSON)
    {
      return JSONNode.Parse(aJSON);
    }
  }
}
