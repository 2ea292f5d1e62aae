/*
 * Keeps an int-indexed list of boxed values and persists it through SaveData under keys built from
 * FullKey. Save writes an index record at FullKey/##index## holding one type code per slot, joined
 * with '|' and using "N" for null slots, then one raw entry per non-null slot at FullKey/<index>.
 * Load clears the list and rebuilds it slot by slot from that index, so slot positions survive a
 * round trip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

using UnityEngine;

namespace Quatatix.Utils
{
  public class SaveList : SaveDataCollection<int>
  {
    public SaveList()
    {
      this.Values = new List<object>();
    }

    /// <summary>
    /// Loads at once, so a list opened on an existing key already holds its stored slots.
    /// </summary>
    public SaveList(string fullKey)
      : this()
    {
      this.FullKey = fullKey;
      this.Load();
    }

    public override int Count
    {
      get { return this.Values.Count; }
    }

    private string GetFullKey(string key)
    {
      return this.FullKey + "/" + key;
    }

    protected override string GetFullKey(int key)
    {
      return this.GetFullKey(Convert.ToString(key, CultureInfo.InvariantCulture));
    }
    
    public override void Clear()
    {
      this.Values.Clear();
    }
    
    /// <summary>
    /// Out-of-range keys are ignored. Only the last slot is really removed; a middle slot becomes
    /// null so later slots keep their indices, e.g. deleting 1 from [a, b, c] gives [a, null, c].
    /// </summary>
    public override void Delete(int key)
    {
      if (key < 0 || key >= this.Values.Count)
        return;

      if (key == this.Values.Count - 1)
        this.Values.RemoveAt(key);
      else
        this.Values[key] = null;
    }

    private List<object> Values { get; set; }

    #region Persistence stuff
    
    private static string CombineKeys(string fullKey, string subKey)
    {
      return fullKey + "/" + subKey;
    }
    
    private static string CombineKeys(string fullKey, int index)
    {
      return fullKey + "/" + Convert.ToString(index, CultureInfo.InvariantCulture);
    }

    private void SaveIndex()
    {
      var indexBuilder = new StringBuilder();
      foreach (var value in this.Values)
      {
        if (indexBuilder.Length > 0)
          indexBuilder.Append("|");

        indexBuilder.Append(value != null ? SaveData.TypeCodeFromObject(value) : "N");
      }

      SaveData.SaveRaw(this.GetFullKey("##index##"), indexBuilder.ToString());
    }

    private void SaveEntry(int index, object value)
    {
      SaveData.SaveRaw(this.GetFullKey(index), value);
    }

    /// <summary>
    /// The index is written first; null slots appear only as a code in the index and get no entry.
    /// </summary>
    public override void Save()
    {
      this.SaveIndex();

      var index = 0;

      foreach (var value in this.Values)
      {
        if (value != null)
          this.SaveEntry(index, value);
        index++;
      }
    }

    private struct IndexEntry
    {
      public int Index;
      public SaveDataTypes Type;

      public IndexEntry(int index, SaveDataTypes type)
      {
        this.Index = index;
        this.Type = type;
      }
    }

    /// <summary>
    /// Splits the index string on '|' lazily, numbering from 0: for "A|N|B" the cursor visits 0, 2
    /// and 4, yielding slots 0, 1 and 2. A missing index reads as empty and yields nothing, and a
    /// trailing '|' adds no slot.
    /// </summary>
    private IEnumerable<IndexEntry> LoadIndex()
    {
      var indexString = (string)SaveData.LoadRaw(this.GetFullKey("##index##"), SaveDataTypes.String) ?? string.Empty;
      var cursor = 0;
      var index = 0;
      while (cursor < indexString.Length)
      {
        var typeStart = cursor;
        var typeEnd = indexString.IndexOf('|', cursor);

        if (typeEnd < 0) typeEnd = indexString.Length;

        var typeCode = indexString.Substring(typeStart, typeEnd - typeStart);
        var type = SaveData.TypeEnumFromCode(typeCode);

        yield return new IndexEntry(index, type);

        index++;
        cursor = typeEnd + 1;
      }
    }

    /// <summary>
    /// Codes that TypeEnumFromCode maps to Unknown become null slots without a read, keeping
    /// positions aligned with the index.
    /// </summary>
    private void LoadEntry(IndexEntry indexEntry)
    {
      this.Values.Add(indexEntry.Type == SaveDataTypes.Unknown ? null : SaveData.LoadRaw(this.GetFullKey(indexEntry.Index), indexEntry.Type));
    }

    public override void Load()
    {
      this.Values.Clear();
      foreach (var indexEntry in this.LoadIndex())
      {
        this.LoadEntry(indexEntry);
      }
    }

    #endregion

    protected override object GetRaw(int index)
    {
      if (index < 0 || index >= this.Values.Count)
        return null;
      else
        return Values[index];
    }

    /// <summary>
    /// Pads with nulls up to the index, so setting 3 on an empty list gives [null, null, null,
    /// value]; negative indices throw.
    /// </summary>
    protected override void SetRaw(int index, object value)
    {
      if (index < 0)
        throw new ArgumentOutOfRangeException("index");

      while (index >= this.Values.Count)
        this.Values.Add(null);

      this.Values[index] = value;
    }

    public override void Dump()
    {
      Debug.Log(string.Format("<{0}> SaveList", this.FullKey));

      var index = 0;

      foreach (var value in this.Values)
      {
        var collection = value as SaveDataCollection;

        if (collection != null)
          collection.Dump();
        else
          Debug.Log(string.Format("[{0}] = {1}", index, value));

        index++;
      }
    }
  }
}
