using System;

namespace BRASATEC.Data.HB
{
    /// <summary>
    /// The alpha model as the settings keep it now. Older study files wrote the same XML under the
    /// element name AlphaMatrix; their readers rename it before reading.
    /// </summary>
    [Serializable]
    public class AlphaMatrixInfo : AlphaMatrix
    {
    }
}
