using System;
using System.Globalization;

namespace BRASATEC.Data
{
    /// <summary>
    /// An integer analysis setting: its value, the default it was created with and the range it
    /// must lie in. A value out of range is kept as it is; IsValid tells the owner, which reports it
    /// through its error queries.
    /// </summary>
    [Serializable]
    public class IntegerSetting
    {
        public IntegerSetting()
        {
        }

        public IntegerSetting(int defaultValue, int min, int max)
        {
            Default = defaultValue;
            Value = defaultValue;
            Min = min;
            Max = max;
        }

        public int Value { get; set; }

        public int Default { get; set; }

        public int Min { get; set; }

        public int Max { get; set; }

        public bool IsValid
        {
            get { return Value >= Min && Value <= Max; }
        }

        public static implicit operator int(IntegerSetting setting)
        {
            return setting.Value;
        }

        public override string ToString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
