/*
 * A data generator responder in which the control steps do nothing: radio and check boxes, grids,
 * combo boxes, typed or set values, and sliders. A stop question aborts by throwing, and CVA
 * questions are answered as radio conjoint questions.
 */
using BRASATEC.ZaldeVia;

using System.Web;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Web.Security;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    public class CRestDataGeneratorResponder : CDataGeneratorResponder
    {
        /// <summary>
        /// This override and the five that follow are left empty, so no form control is touched for
        /// these answer types.
        /// </summary>
        protected override void ClickRadioCheckBox(string strName, string strValue)
        {
            //Do nothing
        }

        protected override void ClickRadioCheckBoxGrid(string strName)
        {
            //Do nothing
        }

        protected override void ChooseComboBox(string strName, string strValue)
        {
            //Do nothing
        }

        protected override void TypeValueAttribute(string strName, string strValue)
        {
            //Do nothing
        }

        protected override void SetValueAttribute(string strName, string strValue)
        {
            //Do nothing
        }

        protected override void MoveSlider(string strName, string strValue, XElement oSemDiffQuest)
        {
            //Do nothing
        }

        /// <summary>
        /// The question name is carried to the caller in ResponderStopException instead of
        /// returning normally.
        /// </summary>
        protected override void HandleStopQuestion(string strQuestionName)
        {
            throw new ResponderStopException(strQuestionName);
        }

        /// <summary>
        /// CVA questions reuse the radio conjoint answering path.
        /// </summary>
        protected override void AnswerCVAQuestion(XElement oCVAQuest)
        {
            this.AnswerRadioConjointQuestion(oCVAQuest);
        }
    }
}
