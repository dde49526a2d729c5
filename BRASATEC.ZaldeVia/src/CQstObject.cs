/*
 * A keyed item that renders as a hash literal {'key'=>value,...}, wrapped as bless({...},'type')
 * when a type name is set. Keys are translated through the dictionary passed in unless that is
 * switched off, and each value renders itself recursively with the same dictionary. Pairs are kept
 * in insertion order in two parallel arrays, which also back a first-match lookup by key.
 */
namespace BRASATEC.ZaldeVia
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class CQstObject : IQstItem
    {
        private IQstItem[] m_aoValues;
        private string[] m_astrKeys;

        public CQstObject()
        {
            // The defaults are no items, keys translated and no type, so an untouched object
            // renders as {}.
            this.ItemCount = 0;
            this.m_astrKeys = new string[] { "" };
            this.m_aoValues = new IQstItem[1];
            this.ObfuscateKeys = true;
            this.QstType = "";
        }

        ~CQstObject()
        {
            this.m_astrKeys = new string[] { "" };
            this.m_aoValues = new IQstItem[1];
        }

        public void AddItem(string strKey, IQstItem oValue)
        {
            // Null values are skipped. Duplicates are not checked, so the same key can appear
            // twice in the output while GetItem returns only the first match.
            if (oValue != null)
            {
                this.ItemCount++;
                Array.Resize<string>(ref this.m_astrKeys, this.ItemCount);
                Array.Resize<IQstItem>(ref this.m_aoValues, this.ItemCount);
                this.m_astrKeys[this.ItemCount - 1] = strKey;
                this.m_aoValues[this.ItemCount - 1] = oValue;
            }
        }

        /// <summary>
        /// Also the number of filled slots in both arrays, which are resized to exactly this length
        /// on each add.
        /// </summary>
        public int ItemCount { get; private set; }

        /// <summary>
        /// A linear search over the stored, untranslated keys. Returns null when no key matches.
        /// </summary>
        public IQstItem GetItem(string strKey)
        {
            IQstItem item = null;
            for (int i = 0; i < this.ItemCount; i++)
            {
                if (this.m_astrKeys[i] == strKey)
                {
                    item = this.m_aoValues[i];
                    break;
                }
            }
            return item;
        }

        public string GetQstText(Dictionary<string, string> oObfuscationKeys)
        {
            StringBuilder builder;
            // A non-empty type selects the bless form. Type T with pairs a→1 and b→2 gives
            // bless({'A'=>1,'B'=>2},'T'), where A and B are the dictionary's values for a and b.
            if (this.QstType != "")
            {
                builder = new StringBuilder("bless({");
                if (this.ItemCount > 0)
                {
                    // When translation is on, every stored key must exist in the dictionary, or
                    // the indexer throws KeyNotFoundException.
                    if (this.ObfuscateKeys)
                    {
                        builder.Append(("'" + oObfuscationKeys[this.m_astrKeys[0]] + "'=>") + this.m_aoValues[0].GetQstText(oObfuscationKeys));
                    }
                    else
                    {
                        builder.Append(("'" + this.m_astrKeys[0] + "'=>") + this.m_aoValues[0].GetQstText(oObfuscationKeys));
                    }
                }
                for (int j = 1; j <= (this.ItemCount - 1); j++)
                {
                    if (this.ObfuscateKeys)
                    {
                        builder.Append((",'" + oObfuscationKeys[this.m_astrKeys[j]] + "'=>") + this.m_aoValues[j].GetQstText(oObfuscationKeys));
                    }
                    else
                    {
                        builder.Append((",'" + this.m_astrKeys[j] + "'=>") + this.m_aoValues[j].GetQstText(oObfuscationKeys));
                    }
                }
                builder.Append("},'" + this.QstType + "')");
            }
            else
            {
                // Without a type, the same pairs give {'A'=>1,'B'=>2}. With no items, the result
                // is {} here or bless({},'T') in the branch above.
                builder = new StringBuilder("{");
                if (this.ItemCount > 0)
                {
                    if (this.ObfuscateKeys)
                    {
                        builder.Append(("'" + oObfuscationKeys[this.m_astrKeys[0]] + "'=>") + this.m_aoValues[0].GetQstText(oObfuscationKeys));
                    }
                    else
                    {
                        builder.Append(("'" + this.m_astrKeys[0] + "'=>") + this.m_aoValues[0].GetQstText(oObfuscationKeys));
                    }
                }
                for (int i = 1; i < this.ItemCount; i++)
                {
                    if (this.ObfuscateKeys)
                    {
                        builder.Append((",'" + oObfuscationKeys[this.m_astrKeys[i]] + "'=>") + this.m_aoValues[i].GetQstText(oObfuscationKeys));
                    }
                    else
                    {
                        builder.Append((",'" + this.m_astrKeys[i] + "'=>") + this.m_aoValues[i].GetQstText(oObfuscationKeys));
                    }
                }
                builder.Append("}");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Readable only inside the class. Setting it false writes the stored keys verbatim, so
        /// they need not be in the dictionary.
        /// </summary>
        public bool ObfuscateKeys { private get; set; }

        public string QstType { private get; set; }
    }
}
