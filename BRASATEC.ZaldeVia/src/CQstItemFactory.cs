/*
 * Small helpers that build the items written into the output: plain and fixed-width integers,
 * quoted strings, and an optional pair of alternate background colours.
 */
namespace BRASATEC.ZaldeVia
{
    public class CQstItemFactory
    {
        /// <summary>
        /// Returns null when both colours are empty, and the containers' AddItem methods ignore
        /// null. Otherwise only the non-empty colours become keys bgcolor1 and bgcolor2 of an
        /// ALT_COLORS object.
        /// </summary>
        public CQstObject GetNewAltColors(string strAltColor1, string strAltColor2)
        {
            CQstObject item = null;
            item = null;
            if ((strAltColor1 != "") || (strAltColor2 != ""))
            {
                item = new CQstObject();
                item.QstType = "ALT_COLORS";
                if (strAltColor1 != "")
                {
                    item.AddItem("bgcolor1", this.GetNewString(strAltColor1));
                }
                if (strAltColor2 != "")
                {
                    item.AddItem("bgcolor2", this.GetNewString(strAltColor2));
                }
            }
            return item;
        }

        public CQstLong GetNewLong(int lValue)
        {
            return new CQstLong { Value = lValue };
        }

        /// <summary>
        /// A width of 9 left-pads with spaces, so 4215 renders as five spaces followed by 4215.
        /// </summary>
        public CQstLong GetNewOffset(int lValue)
        {
            CQstLong newLong = this.GetNewLong(lValue);
            newLong.Length = 9;
            return newLong;
        }

        public CQstString GetNewString(string strValue)
        {
            return new CQstString { Value = strValue };
        }
    }
}
