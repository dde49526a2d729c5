namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Defines something that has recently used menu.
    /// </summary>
    public interface IRecentlyUsedMenu
    {
        /// <summary>Gets the tool strip menu item.</summary>
        System.Windows.Forms.ToolStripMenuItem GetRecentMenuItem(int lIndex);

        /// <summary>Gets the separator between the recently used menu items and other menu items.</summary>
        System.Windows.Forms.ToolStripSeparator RecentMenuSeparator { get; }

    }
}
