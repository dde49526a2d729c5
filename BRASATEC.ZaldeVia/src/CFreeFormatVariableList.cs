using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The variables of a free-format question, in question order. On the clipboard it is a
    /// "freeFormatVariables" element holding each variable's own element.
    /// </summary>
    [Serializable]
    public class CFreeFormatVariableList : List<IFreeFormatVariable>
    {
        public const string ClipboardXmlElementName = "freeFormatVariables";

        public string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// Swaps the variable at lIndex with the one before it.
        /// </summary>
        public void MoveUp(int lIndex)
        {
            IFreeFormatVariable oVariable = this[lIndex];
            this[lIndex] = this[lIndex - 1];
            this[lIndex - 1] = oVariable;
        }

        /// <summary>
        /// Swaps the variable at lIndex with the one after it.
        /// </summary>
        public void MoveDown(int lIndex)
        {
            IFreeFormatVariable oVariable = this[lIndex];
            this[lIndex] = this[lIndex + 1];
            this[lIndex + 1] = oVariable;
        }

        public XElement GetElement()
        {
            return new XElement(ClipboardXmlElementName, this.Select(v => v.GetElement()));
        }

        /// <summary>
        /// Replaces the variables with those of the element; elements of an unknown variable type are skipped,
        /// and a missing element (null) leaves no variables.
        /// </summary>
        public void SetElement(XElement xml)
        {
            Clear();
            if (xml == null)
            {
                return;
            }

            foreach (XElement xmlVariable in xml.Elements())
            {
                IFreeFormatVariable oVariable = CFreeFormatVariableFactory.ElementNameToVariable(xmlVariable.Name.LocalName);
                if (oVariable != null)
                {
                    oVariable.SetElement(xmlVariable);
                    Add(oVariable);
                }
            }
        }
    }
}
