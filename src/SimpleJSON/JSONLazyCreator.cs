/*
 * What JSONObject gives for a key it does not hold. The read adds nothing; the first write of a
 * key through it makes a JSONObject, stores it in the parent under the missing key, and later
 * reads and writes go to that object. Reading a key through it gives another lazy creator, so
 * node["a"]["b"] = value makes both levels. Until written it stands for null: it writes itself
 * as null, in text and in binary form.
 */
using System.Text;
using System.IO;

namespace SimpleJSON
{
  public class JSONLazyCreator : JSONNode
  {
    private JSONNode m_Node;
    private string m_Key;
    private JSONNode m_Made;

    internal JSONLazyCreator(JSONNode aNode, string aKey)
    {
      m_Node = aNode;
      m_Key = aKey;
    }

    public override JSONNodeType Tag { get { return JSONNodeType.None; } }

    public override JSONNode this[string aKey]
    {
      get
      {
        if (m_Made != null)
          return m_Made[aKey];
        return new JSONLazyCreator(this, aKey);
      }
      set
      {
        if (m_Made == null)
        {
          m_Made = new JSONObject();
          m_Node[m_Key] = m_Made;
        }
        m_Made[aKey] = value;
      }
    }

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
