/*
 * An integer item that renders as its decimal text, optionally right-aligned in a fixed-width
 * field by leading spaces.
 */
namespace BRASATEC.ZaldeVia
{
    using System.Collections.Generic;

    public class CQstLong : IQstItem
    {
        private int m_lLength;
        private int m_lValue;

        public CQstLong()
        {
            // -1 means no fixed width. Any other value is the total field width.
            this.m_lLength = -1;
        }

        public string GetQstText(Dictionary<string, string> oObfuscationKeys)
        {
            if (this.m_lLength == -1)
            {
                return this.m_lValue.ToString();
            }
            // With width 9 and value -42, the text is six spaces followed by -42. A value whose
            // text is longer than the width gives a negative space count, and the string
            // constructor then throws ArgumentOutOfRangeException.
            return (new string(' ', this.m_lLength - this.m_lValue.ToString().Length) + this.m_lValue.ToString());
        }

        public int Length
        {
            set
            {
                this.m_lLength = value;
            }
        }

        public int Value
        {
            set
            {
                this.m_lValue = value;
            }
        }
    }
}
