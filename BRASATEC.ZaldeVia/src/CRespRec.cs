/*
 * Holds one respondent record as key/value strings, with lookup by key and an iterator over a
 * snapshot of all pairs. InitializeIterator must run before GetNextData, and error messages name
 * the respondent through the sys_ number keys.
 */
using System;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    public class CRespRec
    {
        private readonly Dictionary<string, string> m_dictData;

        /// <summary>
        /// Snapshot taken by InitializeIterator; data added later is not seen until the iterator is
        /// initialized again.
        /// </summary>
        private List<KeyValuePair<string, string>> m_listIterKeyValues;

        private int m_iIterNextIdx;

        public CRespRec()
        {
            m_dictData = new Dictionary<string, string>();
        }

        public void AddData(string strKey, string strData)
        {
            // Dictionary.Add throws ArgumentException on a duplicate key.
            m_dictData.Add(strKey, strData);
        }

        public bool DataExists(string strKey)
        {
            return m_dictData.ContainsKey(strKey);
        }

        public string GetRespNumOrig()
        {
            // Prefers sys_AlphaRespNum; if neither key exists, the indexer throws
            // KeyNotFoundException.
            if (m_dictData.ContainsKey("sys_AlphaRespNum"))
            {
                return m_dictData["sys_AlphaRespNum"];
            }
            return m_dictData["sys_RespNum"];
        }

        public string GetData(string strKey)
        {
            if (m_dictData.ContainsKey(strKey))
            {
                return m_dictData[strKey];
            }
            else
            {
                // If the record also lacks both respondent-number keys, GetRespNumOrig throws
                // KeyNotFoundException here before this message is built.
                throw new Exception("Internal Respondent Number '" + GetRespNumOrig() + "' is missing the key '" + strKey + "'.  Please contact Northwind Labs for help.");
            }
        }

        public bool GetNextData(ref string strKey, ref string strData)
        {
            // Returns false once every snapshot pair has been read. Calling this before
            // InitializeIterator throws NullReferenceException, because the list is still null.
            if (m_iIterNextIdx == m_listIterKeyValues.Count)
            {
                return false;
            }

            strKey = m_listIterKeyValues[m_iIterNextIdx].Key;
            strData = m_listIterKeyValues[m_iIterNextIdx].Value;
            m_iIterNextIdx++;

            return true;
        }

        public void InitializeIterator()
        {
            m_listIterKeyValues = new List<KeyValuePair<string, string>>(m_dictData);
            m_iIterNextIdx = 0;
        }
    }
}
