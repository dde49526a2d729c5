using System;

namespace BRASATEC.Application
{
    /// <summary>
    /// An integer analysis setting with the range its value must lie in. A value out of range is
    /// kept as it is; IsValid tells the owner, which reports it through its error queries.
    /// </summary>
    [Serializable]
    public class IntegerSetting : Setting<int>
    {
        public IntegerSetting()
        {
        }

        public IntegerSetting(int defaultValue, int min, int max)
            : base(defaultValue)
        {
            Min = min;
            Max = max;
        }

        public int Min { get; set; }

        public int Max { get; set; }

        public bool IsValid
        {
            get { return Value >= Min && Value <= Max; }
        }
    }
}
