using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A dictionary that keeps every value added under a key, in the order added; enumerating it
    /// yields each key with the list of its values.
    /// </summary>
    public class CMultiDictionary<TKey, TValue> : Dictionary<TKey, List<TValue>>
    {
        /// <summary>
        /// Appends oValue to the values of oKey, starting a list for a new key.
        /// </summary>
        public void Add(TKey oKey, TValue oValue)
        {
            List<TValue> oValues;
            if (!TryGetValue(oKey, out oValues))
            {
                oValues = new List<TValue>();
                base.Add(oKey, oValues);
            }
            oValues.Add(oValue);
        }
    }
}
