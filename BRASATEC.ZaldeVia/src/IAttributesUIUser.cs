/*
 * Supplies the help ids for the attribute and level edit screens.
 */
namespace BRASATEC.ZaldeVia
{
    public interface IAttributesUIUser
    {
        string HelpIdEditAttribute { get; }
        string HelpIdEditLevel { get; }
    }
}
