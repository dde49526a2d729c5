/*
 * Two checks of text-processing helpers: the text printer strips markup before writing, and the
 * data generator computes a field's value from its logic expressions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using BRASATEC.ZaldeVia;
using Xunit;

namespace ZaldeVia.Tests
{
    public class PerlToolsTests
    {
        [Fact]
        public void PrintToTextStripsHtml()
        {
            string file = Path.GetTempFileName();
            try
            {
                var print = new CPrintToText { RemoveHtml = true, ShowIndex = false };
                print.StartPrint(file, "Study");
                print.WriteLine("<p>How <b>old</b> are&nbsp;you?</p><!-- note -->");
                print.EndPrint();

                string text = File.ReadAllText(file);
                // The tags and the comment are removed and &nbsp; becomes a plain space.
                Assert.Contains("How old are you?" + Environment.NewLine, text);
                Assert.DoesNotContain("<", text);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void DataGeneratorFieldValueComesFromItsPerlLogic()
        {
            var logic = new CDataGeneratorFieldLogic(new Dictionary<string, List<string>>
            {
                { "Q1", new List<string> { "INTEGER('1','100')" } },
                { "Q2", new List<string> { "VALUE('Age')" } },
            });
            // VALUE('Age') reads this answer, so Q2 yields "42".
            logic.SubmittedAnswers["Age"] = "42";
            var xml = new XElement("survey");

            string result;
            bool ignore, stop;
            Assert.True(logic.Compute(xml, new Random(7), "Q1", 1, 1, out result, out ignore, out stop), result);
            // Both generators use seed 7, so the same first draw applies: INTEGER('1','100') is
            // expected to give Next(100) + 1, a value from 1 to 100.
            Assert.Equal((new Random(7).Next(100) + 1).ToString(), result);

            Assert.True(logic.Compute(xml, new Random(7), "Q2", 1, 1, out result, out ignore, out stop), result);
            Assert.Equal("42", result);
        }
    }
}
