namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Implemented by questions that have lists.
    /// </summary>
    public interface IListQuestion
    {
        /// <summary>Gets a list name from an export symbol.</summary>
        /// <param name="strSymbol">The export symbol</param>
        /// <returns>The list name</returns>
        string GetListName(string strSymbol);
    }
}
