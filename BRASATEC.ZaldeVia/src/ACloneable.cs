using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Abstract base class for cloneable types
    /// </summary>
    internal abstract class ACloneable : ICloneable<ACloneable>
    {
        #region ICloneable<ACloneable> Members

        /// <summary>
        /// Public interface to clone an instance
        /// </summary>
        /// <returns>New instance, clone of this instance</returns>
        public abstract ACloneable Clone();

        #endregion

        #region ICloneable Members

        /// <summary>
        /// The non-generic ICloneable.Clone routes to the typed abstract Clone, so both interfaces
        /// always return the same derived copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion
    }
}
