using System;

namespace BRASATEC.Application
{
    /// <summary>
    /// A yes/no analysis setting: its value and the default it was created with.
    /// </summary>
    [Serializable]
    public class BooleanSetting : Setting<bool>
    {
        public BooleanSetting()
        {
        }

        public BooleanSetting(bool defaultValue)
            : base(defaultValue)
        {
        }
    }
}
