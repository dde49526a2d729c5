using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    public class AcbcSettingsTests : StudyFolderTests
    {
        private static T[] Find<T>(Control oParent)
        {
            return oParent.Controls.OfType<T>().Concat(oParent.Controls.Cast<Control>().SelectMany(Find<T>)).ToArray();
        }

        /// <summary>
        /// On the ACBC sample's settings screen, as Write Questionnaire opens it, the attribute grid's combo
        /// cells show their texts; Include In BYO set to No in one row and then in the next is taken
        /// cell after cell, and OK keeps both in the study opened again.
        /// </summary>
        [Fact]
        public void AttributeGridTakesIncludeInByoCellAfterCell()
        {
            string strShipped = Directory.GetDirectories(Path.Combine(CGlobalVariables.Singleton.ApplicationPath, "Samples")).Single();
            GlobalMethods.CopyFolder(new DirectoryInfo(strShipped), new DirectoryInfo(m_strDir), true);
            string strFile = Directory.GetFiles(m_strDir, "acbc.brasatec", SearchOption.AllDirectories).Single();
            CStudy oStudy = OpenStudy(strFile);
            string strShown = null;
            DialogResult eResult = DialogResult.None;
            AnalysisRunTests.CloseMessages(() => eResult = GlobalMethods.ShowAcbcSettingsDlg(oStudy.AcbcManager.GetExercise(0).ExerciseId), f =>
            {
                var dgvAttributes = Find<DataGridView>(f).SingleOrDefault(d => d.Name == "dgvAttributes");
                if (dgvAttributes == null || strShown != null)
                {
                    return dgvAttributes != null;
                }
                strShown = dgvAttributes[1, 0].FormattedValue + " " + dgvAttributes[4, 0].FormattedValue;
                foreach (int lRow in new[] { 0, 1 })
                {
                    dgvAttributes.CurrentCell = dgvAttributes[4, lRow];
                    ((ComboBox)dgvAttributes.EditingControl).SelectedIndex = 1;
                }
                dgvAttributes.CurrentCell = dgvAttributes[0, 0];
                Find<Button>(f).First(b => b.Text == "OK").PerformClick();
                return true;
            });
            Assert.Equal(DialogResult.OK, eResult);
            Assert.Equal("brandlevels Yes", strShown);
            new CStudyFile().Save(strFile, oStudy);
            oStudy.TearDown();

            var oAttributes = OpenStudy(strFile).AcbcManager.GetExercise(0).AttributeListManager.Attributes;
            Assert.Equal(new[] { false, false, true }, oAttributes.Cast<CAcbcAttribute>().Select(a => a.IncludeInByo));
        }

        /// <summary>
        /// The ACBC sample's attributes, with a conditional display of attribute 1 and one of attribute 3,
        /// attribute 3 invisible after the BYO.
        /// </summary>
        private CAttributeListManager SampleWithInvisibleAttribute()
        {
            string strShipped = Directory.GetDirectories(Path.Combine(CGlobalVariables.Singleton.ApplicationPath, "Samples")).Single();
            GlobalMethods.CopyFolder(new DirectoryInfo(strShipped), new DirectoryInfo(m_strDir), true);
            CAttributeListManager oAttListMgr = OpenStudy(Directory.GetFiles(m_strDir, "acbc.brasatec", SearchOption.AllDirectories).Single()).AcbcManager.GetExercise(0).AttributeListManager;
            foreach (int lAtt in new[] { 0, 2 })
            {
                var oDisplay = new CCondDisplayAcbc();
                oDisplay.InitializeTable(new List<int> { lAtt });
                oAttListMgr.CondRelManager.Add(oDisplay);
            }
            oAttListMgr.CondRelManager.InvisibleAttributes.Add(2);
            return oAttListMgr;
        }

        /// <summary>
        /// On the ACBC sample with attribute 3 invisible, deleting attribute 1 from the attribute list, as
        /// the Lists screen's Delete does, keeps the third attribute (now the second) invisible.
        /// </summary>
        [Fact]
        public void AttributeDeletedKeepsOtherRelationshipsInvisibleAttribute()
        {
            CAttributeListManager oAttListMgr = SampleWithInvisibleAttribute();

            ((CPredefinedList)CGlobalVariables.Singleton.Study.ListManager.GetListByName(oAttListMgr.AttributeListName)).Remove(0);
            CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.DELETE_LIST_ITEMS, "", oAttListMgr.AttributeListName, new List<int> { 0 });

            Assert.Equal(new[] { 1 }, oAttListMgr.CondRelManager.InvisibleAttributes);
            Assert.True(oAttListMgr.CondRelManager[0].GetContainsAttribute(1));
        }

        /// <summary>
        /// On the ACBC sample with attribute 3 invisible, deleting attribute 1's level list on the Lists
        /// screen leaves a placeholder in its place, so attribute 3 keeps its number and stays invisible.
        /// </summary>
        [Fact]
        public void LevelListDeletedKeepsOtherRelationshipsInvisibleAttribute()
        {
            CAttributeListManager oAttListMgr = SampleWithInvisibleAttribute();

            CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.DELETE_LISTS, new List<string> { oAttListMgr.Attributes[0].LevelListName });

            Assert.Equal(EAttributeType.Enum.PLACEHOLDER, oAttListMgr.Attributes[0].AttributeType);
            Assert.Equal(new[] { 2 }, oAttListMgr.CondRelManager.InvisibleAttributes);
            Assert.True(oAttListMgr.CondRelManager[0].GetContainsAttribute(2));
        }

        /// <summary>
        /// On the ACBC sample, attributes 1 and 2 merged in one row; deleting the first attribute from the
        /// attribute list twice, as the Lists screen's Delete does, leaves the merged row with no attribute
        /// and no destination.
        /// </summary>
        [Fact]
        public void BothMergedAttributesDeletedLeaveAnEmptyMergedRow()
        {
            string strShipped = Directory.GetDirectories(Path.Combine(CGlobalVariables.Singleton.ApplicationPath, "Samples")).Single();
            GlobalMethods.CopyFolder(new DirectoryInfo(strShipped), new DirectoryInfo(m_strDir), true);
            CAcbcExercise oExercise = OpenStudy(Directory.GetFiles(m_strDir, "acbc.brasatec", SearchOption.AllDirectories).Single()).AcbcManager.GetExercise(0);
            oExercise.MergedRowManager.Groups.Add(new CMergedRowGroup { AttributesInvolved = new List<int> { 0, 1 }, MergedDestination = 1 });
            string strAttList = oExercise.AttributeListManager.AttributeListName;

            for (int i = 0; i < 2; i++)
            {
                ((CPredefinedList)CGlobalVariables.Singleton.Study.ListManager.GetListByName(strAttList)).Remove(0);
                CGlobalVariables.Singleton.EventManager.InitiateActionMessage(EEventMessage.Enum.DELETE_LIST_ITEMS, "", strAttList, new List<int> { 0 });
            }

            CMergedRowGroup oGroup = Assert.Single(oExercise.MergedRowManager.Groups);
            Assert.Empty(oGroup.AttributesInvolved);
            Assert.Equal(-1, oGroup.MergedDestination);
        }

        /// <summary>
        /// The ACBC sample's print tree: the Merged Rows check, the exercise's last node, is taken back.
        /// </summary>
        [Fact]
        public void PrintTreeTakesMergedRowsCheck()
        {
            string strShipped = Directory.GetDirectories(Path.Combine(CGlobalVariables.Singleton.ApplicationPath, "Samples")).Single();
            GlobalMethods.CopyFolder(new DirectoryInfo(strShipped), new DirectoryInfo(m_strDir), true);
            CAcbcExercise oExercise = OpenStudy(Directory.GetFiles(m_strDir, "acbc.brasatec", SearchOption.AllDirectories).Single()).AcbcManager.GetExercise(0);
            var colNodes = new System.Collections.ArrayList();
            oExercise.GetTreeViewNodes(colNodes, EPrintMethod.Enum.TEXT);
            var oChildren = ((CCheckTreeViewNode)colNodes[0]).Children;
            var oMergedRows = (CCheckTreeViewNode)oChildren[oChildren.Count - 1];
            Assert.Equal("Merged Rows", oMergedRows.Name);
            oMergedRows.Checked = !oExercise.MergedRowPS.Checked;

            Assert.True(oExercise.SetTreeViewNodes(colNodes, EPrintMethod.Enum.TEXT));
            Assert.Equal(oMergedRows.Checked, oExercise.MergedRowPS.Checked);
        }
    }
}
