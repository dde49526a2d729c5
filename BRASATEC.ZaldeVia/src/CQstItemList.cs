/*
 * An ordered, growable list of items that renders as a bracketed, comma-separated sequence of each
 * item's own text. Items keep their insertion order, and the key dictionary is passed unchanged to
 * every child.
 */
namespace BRASATEC.ZaldeVia
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    public class CQstItemList : IQstItem
    {
        /// <summary>
        /// Resized to exactly the item count on each add. It starts with one empty slot while the
        /// count is zero.
        /// </summary>
        private IQstItem[] m_aoQstItems;
        private int m_lNumQstItems;

        public CQstItemList()
        {
            this.m_aoQstItems = new IQstItem[1];
            this.m_lNumQstItems = 0;
        }

        ~CQstItemList()
        {
            this.m_aoQstItems = new IQstItem[1];
        }

        public void AddItem(IQstItem oQstItem)
        {
            // Null items are dropped without changing the count.
            if (oQstItem != null)
            {
                this.m_lNumQstItems++;
                Array.Resize<IQstItem>(ref this.m_aoQstItems, this.m_lNumQstItems);
                this.m_aoQstItems[this.m_lNumQstItems - 1] = oQstItem;
            }
        }

        public int Count
        {
            get
            {
                return this.m_lNumQstItems;
            }
        }

        /// <summary>
        /// No check against the count. With zero items, index 0 returns the null spare slot.
        /// </summary>
        public IQstItem GetItem(int lIndex)
        {
            return this.m_aoQstItems[lIndex];
        }

        /// <summary>
        /// Three items a, b and c render as [a,b,c], and an empty list renders as [].
        /// </summary>
        public string GetQstText(Dictionary<string, string> oObfuscationKeys)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("[");
            if (this.m_lNumQstItems > 0)
            {
                builder.Append(this.m_aoQstItems[0].GetQstText(oObfuscationKeys));
            }
            for (int i = 1; i <= (this.m_lNumQstItems - 1); i++)
            {
                builder.Append("," + this.m_aoQstItems[i].GetQstText(oObfuscationKeys));
            }
            builder.Append("]");
            return builder.ToString();
        }
    }
}
