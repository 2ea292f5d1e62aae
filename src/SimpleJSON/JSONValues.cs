/*
 * The array and value nodes of a JSON tree: JSONArray keeps its children in a List, and
 * JSONString, JSONNumber, JSONBool and JSONNull each hold one value. Each writes itself as text
 * and in the tagged binary form: its JSONBinaryTag byte, then its data (an array writes its count
 * and its children, a string its length-prefixed text, a number a double, a bool one byte, null
 * nothing).
 */
using System.Text;
using System.IO;
using System.Globalization;
using System.Collections.Generic;

namespace SimpleJSON
{
  public class JSONArray : JSONNode
  {
    private List<JSONNode> m_List = new List<JSONNode>();

    public override JSONNodeType Tag { get { return JSONNodeType.Array; } }

    // An out-of-range read gives null.
    public override JSONNode this[int aIndex]
    {
      get
      {
        if (aIndex < 0 || aIndex >= m_List.Count)
          return null;
        return m_List[aIndex];
      }
    }

    public override int Count
    {
      get { return m_List.Count; }
    }

    // The key is ignored: the item goes at the end, a null as a JSONNull.
    public override void Add(string aKey, JSONNode aItem)
    {
      m_List.Add(aItem ?? new JSONNull());
    }

    public override IEnumerable<JSONNode> Children
    {
      get
      {
        foreach (JSONNode N in m_List)
          yield return N;
      }
    }

    public override void Serialize(BinaryWriter aWriter)
    {
      aWriter.Write((byte)JSONBinaryTag.Array);
      aWriter.Write(m_List.Count);
      foreach (JSONNode N in m_List)
        N.Serialize(aWriter);
    }

    // Laid out as JSONObject lays out its entries.
    internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
    {
      aSB.Append('[');
      for (int i = 0; i < m_List.Count; i++)
      {
        if (i > 0)
          aSB.Append(',');
        if (aMode == JSONTextMode.Indent)
          aSB.AppendLine().Append(' ', aIndent + aIndentInc);
        m_List[i].WriteToStringBuilder(aSB, aIndent + aIndentInc, aIndentInc, aMode);
      }
      if (aMode == JSONTextMode.Indent)
        aSB.AppendLine().Append(' ', aIndent);
      aSB.Append(']');
    }
  }

  public class JSONString : JSONNode
  {
    private string m_Data;

    public JSONString(string aData)
    {
      m_Data = aData ?? "";
    }

    public override JSONNodeType Tag { get { return JSONNodeType.String; } }

    public override void Serialize(BinaryWriter aWriter)
    {
      aWriter.Write((byte)JSONBinaryTag.String);
      aWriter.Write(m_Data);
    }

    internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
    {
      aSB.Append('\"').Append(Escape(m_Data)).Append('\"');
    }
  }

  public class JSONNumber : JSONNode
  {
    private double m_Data;

    public JSONNumber(double aData)
    {
      m_Data = aData;
    }

    public override JSONNodeType Tag { get { return JSONNodeType.Number; } }

    public override void Serialize(BinaryWriter aWriter)
    {
      aWriter.Write((byte)JSONBinaryTag.Number);
      aWriter.Write(m_Data);
    }

    internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
    {
      aSB.Append(m_Data.ToString("R", CultureInfo.InvariantCulture));
    }
  }

  public class JSONBool : JSONNode
  {
    private bool m_Data;

    public JSONBool(bool aData)
    {
      m_Data = aData;
    }

    public override JSONNodeType Tag { get { return JSONNodeType.Bool; } }

    public override void Serialize(BinaryWriter aWriter)
    {
      aWriter.Write((byte)JSONBinaryTag.Bool);
      aWriter.Write(m_Data);
    }

    internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
    {
      aSB.Append(m_Data ? "true" : "false");
    }
  }

  public class JSONNull : JSONNode
  {
    public override JSONNodeType Tag { get { return JSONNodeType.Null; } }

    public override void Serialize(BinaryWriter aWriter)
    {
      aWriter.Write((byte)JSONBinaryTag.Null);
    }

    internal override void WriteToStringBuilder(StringBuilder aSB, int aIndent, int aIndentInc, JSONTextMode aMode)
    {
      aSB.Append("null");
    }
  }
}
