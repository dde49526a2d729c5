using System;

namespace BRASATEC.Data
{
    /// <summary>
    /// A yes/no analysis setting: its value and the default it was created with.
    /// </summary>
    [Serializable]
    public class BooleanSetting
    {
        public BooleanSetting()
        {
        }

        public BooleanSetting(bool defaultValue)
        {
            Default = defaultValue;
            Value = defaultValue;
        }

        public bool Value { get; set; }

        public bool Default { get; set; }

        public static implicit operator bool(BooleanSetting setting)
        {
            return setting.Value;
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
