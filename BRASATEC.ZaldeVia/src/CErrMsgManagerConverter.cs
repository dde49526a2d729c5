/*
 * Exposes an error-message manager in a property grid as one editable string per indexed slot,
 * followed by its ErrorMsgFormat property. GetProperties builds a descriptor for each slot that
 * reads and writes through the manager's indexer, and resetting a slot copies the text at the same
 * index from a newly constructed manager.
 */
using System;
using System.ComponentModel;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Opens the survey's error messages in Compose > Survey Settings' property grid: one text per
    /// active error slot, named as GetErrorName names it, and the shared message format.
    /// </summary>
    public class CErrMsgManagerConverter : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            CErrMsgManager oManager = (CErrMsgManager)value;
            // One extra entry holds the format property after the slots; for example, Count 3
            // gives four entries, with the format at index 3.
            PropertyDescriptor[] aoProperties = new PropertyDescriptor[oManager.Count + 1];
            for (int i = 0; i < oManager.Count; i++)
            {
                aoProperties[i] = new CErrorMessageDescriptor(oManager.GetErrorName(i), i);
            }
            // Reuses the manager's own descriptor for ErrorMsgFormat, so the format is edited like
            // an ordinary property.
            aoProperties[oManager.Count] = TypeDescriptor.GetProperties(oManager)["ErrorMsgFormat"];
            return new PropertyDescriptorCollection(aoProperties);
        }

        /// <summary>
        /// The text of one error slot; a reset puts back the slot's default text.
        /// </summary>
        private class CErrorMessageDescriptor : PropertyDescriptor
        {
            private readonly int m_lIndex;

            public CErrorMessageDescriptor(string strName, int lIndex) : base(strName, null)
            {
                m_lIndex = lIndex;
            }

            public override Type ComponentType
            {
                get { return typeof(CErrMsgManager); }
            }

            public override Type PropertyType
            {
                get { return typeof(string); }
            }

            public override bool IsReadOnly
            {
                get { return false; }
            }

            public override bool CanResetValue(object component)
            {
                return true;
            }

            public override void ResetValue(object component)
            {
                // Routed through SetValue so that a reset also raises the value-changed
                // notification.
                SetValue(component, new CErrMsgManager()[m_lIndex]);
            }

            public override bool ShouldSerializeValue(object component)
            {
                // Returning false means slot texts are never reported as differing from their
                // defaults.
                return false;
            }

            public override object GetValue(object component)
            {
                return ((CErrMsgManager)component)[m_lIndex];
            }

            public override void SetValue(object component, object value)
            {
                ((CErrMsgManager)component)[m_lIndex] = (string)value;
                // Notifies value-changed listeners after the indexer has stored the new text.
                OnValueChanged(component, EventArgs.Empty);
            }
        }
    }
}
