using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    public class TranslationTests : StudyFolderTests
    {
        private static readonly XNamespace Xlf = "urn:oasis:names:tc:xliff:document:1.2";

        /// <summary>
        /// File > Translation as the export form and the import report form run it: the export of a
        /// study with a list and select, numeric and open-end questions holds the open-end's texts;
        /// two changed targets come into the study and stay after reopening, while a unit left
        /// untranslated (its target empty) keeps the study's text, as do the study's settings; a file
        /// with a broken element is refused with the validation message.
        /// </summary>
        [Fact]
        public void ExportThenImportPutsChangedTextsIntoTheStudy()
        {
            string strStudyFile = Path.Combine(m_strDir, "tr.brasatec");
            var oStudy = NewStudy(strStudyFile);
            var oColors = new CPredefinedList("Colors");
            oColors.Add(new CListItem { Text = "Red" });
            oColors.Add(new CListItem { Text = "Blue" });
            oStudy.ListManager.Add(oColors);
            oStudy.QuestionManager.Add(new CSelectQuestion { Name = "Color", ListName = "Colors" });
            oStudy.QuestionManager.Add(new CNumericQuestion { Name = "Age" });
            var oWhy = new COpenEndQuestion { Name = "Why" };
            oWhy.QuestionText.Text = "Why this color?";
            oStudy.QuestionManager.Add(oWhy);
            oStudy.MaxDiffManager.AccumulateByItemNumbers = true;
            string strXlf = Path.Combine(m_strDir, "tr_de.xlf");

            var oExport = new CXliff { SourceLanguage = "en", TargetLanguage = "de", StudyName = oStudy.Name };
            oStudy.SaveToLangFile(oExport, new CoReportProgress(), "");
            oExport.Save(strXlf);
            XDocument oFile = XDocument.Load(strXlf);
            Func<string, XElement> fUnit = s => oFile.Descendants(Xlf + "trans-unit").Single(u => (string)u.Attribute("id") == s);
            Assert.Equal("Why this color?", (string)fUnit("Why_BodyText").Element(Xlf + "source"));
            fUnit("Why_BodyText").Element(Xlf + "target").Value = "Warum diese Farbe?";
            fUnit("Colors_1").Element(Xlf + "target").Value = "Rot";
            oFile.Save(strXlf);
            string strMessages = AnalysisRunTests.CloseMessages(() =>
            {
                using (var oImport = new ImportLanguageReportForm { FullPath = strXlf })
                {
                    oImport.ShowDialog();
                }
            }, f => false);
            oStudy.TearDown();
            var oReopened = new CStudy();
            oReopened.Setup(EStudyMode.Enum.NORMAL);
            oReopened.OpenStudy(strStudyFile);
            fUnit("Colors_1").Element(Xlf + "target").Name = Xlf + "tagret";
            oFile.Save(strXlf);
            var oBroken = new CXliff();
            // "Import anyway?" is answered No; the message that follows is closed and read.
            string strBroken = AnalysisRunTests.CloseMessages(() => Assert.False(oBroken.Load(strXlf)), f =>
            {
                Button oNo = f.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "No");
                oNo?.PerformClick();
                return oNo != null;
            });

            Assert.Equal("", strMessages.Trim());
            Assert.Equal(new[] { "Rot", "Blue" }, ((CPredefinedList)oReopened.ListManager.GetListByName("Colors")).Select(i => i.Text));
            Assert.Equal("Warum diese Farbe?", ((COpenEndQuestion)oReopened.QuestionManager[oReopened.QuestionManager.GetQuestionIndex("Why")]).QuestionText.Text);
            Assert.Contains("tagret", strBroken);
            Assert.True(oReopened.MaxDiffManager.AccumulateByItemNumbers);
        }

        /// <summary>
        /// A translation file whose file element names the study without its extension, as another tool
        /// may write it, is read.
        /// </summary>
        [Fact]
        public void FileNamingTheStudyWithoutItsExtensionIsRead()
        {
            string strXlf = Path.Combine(m_strDir, "other.xlf");
            var oExport = new CXliff { SourceLanguage = "en", TargetLanguage = "de", StudyName = "other" };
            oExport.AddTransUnit("Q1_BodyText", "Age?");
            oExport.Save(strXlf);
            XDocument oFile = XDocument.Load(strXlf);
            oFile.Descendants(Xlf + "file").Single().SetAttributeValue("original", "other");
            oFile.Save(strXlf);
            bool bLoaded = false;

            string strMessages = AnalysisRunTests.CloseMessages(() => bLoaded = new CXliff().Load(strXlf), f => false);

            Assert.True(bLoaded, strMessages);
        }
    }
}
