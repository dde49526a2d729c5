namespace BRASATEC.Data.CBC
{
    /// <summary>
    /// The answer to a dual-response None question: would buy the chosen concept, would buy none,
    /// or not answered.
    /// </summary>
    public enum DualNoneResponse
    {
        MISSING = 0,
        SELECTED = 1,
        NONE = 2
    }
}
