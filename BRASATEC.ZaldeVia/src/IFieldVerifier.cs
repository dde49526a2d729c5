namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Verifies certain data types.
    /// </summary>
    public interface IFieldVerifier
    {
        /// <summary>Returns whether a value is valid.</summary>
        /// <param name="value">The value to verify</param>
        /// <returns>True if the value is valid</returns>
        bool Verify(object value);

        /// <summary>Gets a string card describing acceptable values.</summary>
        /// <returns>The valid card</returns>
        string DefinedValidString
        {
            // Text shown to the user describing what Verify accepts, so it should agree with the
            // rule Verify applies.
            get;
        }
    }
}
