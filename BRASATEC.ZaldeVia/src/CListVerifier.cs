/*
 * Checks that a field value is a valid 1-based index into an assigned list, and builds a text
 * description of the valid values. Assigning List runs SetList, which sets Min to 1 and Max to the
 * item count of the list, or of its parent list when the list is constructed; with no list both
 * are 0. Verify and DefinedValidString read the list and these bounds. The serialization
 * constructor and GetObjectData save and restore FieldType and List.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CListVerifier : CRangeVerifier<long>
    {
        /// <summary>
        /// Setting List runs SetList, so Min and Max are ready when construction ends.
        /// </summary>
        public CListVerifier(string strFieldType, IList oList)
        {
            FieldType = strFieldType;
            List = oList;
        }
        /// <summary>
        /// Reads the two entries that GetObjectData writes; setting List recomputes Min and Max
        /// instead of reading them from the stream.
        /// </summary>
        public CListVerifier(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            FieldType = info.GetString("FieldType");
            List = (IList)info.GetValue("List", typeof(IList));
        }

        protected IList m_list;

        protected long m_max;
        protected long m_min;

        /// <summary>
        /// Bounds are recomputed on every assignment, e.g. a predefined list of 7 items gives Min 1
        /// and Max 7, and a null list gives 0 and 0.
        /// </summary>
        protected virtual void SetList(IList oList)
        {
            m_list = oList;
            if (m_list == null)
            {
                m_min = 0;
                m_max = 0;
            }
            else
            {
                m_min = 1;
                if (m_list.ListType == EListType.Enum.CONSTRUCTED)
                {
                    // The parent list is found by this list's Name through the listener registered
                    // as CListManager in the global event manager.
                    CPredefinedList oParentList = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager")).GetParentListByName(m_list.Name);
                    m_max = oParentList.Count; // If a constructed list, num is length of parent list.
                }
                else
                {
                    // Any list not marked CONSTRUCTED is cast to CPredefinedList, so the cast
                    // throws if it is some other type.
                    m_max = ((CPredefinedList)m_list).Count;
                }
            }
        }

        public IList List
        {
            get { return m_list; }
            set { this.SetList(value); }
        }

        public bool DisplayExclusives { get; set; }

        public override long Max
        {
            get
            {
                return m_max;
            }

            // Bounds come only from SetList, so assignments to Max or Min are ignored.
            set
            {
                //Do nothing
            }
        }

        public override long Min
        {
            get
            {
                return m_min;
            }
            set
            {
                //Do nothing
            }
        }

        public override string DefinedValidString
        {
            get
            {
                StringBuilder oSB = new StringBuilder(FieldType);

                if (m_list == null)
                {
                    oSB.AppendFormat("\r\nNo Assigned List - No Valid Values");
                    return oSB.ToString();
                }

                // Item flags are always read from the parent list found by name, whatever the list
                // type, while the range line uses Max.
                CPredefinedList oList = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager")).GetParentListByName(m_list.Name);
                oSB.AppendFormat("\r\nValid Values: 1-{0}", Max);

                // GetIndices yields 1-based positions, so items flagged at indexes 1 and 4 are
                // listed as 2 and 5; an empty string means no item is flagged, and the line is
                // left out.
                string strOpenText = string.Join(", ", GetIndices(oList, i => i.RespondentSpecify).AsParallel());
                string strExclusives = string.Join(", ", GetIndices(oList, i => i.Exclusive).AsParallel());

                if (strOpenText.Length > 0)
                {
                    oSB.AppendFormat("\r\nOther Specify Values: {0}", strOpenText);
                }

                // Exclusive values are shown only when DisplayExclusives is set.
                if (strExclusives.Length > 0 && DisplayExclusives)
                {

                    oSB.AppendFormat("\r\nExclusive Values: {0}", strExclusives);
                }

                return oSB.ToString();
            }
        }

        public override bool Verify(object value)
        {

            // With no list assigned, every value passes.
            if (m_list == null)
            {
                return true;
            }

            // An empty string is accepted for a constructed list; any other value goes to the base
            // class check.
            if (m_list.ListType == EListType.Enum.CONSTRUCTED && value is string && ((string)value).Length == 0)
            {
                return true;
            }

            return base.Verify(value);
        }

        /// <summary>
        /// Lazily yields, as text, the 1-based position of each item in oList that matches
        /// predicate.
        /// </summary>
        protected IEnumerable<string> GetIndices(CPredefinedList oList, Predicate<CListItem> predicate)
        {
            for (int i = 0; i < oList.Count; i++)
            {
                if (predicate(oList[i]))
                {
                    yield return (i + 1).ToString();
                }
            }
        }

        /// <summary>
        /// Writes only FieldType and List, the names that the serialization constructor reads.
        /// </summary>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("FieldType", (object)this.FieldType);
            info.AddValue("List", (object)this.List);
        }
    }
}
