/*
 * Describes callable functions, their overloads and their named parameters, and renders them as
 * HTML snippets for member and parameter lists. A declaration holds overloads, and each overload
 * holds parameters built from name/description pairs. The declaration's methods combine the
 * function name, the overload's parameter list with one parameter bolded, and descriptions in
 * which that parameter's name is bolded.
 */
namespace BRASATEC.ZaldeVia
{
    using System;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// A function's name, tooltip text and overloads, rendered to HTML by the methods below.
    /// </summary>
    internal class CDynamicFunctionDeclaration
    {
        #region Public Properties

        public string Name { get; set; }

        public string QuickInfo { get; set; }

        public CDynamicFunctionOverload[] Overloads { get; set; }

        #endregion Public Properties

        #region Public Constructors
        public CDynamicFunctionDeclaration() { }


        public CDynamicFunctionDeclaration(string strName, string strQuickInfo, params CDynamicFunctionOverload[] overloads)
        {
            this.Name = strName;
            this.QuickInfo = strQuickInfo;
            this.Overloads = overloads;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Returns one string per overload: the function markup, the parameter list with the first
        /// parameter bolded, the overload description, and the first parameter's description.
        /// Overloads without parameters show "()" and the description only.
        /// </summary>
        public string[] GetMemberListInfo()
        {
            string[] arrInfo = new string[this.Overloads.Length];
            for (int i = 0; i < this.Overloads.Length; i++)
            {
                arrInfo[i] = MarkupFunc();
                if (this.Overloads[i].Parameters.Length == 0)
                {
                    arrInfo[i] += "()<br/>" + this.Overloads[i].Description;
                }
                else
                {
                    // The \b boundaries bold only whole-word matches of the parameter name, and
                    // Regex.Escape makes the name match literally; e.g. a parameter n bolds a
                    // standalone "n" but not the n inside "count".
                    arrInfo[i] += this.Overloads[i].GetMarkupParamsString(0) + "<br/>"
                               + Regex.Replace(this.Overloads[i].Description, @"\b" + Regex.Escape(this.Overloads[i].Parameters[0].Name) + @"\b", "<strong>" + this.Overloads[i].Parameters[0].Name + "</strong>")
                               + "<br/><strong>" + this.Overloads[i].Parameters[0].Name + "</strong> <em>"
                               + Regex.Replace(this.Overloads[i].Parameters[0].Description, @"\b" + Regex.Escape(this.Overloads[i].Parameters[0].Name) + @"\b", "<strong>" + this.Overloads[i].Parameters[0].Name + "</strong>") + "</em>";
                }
            }
            return arrInfo;
        }

        /// <summary>
        /// Jagged result: one array per overload, holding one string per parameter with that
        /// parameter bolded in the list and in the descriptions. A parameterless overload gets a
        /// single entry.
        /// </summary>
        public string[][] GetParameterListInfo()
        {
            string[][] arrInfo = new string[this.Overloads.Length][];
            for (int i = 0; i < this.Overloads.Length; i++)
            {
                if (this.Overloads[i].Parameters.Length == 0)
                {
                    arrInfo[i] = new string[] { MarkupFunc() + "()<br/>" + this.Overloads[i].Description };
                }
                else
                {
                    string[] paramInfo = new string[this.Overloads[i].Parameters.Length];
                    arrInfo[i] = paramInfo;
                    for (int j = 0; j < paramInfo.Length; j++)
                    {
                        paramInfo[j] = MarkupFunc()
                                    + this.Overloads[i].GetMarkupParamsString(j) + "<br/>"
                                    + Regex.Replace(this.Overloads[i].Description, @"\b" + Regex.Escape(this.Overloads[i].Parameters[j].Name) + @"\b", "<strong>" + this.Overloads[i].Parameters[j].Name + "</strong>")
                                    + "<br/><strong>" + this.Overloads[i].Parameters[j].Name + "</strong> <em>"
                                    + Regex.Replace(this.Overloads[i].Parameters[j].Description, @"\b" + Regex.Escape(this.Overloads[i].Parameters[j].Name) + @"\b", "<strong>" + this.Overloads[i].Parameters[j].Name + "</strong>") + "</em>";
                    }
                }
            }
            return arrInfo;
        }

        /// <summary>
        /// The function name wrapped in a bold colored span; every rendered string starts with it.
        /// </summary>
        private string MarkupFunc() { return "<span style=\"color:#009FFF;font-weight:bold;\">" + this.Name + "</span>"; }

        #endregion Public Methods
    }

    internal class CDynamicFunctionOverload
    {
        #region Public Properties

        public string Description { get; set; }

        public CDynamicFunctionParameter[] Parameters { get; set; }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// oParams holds alternating name and description strings, so their count must be even;
        /// e.g. ("x", "the value", "n", "the count") yields two parameters, x and n. An odd count
        /// leaves a trailing name without a description, and the loop reads past the end of the
        /// array.
        /// </summary>
        public CDynamicFunctionOverload(string strDescription, params string[] oParams)
        {
            this.Description = strDescription;
            this.Parameters = new CDynamicFunctionParameter[oParams.Length >> 1];
            for (int i = 0, j = 0; i < oParams.Length; i += 2, j++)
            {
                this.Parameters[j] = new CDynamicFunctionParameter()
                {
                    Name = oParams[i],
                    Description = oParams[i + 1]
                };
            }
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Builds a parenthesized, comma-separated list of parameter names with the one at iBoldIdx
        /// wrapped in strong tags; e.g. parameters a, b, c with index 1 give "(a,
        /// &lt;strong&gt;b&lt;/strong&gt;, c)". An index that matches no parameter yields the list
        /// with nothing bolded.
        /// </summary>
        public string GetMarkupParamsString(int iBoldIdx)
        {
            // With a single parameter, the name is indexed through iBoldIdx directly, so only
            // index 0 is valid on this path.
            if (this.Parameters.Length == 1)
            {
                return "(<strong>" + this.Parameters[iBoldIdx].Name + "</strong>)";
            }
            // strComma starts empty so the first name gets no leading separator.
            string strComma = "";
            StringBuilder retString = new StringBuilder("(");
            for (int i = 0; i < this.Parameters.Length; i++)
            {
                retString.Append(strComma);
                if (i == iBoldIdx)
                {
                    retString.Append("<strong>" + this.Parameters[i].Name + "</strong>");
                }
                else
                {
                    retString.Append(this.Parameters[i].Name);
                }
                strComma = ", ";
            }
            retString.Append(")");
            return retString.ToString();
        }

        #endregion Public Methods
    }

    /// <summary>
    /// Name and description pair for one parameter; the name is also the text that the description
    /// highlighting searches for.
    /// </summary>
    internal class CDynamicFunctionParameter
    {
        #region Public Properties

        public string Name { get; set; }

        public string Description { get; set; }

        #endregion Public Properties

        #region Public Constructors

        public CDynamicFunctionParameter() { }

        #endregion Public Constructors
    }
}
