/*
 * Keeps strings keyed by integer position in a sorted dictionary and renumbers those keys as
 * positions are inserted, deleted or moved, so each string stays with the same item. Every
 * renumbering goes through setKey, which removes and re-adds one entry, so each method orders its
 * steps to avoid landing on a key still in use. InitializeIterator copies the keys in ascending or
 * descending order and GetNext walks that copy, so it must be called first, and changes made
 * afterwards are not seen. Text-block load and save, cloning and serialization carry only the
 * entries, not the iterator position.
 */
using System.Collections.Generic;
using System;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
  [Serializable]
  public class CIndexStringDictionary: ISerializable
	{
	#region Members
		SortedDictionary<int, string> m_dict;
		int[] m_indicesIterator;
		int m_iterator;
	#endregion

	#region Properties
		public int Count
    {
      get { return m_dict.Count; }
    }
    public string this[int lIndex]
    {
      // Throws KeyNotFoundException for an absent index, so callers can check with Exists first.
      get { return m_dict[lIndex]; }
    }
	#endregion

	public void Add(int lIndexKey, string strData)
	{
    m_dict.Add(lIndexKey, strData);
	}

	public CIndexStringDictionary Clone()
	{
		CIndexStringDictionary oNewDictionary = new CIndexStringDictionary();
		foreach (KeyValuePair<int, string> item in this.m_dict)
		{
			oNewDictionary.m_dict.Add(item.Key, item.Value);
		}
		return oNewDictionary;
	}

  public bool Exists(int lIndex)
  {
    return m_dict.ContainsKey(lIndex);
  }

	public bool GetNext(ref int lIndex, ref string strData)
	{
		if (m_iterator >= m_indicesIterator.Length)
		{
			return false;
		}

		lIndex = m_indicesIterator[m_iterator];
		strData = m_dict[m_indicesIterator[m_iterator]];
		m_iterator++;

		return true;
	}

	public void HandleAddIndices(int lInsertIndex, int lNumIndices)
	{
		int[] indexArr = new int[m_dict.Count];
		m_dict.Keys.CopyTo(indexArr, 0);
		// Keys are walked from highest to lowest so a shifted key never lands on one not yet
		// moved: keys {2,3} with an insert at 2 of count 1 become 3→4 and then 2→3, whereas
		// ascending order would add 3 while 3 still exists.
		for (int i = indexArr.GetLength(0) - 1; i >= 0; i--)
		{
			int key = indexArr[i];
			if (key >= lInsertIndex)
			{
				setKey(key, (key + lNumIndices));
			}
		}
	}

	public void HandleDeleteIndices(IList<int> oIndices)
	{
    for (int i = 0; i < oIndices.Count; i++)
    {
      int lDeleteIndex = oIndices[i];
      m_dict.Remove(lDeleteIndex);
    }
    // With oIndices ascending, taking the largest first keeps each remaining index in the original
    // numbering: keys {1,2,4,5} deleting [2,4] become {1,5}, then 5→4, then 4→3, giving {1,3}.
    for (int i = oIndices.Count - 1; i >= 0; i--)
    {
      int lDeleteIndex = oIndices[i];

      SortedDictionary<int, string> updatedDict = new SortedDictionary<int, string>();
      foreach (KeyValuePair<int, string> item in this.m_dict)
      {
        if (item.Key > lDeleteIndex)
        {
          updatedDict.Add(item.Key - 1, item.Value);
        }
        else
        {
          updatedDict.Add(item.Key, item.Value);
        }
      }
      m_dict = updatedDict;
    }
	}

	public void HandleMoveIndicesDown(IList<int> oIndices)
	{
		// Last to first so a block moves as a unit: moving [2,3] down swaps 3 with 4, then 2 with
		// 3, leaving the old 4 at 2.
		for (int i = oIndices.Count - 1; i >= 0; i--)
		{
			int lMoveIndex = oIndices[i];
			HandleMoveIndices(lMoveIndex, lMoveIndex + 1);
		}
	}

	public void HandleMoveIndicesUp(IList<int> oIndices)
	{
		// First to last, mirroring the move down, so adjacent indices shift up together.
		for (int i = 0; i < oIndices.Count; i++)
		{
			int lMoveIndex = oIndices[i];
			HandleMoveIndices(lMoveIndex, lMoveIndex - 1);
		}
	}

	private void HandleMoveIndices(int lKeyIndex, int lNewIndex)
	{
		// Move an item without touching other items.  This is done by temporarily
		// moving the original data to a bogus key (int.MinValue) while the
		// item at the new index is moved into its place.
		if (m_dict.ContainsKey(lKeyIndex))
		{
			if (m_dict.ContainsKey(lNewIndex))
			{
				this.setKey(lKeyIndex, int.MinValue);
				if (m_dict.ContainsKey(lNewIndex))
				{
					this.setKey(lNewIndex, lKeyIndex);
				}
				this.setKey(int.MinValue, lNewIndex);
			}
			else
			{
				this.setKey(lKeyIndex, lNewIndex);
			}
		}
	}

	public void InitializeIterator(ESortOrder.Enum enumSortOrder)
	{
		if (enumSortOrder == ESortOrder.Enum.ASCENDING)
		{
			m_indicesIterator = new int[m_dict.Count];
			m_dict.Keys.CopyTo(m_indicesIterator, 0);
			m_iterator = 0;
		}
		else
		{
			m_indicesIterator = new int[m_dict.Count];
			m_dict.Keys.CopyTo(m_indicesIterator, 0);
			m_iterator = 0;

			Array.Sort(m_indicesIterator, (x, y) => -x.CompareTo(y));
		}
	}
	
  public void LoadAsTextBlocks(CStudyFile oStudyFile)
  {
    int lItemNum;
    m_dict.Clear();
    // The format is a count line, then for each entry a key line and a text block, as
    // SaveAsTextBlocks writes them; existing entries were cleared first.
    int lDataMax = oStudyFile.Stream.ReadLineInt32();

    for (int lNum = 0; lNum <= (lDataMax - 1); lNum++)
    {
      lItemNum = oStudyFile.Stream.ReadLineInt32();
      m_dict.Add(lItemNum, oStudyFile.Stream.ReadTextBlock());
    }
  }

	public void RemoveAll()
	{
		m_dict.Clear();
	}

  public void SaveAsTextBlocks(CStudyFile oStudyFile)
  {
    oStudyFile.Stream.WriteLine(m_dict.Count);
    foreach(KeyValuePair<int, string> item in this.m_dict)
    {
			oStudyFile.Stream.WriteLine(item.Key);
			oStudyFile.Stream.WriteTextBlock(item.Value);
    }
  }

	/// <summary>
	/// Throws if oldKey is missing or NewKey is already present in the dictionary.
	/// </summary>
	private void setKey(int oldKey, int NewKey)
	{
      string sValue = m_dict[oldKey];

      m_dict.Remove(oldKey);
      m_dict.Add(NewKey, sValue);
	}

    public CIndexStringDictionary()
    {
      m_dict = new SortedDictionary<int, string>();
    }

    /// <summary>
    /// Constructor for serialization that restores the dictionary
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    public CIndexStringDictionary(SerializationInfo info, StreamingContext context)
    {
        m_dict = (SortedDictionary<int, string>)info.GetValue("m_dict", typeof(SortedDictionary<int, string>));
    }

    /// <summary> Method to serialize the dictionary</summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("m_dict", m_dict);
    }
  }
}
