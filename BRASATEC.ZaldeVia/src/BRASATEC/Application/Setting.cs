using System;

namespace BRASATEC.Application
{
    /// <summary>
    /// An analysis setting: its value and the default it was created with. The setting stands for
    /// its value wherever a T is expected.
    /// </summary>
    [Serializable]
    public class Setting<T>
    {
        public Setting()
        {
        }

        public Setting(T defaultValue)
        {
            Default = defaultValue;
            Value = defaultValue;
        }

        public T Value { get; set; }

        public T Default { get; set; }

        public static implicit operator T(Setting<T> setting)
        {
            return setting.Value;
        }

        public override string ToString()
        {
            return Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
