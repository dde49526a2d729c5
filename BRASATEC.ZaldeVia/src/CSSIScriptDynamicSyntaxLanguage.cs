using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;

namespace BRASATEC.ZaldeVia
{
    public class CSSIScriptDynamicSyntaxLanguage : DynamicOutliningSyntaxLanguage
    {

        public enum Tokens
        {
            Whitespace = 401,

            /// <summary>
            /// Token id for a line terminator
            /// </summary>
            LineTerminator,

            /// <summary>
            /// Token id for ( (open parenthesis)
            /// </summary>
            OpenParenthesis,

            /// <summary>
            /// Token id for ) (close parenthesis)
            /// </summary>
            CloseParenthesis,

            /// <summary>
            /// Token id for general punctuation, such as a comma, period, etc.
            /// </summary>
            Punctuation,

            /// <summary>
            /// Token id for reserved word operators such as New, Dim, TypeOf, etc.
            /// </summary>
            ReservedWordOperator,

            /// <summary>
            /// Token id for BRASATECScript reserved words such as Verified and Unverified
            /// </summary>
            BRASATECScriptWord,

            /// <summary>
            /// Token id for general identifiers
            /// </summary>
            Identifier,

            /// <summary>
            /// Token id for general operators
            /// </summary>
            Operator,

            /// <summary>
            /// Token id for real numbers (containing a decimal point or exponent part)
            /// </summary>
            RealNumber,

            /// <summary>
            /// Token id for integer numbers (not containing a decimal point or exponent part)
            /// </summary>
            IntegerNumber,

            /// <summary>
            /// Token id for hex integer numbers
            /// </summary>
            HexIntegerNumber,

            /// <summary>
            /// Token id for a start-string delimiter
            /// </summary>
            StringStart,

            /// <summary>
            /// Token id for an end-string delimiter
            /// </summary>
            StringEnd,

            /// <summary>
            /// Token id for a character escape within a string
            /// </summary>
            StringEscapedCharacter,

            /// <summary>
            /// Token id for the default value for text within a string
            /// </summary>
            StringDefault,

            /// <summary>
            /// Token id for a start-delimiter of a multi-line comment
            /// </summary>
            CommentStart,

            /// <summary>
            /// Token id for an end-delimiter of a multi-line comment
            /// </summary>
            CommentEnd,

            /// <summary>
            /// Token id for a start-delimiter of a multi-line comment after a start of a string in a
            /// multi-line comment (eg, /*Hello/*World*/Goodbye")
            /// </summary>
            CommentStart2,

            /// <summary>
            /// Token id for the default value for text within a multi-line comment.
            /// </summary>
            CommentDefault,

            /// <summary>
            /// Token id for start of a perl directive
            /// </summary>
            PerlDirectiveStart,

            /// <summary>
            /// Token id for the end of a perl directive
            /// </summary>
            PerlDirectiveEnd
        }

        public bool IncludeListBuilding
        {
            get;
            set;
        }

        public bool IsParentLanguage
        {
            get;
            set;
        }

        public override bool IntelliPromptMemberListSupported
        {
            get { return true; }
        }

        public override bool IntelliPromptParameterInfoSupported
        {
            get { return true; }
        }

        public override bool IntelliPromptQuickInfoSupported
        {
            get { return true; }
        }

        private readonly HashSet<Keys> m_oIgnoreKeys = new HashSet<Keys>
                                                           {
                                                               Keys.Shift, Keys.ShiftKey, Keys.Control, Keys.ControlKey, Keys.Capital, Keys.Alt, Keys.Delete, Keys.Home, Keys.End,
                                                               Keys.Escape, Keys.Insert, Keys.Left, Keys.Right, Keys.Up, Keys.Down, Keys.Next, Keys.Prior,
                                                               Keys.Back
                                                           };

        public CSSIScriptDynamicSyntaxLanguage()
        {
            // Nothing to construct
        }

        public CSSIScriptDynamicSyntaxLanguage(String key, Boolean secure)
            : base(key, secure)
        {
            // Nothing to construct
        }

        private const String m_strSection = "TextEditorOptions";
        private const String m_strNoColorPrompt = "DisableColorPrompt";
        private const String m_strNoBRASATECPrompt = "DisableBRASATECPrompt";

        /// <summary>
        /// Loads the settings for Color Prompt and BRASATEC Prompt.
        /// </summary>
        private void LoadSettings()
        {
            CGlobalVariables.Singleton.FormSettings.Load();

            DisablePromptANDHighlight = CGlobalVariables.Singleton.FormSettings.GetSetting(String.Format(@"{0}.{1}", m_strSection, m_strNoColorPrompt), false);
            if (!DisablePromptANDHighlight)
                DisablePrompt = CGlobalVariables.Singleton.FormSettings.GetSetting(String.Format(@"{0}.{1}", m_strSection, m_strNoBRASATECPrompt), false);
        }

        public Boolean DisablePromptANDHighlight { get; set; }

        public Boolean DisablePrompt { get; set; }


        public override void GetTokenOutliningAction(TokenStream tokenStream, ref String outliningKey, ref OutliningNodeAction tokenAction)
        {
            switch (tokenStream.Peek().Key)
            {
                case "OpenCurlyBraceToken":
                    outliningKey = "CodeBlock";
                    tokenAction = OutliningNodeAction.Start;
                    break;

                case "CloseCurlyBraceToken":
                    outliningKey = "CodeBlock";
                    tokenAction = OutliningNodeAction.End;
                    break;
            }
        }

        public override void ResetLineCommentDelimiter()
        {
            this.LineCommentDelimiter = "'";
        }

        public override bool ShouldSerializeLineCommentDelimiter()
        {
            return (this.LineCommentDelimiter != "'");
        }

        /// <summary>
        /// Shows the member list for the current context.
        /// </summary>
        /// <param name="syntaxEditor">The <see cref="SyntaxEditor"/> within which to show the member list.</param>
        /// <returns>True if a member list is shown; otherwise, false.</returns>
        public override bool ShowIntelliPromptMemberList(SyntaxEditor syntaxEditor)
        {
            List<IntelliPromptMemberListItem> keywords = new List<IntelliPromptMemberListItem>(2000);
            IToken c = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - 1);
            IntelliPromptMemberList a = syntaxEditor.IntelliPrompt.MemberList;

            int imageIndex = 51;

            String currentWord = syntaxEditor.Document.GetTokenText(c);
            String[] strReservedWords = new String[] { "And", "Mod", "Not", "Or", "End Unverified" };

            foreach (String strReservedWord in strReservedWords)
            {
                if (strReservedWord.IndexOf(currentWord, System.StringComparison.OrdinalIgnoreCase) != -1)
                    keywords.Add(new IntelliPromptMemberListItem(strReservedWord, imageIndex));
            }

            if (@"Begin Unverified Perl".IndexOf(currentWord, System.StringComparison.OrdinalIgnoreCase) != -1)
                keywords.Add(new IntelliPromptMemberListItem(@"Begin Unverified Perl", imageIndex, "", "Begin Unverified Perl\r\n", "\r\nEnd Unverified"));

            // Check for commands
            imageIndex = 15;
            keywords.AddRange(CDynamicLanguageResources.FindAllRowsWithAll(CGlobalVariables.Singleton.LanguageResources.BrasatecScriptFunctionInfo, currentWord)
                                                       .Select(d => CreateIntelliPromptListItem(d, imageIndex)).ToArray()); // The ToArray is to prevent the the expression from being iterated multiple times when the lambada is evaluated.

            if (IncludeListBuilding)
                keywords.AddRange(CDynamicLanguageResources.FindAllRowsWithAll(CGlobalVariables.Singleton.LanguageResources.ListScriptFunctionInfo, currentWord)
                                                           .Select(d => new IntelliPromptMemberListItem(d.Field<String>(0), imageIndex, d.Field<String>(1))).ToArray());

            if (CGlobalVariables.Singleton.LanguageAuthoringVariables.IsCompleted)
            {
                imageIndex = 54;
                keywords.AddRange(CDynamicLanguageResources.FindAllRowsWithAll(CGlobalVariables.Singleton.LanguageAuthoringVariables.VariableInfo, currentWord)
                                                           .Select(d => new IntelliPromptMemberListItem(d.Field<String>(0), imageIndex, "Type: " + EIlQuickInfoType.EnumToString(d.Field<EIlQuickInfoType.Enum>(1)))).ToArray());
            }

            a.Abort();
            a.ResetAllowedCharacters();
            a.AllowedCharacters.Add(' ');
            a.RequiresExactMatch = false;
            a.ImageList = SyntaxEditor.ReflectionImageList;

            a.Clear();
            a.AddRange(keywords.ToArray());

            if (a.Count > 0)
                a.Show(c.StartOffset, c.Length);

            return true;
        }

        /// <summary>
        /// Shows the parameter info if the caret is positioned inside a function.
        /// </summary>
        /// <param name="syntaxEditor">The <see cref="SyntaxEditor"/> within which to show the member list.</param>
        /// <returns>True if parameter info is shown; otherwise, false.</returns>
        public override bool ShowIntelliPromptParameterInfo(SyntaxEditor syntaxEditor)
        {
            TextStream oTextStream = syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset - 1);
            // Token id 17 is looked for first; when none precedes the caret, the backward search
            // is capped at 500 characters, and the capped start is floored at 0 near the top of
            // the document.
            Int32 iStartSearch = oTextStream.GoToPreviousTokenWithID(17) ? oTextStream.Offset : Math.Max(0, syntaxEditor.Caret.Offset - 500);

            Int32 iOpenParenOffset = -1;

            // now search in between these points
            oTextStream = syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset);
            oTextStream.GoToCurrentTokenStart();
            Boolean bMatched = false;
            // Walk backwards token by token until an unmatched open parenthesis is found. A close
            // parenthesis makes the stream jump to its matching open, so nested calls that are
            // already closed are skipped.
            while (oTextStream.Offset > iStartSearch && !bMatched)
            {
                IToken t = oTextStream.ReadTokenReverse();
                switch (t.ID)
                {
                    case (int)Tokens.OpenParenthesis:
                        // EndOffset is the position just after the "(", which is where
                        // ShowParameterInfoCore expects its offset to be.
                        iOpenParenOffset = t.EndOffset;
                        bMatched = true;
                        break;

                    case (int)Tokens.CloseParenthesis:
                        oTextStream.GoToPreviousMatchingToken(t, (int)Tokens.OpenParenthesis);
                        break;
                }
            }

            if (iOpenParenOffset != -1)
                return ShowParameterInfoCore(syntaxEditor, iOpenParenOffset);

            return false;
        }

        /// <summary>
        /// Shows the quick info for at the word currently at the caret position.
        /// </summary>
        /// <param name="syntaxEditor">The <see cref="SyntaxEditor"/> within which to show the member list.</param>
        /// <returns>True if quick info is shown; otherwise, false.</returns>
        public override bool ShowIntelliPromptQuickInfo(SyntaxEditor syntaxEditor)
        {
            Int32 iOffset = syntaxEditor.Caret.Offset;
            String strQuickInfo = GetQuickInfo(syntaxEditor, ref iOffset);

            // GetQuickInfo moves iOffset to the token start only when it finds a row, so a
            // positive value here does not by itself mean a hit. When nothing is found, the lookup is
            // repeated one character to the left, which catches a word that ends right at the
            // caret.
            if (strQuickInfo == null && iOffset > 0)
            {
                iOffset = syntaxEditor.Caret.Offset - 1;
                strQuickInfo = GetQuickInfo(syntaxEditor, ref iOffset);
            }

            if (strQuickInfo != null)
            {
                syntaxEditor.IntelliPrompt.QuickInfo.Show(iOffset, strQuickInfo);
                return true;
            }

            return false;
        }

        protected override void OnSyntaxEditorKeyTyped(SyntaxEditor syntaxEditor, KeyTypedEventArgs e)
        {
            // Settings are reloaded on every keystroke, so a change made in the editor settings
            // takes effect without rebuilding the language.
            LoadSettings();

            if (DisablePromptANDHighlight)
            {
                // Turning off lexical parsing removes the coloring as well as the prompts. Nothing
                // here turns it back on.
                syntaxEditor.Document.LexicalParsingEnabled = false;
                return;
            }

            if (DisablePrompt)
                return;

            // The base handler runs before the filter below, so navigation, modifier and undo/redo
            // keys still get the default handling. They only skip the prompts.
            base.OnSyntaxEditorKeyTyped(syntaxEditor, e);

            // The string comparisons catch key combinations whose flag value is not in the set on
            // its own, such as Ctrl+Z and Ctrl+Y.
            if (m_oIgnoreKeys.Contains(e.KeyData) || (e.KeyData.ToString().Equals("ShiftKey, Shift") || e.KeyData.ToString().Equals("ControlKey, Control")
                || e.KeyData.ToString().Equals("Z, Control") || e.KeyData.ToString().Equals("Y, Control")))
                return;

            IToken c = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - 1);
            if ((e.KeyChar == '(') || (e.KeyChar == ')'))
                AddReplaceParen(syntaxEditor, e.KeyChar);

            switch (c.ID)
            {
                case (int)Tokens.Identifier:
                    ShowIntelliPromptMemberList(syntaxEditor);
                    break;

                case (int)Tokens.OpenParenthesis:
                    // Offset > 1 keeps the caret-relative lookups from reading before the start of
                    // the document.
                    if (syntaxEditor.Caret.Offset > 1 && e.KeyChar == '(') // ignore the character prior to this
                        ShowParameterInfoCore(syntaxEditor, syntaxEditor.Caret.Offset);
                    break;

                case (int)Tokens.CloseParenthesis:
                    if (syntaxEditor.Caret.Offset > 1)
                        ShowIntelliPromptParameterInfo(syntaxEditor);
                    break;

                case (int)Tokens.Punctuation:
                    // Parameter info is reopened on punctuation such as a comma only when it is
                    // hidden and the caret is in the default lexical state. This keeps commas
                    // inside strings and comments from triggering it.
                    if (!syntaxEditor.IntelliPrompt.ParameterInfo.Visible && syntaxEditor.Caret.Offset > 1 &&
                        syntaxEditor.SelectedView.GetCurrentToken() == this.LexicalStates["DefaultState"])
                        ShowIntelliPromptParameterInfo(syntaxEditor);
                    break;

                // Token 19 is matched against token 20 in the same way a block opener is matched
                // to its closer. When no closer follows, a blank line and "End Unverified" are
                // inserted around the caret, and any open member list is dismissed so it does not
                // swallow the input.
                case 19:
                    if (!syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset - 1).GoToNextMatchingToken(c, 20))
                    {
                        syntaxEditor.SelectedView.InsertSurroundingText(DocumentModificationType.Custom, "\r\n", "\r\nEnd Unverified");
                        if (syntaxEditor.IntelliPrompt.MemberList.Visible) syntaxEditor.IntelliPrompt.MemberList.Abort();
                    }
                    break;
            }
        }

        protected override void OnSyntaxEditorTriggerActivated(SyntaxEditor syntaxEditor, TriggerEventArgs e)
        {
            LoadSettings();

            if (DisablePromptANDHighlight)
            {
                syntaxEditor.Document.LexicalParsingEnabled = false;
                return;
            }

            if (DisablePrompt)
                return;

            switch (e.Trigger.Key)
            {
                case "AutoReplaceTrigger":
                    base.OnSyntaxEditorTriggerActivated(syntaxEditor, e);
                    break;

                case "MemberListTrigger":
                    ShowIntelliPromptMemberList(syntaxEditor);
                    break;
            }
        }

        protected override void OnSyntaxEditorIntelliPromptParameterInfoSelectedIndexChanged(SyntaxEditor syntaxEditor, EventArgs e)
        {
            if (UpdateParameterInfoSelectedText(syntaxEditor, true))
                syntaxEditor.IntelliPrompt.ParameterInfo.MeasureAndResize(syntaxEditor.IntelliPrompt.ParameterInfo.Bounds.Location);
        }

        protected override void OnSyntaxEditorIntelliPromptParameterInfoParameterIndexChanged(SyntaxEditor syntaxEditor, EventArgs e)
        {
            if (UpdateParameterInfoSelectedText(syntaxEditor, true))
                syntaxEditor.IntelliPrompt.ParameterInfo.MeasureAndResize(syntaxEditor.IntelliPrompt.ParameterInfo.Bounds.Location);
        }

        protected override void OnSyntaxEditorViewMouseHover(SyntaxEditor syntaxEditor, EditorViewMouseEventArgs e)
        {
            // A tooltip that is already set by another handler is left in place.
            if (e.HitTestResult.Token == null || e.ToolTipText != null) return;

            Int32 iOffset = e.HitTestResult.Token.StartOffset;
            e.ToolTipText = GetQuickInfo(syntaxEditor, ref iOffset);
        }

        #region Private Instance Members
        /// <summary>
        /// Automates the ability to replace the "()" characters to ")" when manually inserting the closing parenthesis.
        /// </summary>
        private void AddReplaceParen(SyntaxEditor syntaxEditor, char c)
        {
            // When ")" is typed right before an auto-inserted ")", the pair is collapsed so only
            // one close paren remains. Backspace removes the typed character and Delete removes
            // the old one before a single ")" is reinserted.
            if ((c == ')') && (syntaxEditor.Document.GetTokenText(syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset))).Equals(")"))
            {
                syntaxEditor.SelectedView.Backspace();
                syntaxEditor.SelectedView.Delete();
                syntaxEditor.SelectedView.InsertSurroundingText(")", "");
            }
            else if ((c == '(') && !(syntaxEditor.Document.GetTokenText(syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset + 1))).Equals(")"))
                syntaxEditor.SelectedView.InsertSurroundingText("", ")");
        }

        /// <summary>
        /// Re-entrancy guard. Setting SelectedIndex raises SelectedIndexChanged, which calls
        /// UpdateParameterInfoSelectedText again.
        /// </summary>
        private Boolean m_bUpdatingParamInfo;

        /// <summary>
        /// Shows parameter hints for the call whose "(" ends at iOffset. It returns false unless
        /// the tokens just before iOffset are "(" preceded by a BRASATECScriptWord.
        /// </summary>
        private Boolean ShowParameterInfoCore(SyntaxEditor syntaxEditor, Int32 iOffset)
        {
            IntelliPromptParameterInfo oParameterInfo = syntaxEditor.IntelliPrompt.ParameterInfo;
            // The previous overload and parameter index are captured before Hide and Clear reset
            // the popup, so the same overload can be restored when the same function is reopened.
            Int32 iParameterIndex = oParameterInfo.ParameterIndex;
            Int32 iSelectedIndex = oParameterInfo.SelectedIndex;
            String strLastFunc = oParameterInfo.Context as String;

            oParameterInfo.Hide();
            oParameterInfo.Info.Clear();

            oParameterInfo.SelectedIndex = 0;

            TextStream ts = syntaxEditor.Document.GetTextStream(iOffset);
            if (!ts.IsAtTokenStart)
                ts.GoToCurrentTokenStart();

            ts.GoToPreviousToken(); // move past this

            if (ts.Token.ID != (int)Tokens.OpenParenthesis)
                return false;

            ts.GoToPreviousToken();
            if (ts.Token.ID != (int)Tokens.BRASATECScriptWord)
                return false;

            IToken t = GetContainingFunction(syntaxEditor, iOffset);

            if (t != null)
            {
                String strFunction = syntaxEditor.Document.GetTokenText(t);
                TextRange tr = new TextRange(iOffset);

                ts.Offset = iOffset - 1;
                // The hint stays valid up to the matching ")". Without one, it stays valid to the
                // end of the current line. Math.Max keeps the range from ending before iOffset.
                if (ts.GoToNextMatchingToken(ts.Token, (int)Tokens.CloseParenthesis))
                    tr = new TextRange(iOffset, ts.Offset + 1);
                else
                {
                    Int32 iLineIndex = syntaxEditor.Document.Lines.IndexOf(iOffset);
                    tr = new TextRange(iOffset, Math.Max(iOffset, syntaxEditor.Document.Lines[iLineIndex].EndOffset) + 1);
                }

                oParameterInfo.ValidTextRange = tr;
                oParameterInfo.CloseDelimiterCharacter = ')';

                // A function name is looked up in the script table first and then the
                // list-building table. The parameter info is built from column 2 of whichever row
                // is found.
                DataRow oRow = CGlobalVariables.Singleton.LanguageResources.BrasatecScriptFunctionInfo.Rows.Find(strFunction) ??
                               CGlobalVariables.Singleton.LanguageResources.ListScriptFunctionInfo.Rows.Find(strFunction);

                oParameterInfo.Info.AddRange(oRow.Field<String[]>(2));
                oParameterInfo.Context = strFunction;

                if (strFunction == strLastFunc)
                    oParameterInfo.SelectedIndex = iSelectedIndex;

                oParameterInfo.UpdateParameterIndex();

                oParameterInfo.HideOnParentFormDeactivate = true;
                oParameterInfo.Show(iOffset);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the BRASATECScriptWord token naming the innermost call that contains iOffset, or
        /// null. Outside a parent language, the search is bounded by the previous token 17, and
        /// nothing is found if there is none. In a parent language, it is bounded by the last
        /// PerlDirectiveEnd, or by the document start when there is none.
        /// </summary>
        private IToken GetContainingFunction(SyntaxEditor syntaxEditor, Int32 iOffset)
        {
            TextStream ts = syntaxEditor.Document.GetTextStream(iOffset);

            IToken t = null;

            if (this.IsParentLanguage || ts.GoToPreviousTokenWithID(17))
            {
                Int32 iHTMLStart = this.IsParentLanguage ? 0 : ts.Offset;

                if (this.IsParentLanguage && ts.GoToPreviousTokenWithID((int)Tokens.PerlDirectiveEnd))
                    iHTMLStart = ts.Offset;

                ts = syntaxEditor.Document.GetTextStream(iOffset);
                if (!ts.IsAtTokenStart)
                    ts.GoToCurrentTokenStart();

                // Each "(" is tested in turn, moving outward. A call is accepted when its ")" is
                // missing or its range spans iOffset, so an unfinished call still counts as
                // containing the caret.
                while (ts.GoToPreviousTokenWithID((int)Tokens.OpenParenthesis) && ts.Offset > iHTMLStart) // BuildItem({blah {blah
                {
                    IToken currentToken = ts.Token;
                    t = ts.ReadTokenReverse();

                    // A "(" that is not preceded by a function word is only grouping. t is cleared
                    // so a non-function token is never returned.
                    if (t.ID != (int)Tokens.BRASATECScriptWord)
                        t = null;
                    else if (!ts.GoToNextMatchingToken(currentToken, (int)Tokens.CloseParenthesis) || (currentToken.StartOffset <= iOffset && iOffset <= ts.Offset))
                        break; // We found our function.
                }
            }

            return t;
        }

        /// <summary>
        /// Return the QuickInfo that should be displayed for the word at the given offset
        /// </summary>
        private String GetQuickInfo(SyntaxEditor syntaxEditor, ref Int32 offset)
        {
            TextStream ts = syntaxEditor.Document.GetTextStream(offset);
            if (!ts.IsAtTokenStart)
                ts.GoToCurrentTokenStart();

            DataRow r = null;

            switch (ts.Token.ID)
            {
                case (Int32)Tokens.Identifier:
                    // Variable info is only queried once the variable table has finished loading.
                    if (CGlobalVariables.Singleton.LanguageAuthoringVariables.IsCompleted)
                    {
                        r = CGlobalVariables.Singleton.LanguageAuthoringVariables.VariableInfo.Rows.Find(ts.TokenText);

                        if (r != null)
                        {
                            offset = ts.Offset;
                            return "Type: " + EIlQuickInfoType.EnumToString(r.Field<EIlQuickInfoType.Enum>(1));
                        }
                    }

                    break;

                case (Int32)Tokens.BRASATECScriptWord:
                    r = CGlobalVariables.Singleton.LanguageResources.BrasatecScriptFunctionInfo.Rows.Find(ts.TokenText) ??
                        CGlobalVariables.Singleton.LanguageResources.ListScriptFunctionInfo.Rows.Find(ts.TokenText);

                    if (r != null)
                    {
                        offset = ts.Offset;
                        return r.Field<String>(1);
                    }

                    break;
            }

            return null;
        }

        /// <summary>
        /// Update parameter info highlighting to properly highlight current parameter.
        /// </summary>
        /// <param name="syntaxEditor">The <see cref="SyntaxEditor"/> for which to update the highlighting.</param>
        private Boolean UpdateParameterInfoSelectedText(SyntaxEditor syntaxEditor, Boolean force)
        {
            if (m_bUpdatingParamInfo)
                return false;

            IntelliPromptParameterInfo oParameterInfo = syntaxEditor.IntelliPrompt.ParameterInfo;

            if (oParameterInfo.Visible)
            {
                DataRow r = CGlobalVariables.Singleton.LanguageResources.BrasatecScriptFunctionInfo.Rows.Find(oParameterInfo.Context) ??
                            CGlobalVariables.Singleton.LanguageResources.ListScriptFunctionInfo.Rows.Find(oParameterInfo.Context);

                if (r != null)
                {
                    String[][] pi = r.Field<String[][]>(3);

                    if (oParameterInfo.SelectedIndex < pi.Length)
                    {
                        Int32 iSelectedIndex = oParameterInfo.SelectedIndex;

                        for (; iSelectedIndex < pi.Length && pi[iSelectedIndex].Length <= oParameterInfo.ParameterIndex; iSelectedIndex++)
                        {
                        }

                        if (iSelectedIndex == pi.Length)
                            return false;

                        m_bUpdatingParamInfo = true;
                        oParameterInfo.SelectedIndex = iSelectedIndex;
                        m_bUpdatingParamInfo = false;
                        oParameterInfo.Info[iSelectedIndex] = pi[iSelectedIndex][oParameterInfo.ParameterIndex];

                        return true;
                    }
                }
            }

            return false;
        }

        private IntelliPromptMemberListItem CreateIntelliPromptListItem(DataRow d, Int32 imageIndex)
        {
            String[][] strProto = d.Field<String[][]>(3);
            String strWord = d.Field<String>(0), strText = d.Field<String>(1);

            // A lone prototype containing "()" means a function with no parameters. Its completion
            // inserts the name with "()" already attached.
            if (strProto.Length == 1 && strProto[0][0].IndexOf("()") > 0)
                return new IntelliPromptMemberListItem(strWord, imageIndex, strText, strWord + "()", "");

            return new IntelliPromptMemberListItem(strWord, imageIndex, strText);
        }
        #endregion
    }
}
