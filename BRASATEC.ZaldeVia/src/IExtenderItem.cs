namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// An item that a list control extender (IPredefinedListCtrlExtender) keeps beside the list's
    /// own items, such as the variables of a grid question. The extender casts it back to its own
    /// item type.
    /// </summary>
    public interface IExtenderItem
    {
    }
}
