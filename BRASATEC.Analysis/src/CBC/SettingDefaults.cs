namespace BRASATEC.Analysis.CBC
{
    /// <summary>
    /// The default of a numeric setting with the range the settings dialogs allow.
    /// </summary>
    public class SettingDefaults<T>
    {
        public SettingDefaults(T value, T minimum, T maximum)
        {
            Value = value;
            Minimum = minimum;
            Maximum = maximum;
        }

        public T Value { get; private set; }

        public T Minimum { get; private set; }

        public T Maximum { get; private set; }
    }
}
