/*
 * A keyed item that renders as an assignment of a bless({...},'type') expression to a name, with
 * every key translated through the dictionary passed in. Pairs are stored in insertion order in
 * two parallel arrays, and each value renders itself recursively with the same dictionary.
 */
namespace BRASATEC.ZaldeVia
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class CQstNamedObject : IQstItem
    {
        private const string m_strNameToBeObd = "::GlobalQuestNameLookup";
        /// <summary>
        /// Parallel to the keys array, so the same index pairs a key with its value. Both arrays
        /// grow by one on each add.
        /// </summary>
        private IQstItem[] m_aoValues;
        private string[] m_astrKeys;
        private int m_lNumItems;
        private string m_strName;
        private string m_strQstType;

        public CQstNamedObject()
        {
            this.m_lNumItems = 0;
            this.m_astrKeys = new string[] { "" };
            this.m_aoValues = new IQstItem[1];
            this.m_strName = "";
            this.m_strQstType = "";
        }

        ~CQstNamedObject()
        {
            this.m_astrKeys = new string[] { "" };
            this.m_aoValues = new IQstItem[1];
        }

        public void AddItem(string strKey, IQstItem oValue)
        {
            // Null values are ignored, so no key is stored without a value. Duplicate keys are
            // kept, and both are rendered.
            if (oValue != null)
            {
                this.m_lNumItems++;
                Array.Resize<string>(ref this.m_astrKeys, this.m_lNumItems);
                Array.Resize<IQstItem>(ref this.m_aoValues, this.m_lNumItems);
                this.m_astrKeys[this.m_lNumItems - 1] = strKey;
                this.m_aoValues[this.m_lNumItems - 1] = oValue;
            }
        }

        public int Count
        {
            get
            {
                return this.m_lNumItems;
            }
        }

        public string GetQstText(Dictionary<string, string> oObfuscationKeys)
        {
            // Each "::GlobalQuestNameLookup{" in the name is replaced by the dictionary's value
            // for "::GlobalQuestNameLookup" followed by "{". That lookup runs even when the name
            // has no such marker. Like every key lookup below, it throws KeyNotFoundException when
            // the key is absent.
            string str = this.m_strName.Replace("::GlobalQuestNameLookup{", oObfuscationKeys["::GlobalQuestNameLookup"] + "{");
            StringBuilder builder = new StringBuilder();
            // With name N, type T and pairs k1→1 and k2→'x', the text is
            // N=bless({'K1'=>1,'K2'=>'x'},'T'), where K1 and K2 are the dictionary's values for k1
            // and k2.
            builder.Append(str + "=bless({");
            if (this.m_lNumItems > 0)
            {
                builder.Append(("'" + oObfuscationKeys[this.m_astrKeys[0]] + "'=>") + this.m_aoValues[0].GetQstText(oObfuscationKeys));
            }
            for (int i = 1; i < this.m_lNumItems; i++)
            {
                builder.Append((",'" + oObfuscationKeys[this.m_astrKeys[i]] + "'=>") + this.m_aoValues[i].GetQstText(oObfuscationKeys));
            }
            builder.Append("},'" + this.m_strQstType + "')");
            return builder.ToString();
        }

        public string Name
        {
            set
            {
                this.m_strName = value;
            }
        }

        public string QstType
        {
            set
            {
                this.m_strQstType = value;
            }
        }
    }
}
