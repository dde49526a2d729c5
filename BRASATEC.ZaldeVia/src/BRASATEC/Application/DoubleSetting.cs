using System;

namespace BRASATEC.Application
{
    /// <summary>
    /// A floating-point analysis setting with the range its value must lie in. A value out of range is
    /// kept as it is; IsValid tells the owner, which reports it through its error queries.
    /// </summary>
    [Serializable]
    public class DoubleSetting : Setting<double>
    {
        public DoubleSetting()
        {
        }

        public DoubleSetting(double defaultValue, double min, double max)
            : base(defaultValue)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; set; }

        public double Max { get; set; }

        public bool IsValid
        {
            get { return Value >= Min && Value <= Max; }
        }
    }
}
