/*
 * A modal dialog copies a grid variable's settings into its boxes when it loads and writes them
 * back when OK is pressed. The caller sets the public properties before showing it. ShowVariable,
 * run on Load, fills the boxes and stores the starting input label and error string in each box's
 * Tag. SaveVariable, run on OK, compares the boxes with those Tags, so that in multi-edit only the
 * boxes the user altered are written. The type combo is filled from s_aeTypes in array order, so a
 * combo index maps directly to a type. After OK the caller reads Variable, ListItemText and
 * ListItemLabel back.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Edits one variable of a grid question (or several at once, MultiVariableEdit): the list
    /// item's text and label, the variable type, the input label and the error string. Variable
    /// is the variable to edit; after OK it is the edited one, a new variable of another type when
    /// the type was changed. In multi-edit only the values the user changed get status CHANGED,
    /// and a value that differs between the variables shows empty until it is changed.
    /// </summary>
    public class frmGridVariableEdit : Form
    {
        private readonly TextBox txtItemText;
        private readonly TextBox txtItemLabel;
        private readonly ComboBox cboVariableType;
        private readonly TextBox txtInputLabel;
        private readonly TextBox txtErrorString;
        private readonly Button cmdOK;
        private readonly Button cmdCancel;

        /// <summary>
        /// The order of this array is the order of the combo items, so SelectedIndex i means
        /// s_aeTypes[i] both when showing and when saving.
        /// </summary>
        private static readonly EGridVariableType.Enum[] s_aeTypes =
        {
            EGridVariableType.Enum.SELECT,
            EGridVariableType.Enum.NUMERIC,
            EGridVariableType.Enum.OPEN_END,
            EGridVariableType.Enum.CONSTANT_SUM,
            EGridVariableType.Enum.RANKING
        };

        public frmGridVariableEdit()
        {
            txtItemText = new TextBox { Location = new Point(110, 8), Size = new Size(262, 20) };
            txtItemLabel = new TextBox { Location = new Point(110, 36), Size = new Size(262, 20) };
            cboVariableType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(110, 64), Size = new Size(262, 21) };
            txtInputLabel = new TextBox { Location = new Point(110, 92), Size = new Size(262, 20) };
            txtErrorString = new TextBox { Location = new Point(110, 120), Size = new Size(262, 20) };
            cmdOK = new Button { Text = "OK", Location = new Point(206, 156), Size = new Size(80, 25) };
            cmdCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(292, 156), Size = new Size(80, 25) };
            foreach (EGridVariableType.Enum eType in s_aeTypes)
            {
                cboVariableType.Items.Add(EGridVariableType.EnumToString(eType));
            }

            Text = "Grid Variable";
            ClientSize = new Size(380, 189);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = cmdOK;
            CancelButton = cmdCancel;
            Controls.AddRange(new Control[]
            {
                NewLabel("Item text:", 11), txtItemText, NewLabel("Item label:", 39), txtItemLabel,
                NewLabel("Variable type:", 67), cboVariableType, NewLabel("Input label:", 95), txtInputLabel,
                NewLabel("Error string:", 123), txtErrorString, cmdOK, cmdCancel
            });

            // The controls are filled on Load rather than in the constructor, because the caller
            // can only set the properties after construction.
            Load += (sender, e) => ShowVariable();
            // SaveVariable runs before DialogResult is set, because setting DialogResult on a
            // modal form closes it.
            cmdOK.Click += (sender, e) =>
            {
                SaveVariable();
                DialogResult = DialogResult.OK;
            };
        }

        public bool AddingVar { get; set; }

        public bool AllowItemTextEdit { get; set; }

        public string ListItemText { get; set; }

        public string ListItemLabel { get; set; }

        public bool MultiVariableEdit { get; set; }

        public CListManager ListManager { get; set; }

        public IGridVariable Variable { get; set; }

        public string QuestName { get; set; }

        public ArrayList ReadOnlyLists { get; set; }

        private static Label NewLabel(string strText, int iTop)
        {
            return new Label { Text = strText, AutoSize = true, Location = new Point(8, iTop) };
        }

        private void ShowVariable()
        {
            // A title such as "Edit Grid Variable - Q5" is built from AddingVar and QuestName;
            // with an empty QuestName only the first part remains.
            Text = (AddingVar ? "Add Grid Variable" : "Edit Grid Variable") + (string.IsNullOrEmpty(QuestName) ? "" : " - " + QuestName);
            txtItemText.Text = ListItemText ?? "";
            txtItemLabel.Text = ListItemLabel ?? "";
            // The item text and label belong to one list item, so a multi-edit leaves them alone.
            txtItemText.ReadOnly = !AllowItemTextEdit || MultiVariableEdit;
            txtItemLabel.ReadOnly = MultiVariableEdit;
            // A type that is not in s_aeTypes gives -1, which leaves the combo with no selection;
            // SaveVariable then keeps the variable's current type.
            cboVariableType.SelectedIndex = Array.IndexOf(s_aeTypes, Variable.VariableType);
            // An UNDEFINED status shows as an empty box, whatever InputLabel actually holds.
            txtInputLabel.Text = Variable.InputLabelMEVStatus == EMultiEditValueStatus.Enum.UNDEFINED ? "" : Variable.InputLabel;
            txtErrorString.Text = Variable.ErrorStringMEVStatus == EMultiEditValueStatus.Enum.UNDEFINED ? "" : Variable.ErrorString;
            // The shown text is kept in Tag so SaveVariable can tell whether the user edited the
            // box. For example, an UNDEFINED label shown as "" and left empty is not written back
            // in multi-edit.
            txtInputLabel.Tag = txtInputLabel.Text;
            txtErrorString.Tag = txtErrorString.Text;
        }

        private void SaveVariable()
        {
            ListItemText = txtItemText.Text;
            ListItemLabel = txtItemLabel.Text;

            // oVariable starts as the caller's own object, so without a type change the edits go
            // straight into it.
            IGridVariable oVariable = Variable;
            // A -1 index means nothing is selected, and the type change is skipped.
            if (cboVariableType.SelectedIndex >= 0 && s_aeTypes[cboVariableType.SelectedIndex] != Variable.VariableType)
            {
                // Another type: a new variable of that type takes over the settings.
                oVariable = new CGridVariableCollection().GetNewVariable(s_aeTypes[cboVariableType.SelectedIndex]);
                // CopySettings runs before the label and error string are written below, so the
                // user's edits land on top of the copied settings.
                oVariable.CopySettings(Variable);
                if (MultiVariableEdit)
                {
                    oVariable.VariableTypeMEVStatus = EMultiEditValueStatus.Enum.CHANGED;
                }
            }
            // Outside multi-edit both values are always written, with status NORMAL. In multi-edit
            // only a box whose text differs from its Tag is written, with status CHANGED.
            if (!MultiVariableEdit || txtInputLabel.Text != (string)txtInputLabel.Tag)
            {
                oVariable.InputLabel = txtInputLabel.Text;
                oVariable.InputLabelMEVStatus = MultiVariableEdit ? EMultiEditValueStatus.Enum.CHANGED : EMultiEditValueStatus.Enum.NORMAL;
            }
            if (!MultiVariableEdit || txtErrorString.Text != (string)txtErrorString.Tag)
            {
                oVariable.ErrorString = txtErrorString.Text;
                oVariable.ErrorStringMEVStatus = MultiVariableEdit ? EMultiEditValueStatus.Enum.CHANGED : EMultiEditValueStatus.Enum.NORMAL;
            }
            // Variable is replaced only after every write, so after a type change the caller
            // receives the new object.
            Variable = oVariable;
        }
    }
}
