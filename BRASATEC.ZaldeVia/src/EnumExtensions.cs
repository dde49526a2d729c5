using System;
using System.ComponentModel;
using System.Reflection;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Display texts of enum members.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the member's [Description] attribute; the member name when it has none (and the number
        /// for a value that is no member).
        /// </summary>
        public static string ToDescription(this Enum enumValue)
        {
            string strName = enumValue.ToString();
            FieldInfo oField = enumValue.GetType().GetField(strName);
            if (oField == null)
            {
                return strName;
            }

            var oAttribute = (DescriptionAttribute)Attribute.GetCustomAttribute(oField, typeof(DescriptionAttribute));
            return oAttribute == null ? strName : oAttribute.Description;
        }
    }
}
