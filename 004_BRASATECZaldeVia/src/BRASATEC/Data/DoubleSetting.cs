using System;
using System.Globalization;

namespace BRASATEC.Data
{
    /// <summary>
    /// A floating-point analysis setting: its value, the default it was created with and the range it
    /// must lie in. A value out of range is kept as it is; IsValid tells the owner, which reports it
    /// through its error queries.
    /// </summary>
    [Serializable]
    public class DoubleSetting
    {
        public DoubleSetting()
        {
        }

        public DoubleSetting(double defaultValue, double min, double max)
        {
            Default = defaultValue;
            Value = defaultValue;
            Min = min;
            Max = max;
        }

        public double Value { get; set; }

        public double Default { get; set; }

        public double Min { get; set; }

        public double Max { get; set; }

        public bool IsValid
        {
            get { return Value >= Min && Value <= Max; }
        }

        public static implicit operator double(DoubleSetting setting)
        {
            return setting.Value;
        }

        public override string ToString()
        {
            return Value.ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
