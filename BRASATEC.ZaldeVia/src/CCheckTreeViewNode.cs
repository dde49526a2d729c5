using System.Collections;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// A node that brasatecCheckTreeView shows: its text, whether it is checked and expanded,
    /// whether it has a check box at all, and its child nodes (CCheckTreeViewNode items).
    /// </summary>
    public class CCheckTreeViewNode
    {
        public CCheckTreeViewNode()
        {
            Name = "";
            CheckBox = true;
            Children = new ArrayList();
        }

        public string Name { get; set; }

        public bool Checked { get; set; }

        public bool Expanded { get; set; }

        /// <summary>
        /// False for a heading whose check is not the user's to change.
        /// </summary>
        public bool CheckBox { get; set; }

        public ArrayList Children { get; set; }
    }
}
