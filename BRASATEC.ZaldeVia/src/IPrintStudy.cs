using System;
using System.Collections;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Functionality to print certain questions and to gather print commands for all items from a settings
    /// dialog.
    /// </summary>
    public interface IPrintStudy
    {
        /// <summary>Gets the tree view node to properly print an object.</summary>
        /// <param name="colTreeViewNodes">The list to add to</param>
        /// <param name="enumMethod">The print method - see EPrintMethod</param>
        void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod);

        /// <summary>Sets the initial properties of a tree view node to print an object.</summary>
        /// <param name="colTreeViewNodes">The list of tree view nodes</param>
        /// <param name="enumMethod">The print method - see EPrintMethod</param>
        bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod);

        /// <summary>Prints the contents of an object to a print to file item.</summary>
        /// <param name="oFile">The print to file item</param>
        /// <param name="dictSettings">The dictionary of printing settings</param>
        /// <param name="bForce">Force print</param>
        void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce);
    }
}
