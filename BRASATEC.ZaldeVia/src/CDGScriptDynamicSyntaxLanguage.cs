/*
 * Drives the editor behaviour for a script language: a member list, parameter-info popups,
 * quick-info tips and hover tips, plus automatic parenthesis completion. Key-typed and trigger
 * events reload user settings on each call. Depending on those settings, they either turn lexical
 * parsing off, stop, or dispatch on the token just left of the caret. Completion data comes from
 * two DataTables looked up by name: a function table (name, description, overload strings,
 * per-overload parameter texts) and a variable table, which is consulted only once its IsCompleted
 * flag is set. Parameter info finds the enclosing function call by scanning tokens backwards, and
 * stores the function name in the popup's Context so the chosen overload survives a redisplay.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ActiproSoftware.SyntaxEditor;

namespace BRASATEC.ZaldeVia
{
	public class CDGScriptDynamicSyntaxLanguage : ActiproSoftware.SyntaxEditor.Addons.Dynamic.DynamicOutliningSyntaxLanguage
	{
		/// <summary>
		/// Set only around the SelectedIndex assignment in UpdateParameterInfoSelectedText, so a
		/// selection-changed event raised by that assignment makes the method return false at once
		/// instead of re-entering.
		/// </summary>
		private bool m_bUpdatingParamInfo;
        /// <summary>
        /// Setting keys are built as section, a dot, then name, e.g.
        /// TextEditorOptions.DisableColorPrompt.
        /// </summary>
        private const string StrSection = "TextEditorOptions";
        private const string StrNoColorPrompt = "DisableColorPrompt";
        private const string StrNoBrasatecPrompt = "DisableBRASATECPrompt";
        /// <summary>
        /// Raw token IDs matched in OnSyntaxEditorKeyTyped and passed to GoToNextMatchingToken;
        /// they lie outside the Tokens enum values that start at 501.
        /// </summary>
        private const int UnverifiedPerlStartTokenId = 19;
        private const int UnverifiedPerlEndTokenId = 20;

        public CDGScriptDynamicSyntaxLanguage()
            : base()
        {
        }

        public CDGScriptDynamicSyntaxLanguage(string key, bool secure)
            :  base(key, secure)
        {
        }

        /// <summary>
        /// Values compared against IToken.ID through int casts in every switch here, so the numbers
        /// matter, not just the names.
        /// </summary>
        public enum Tokens
        { 
            Whitespace = 501,
            LineTerminator = 502,
            OpenParenthesis = 503,
            CloseParenthesis = 504,
            Punctuation = 505,
            DgScriptWord = 506,
            Identifier = 507,
            RealNumber = 508,
            IntegerNumber = 509,
            StringStart = 510,
            StringEnd = 511,
            StringEscapedCharacter = 512,
            StringDefault = 513,
            PerlDirectiveStart =  514,
            PerlDirectiveEnd = 515
        }

        /// <summary>
        /// Runs at the start of each key-typed and trigger event, so changed settings apply on the
        /// next keystroke. When the highlight setting is true, DisablePrompt is not read and keeps
        /// whatever value it had before.
        /// </summary>
        private void LoadSettings()
        {
            CGlobalVariables.Singleton.FormSettings.Load();
            this.DisablePromptAndHighlight = CGlobalVariables.Singleton.FormSettings.GetSetting(StrSection + "." + StrNoColorPrompt, false);
            if (!this.DisablePromptAndHighlight)
            {
                //load setting only if disableColorPrompt is false
                this.DisablePrompt = CGlobalVariables.Singleton.FormSettings.GetSetting(StrSection + "." + StrNoBrasatecPrompt, false);
            }
        }

        public bool DisablePromptAndHighlight { get; set; }

		public bool DisablePrompt { get; set;}

        public override bool IntelliPromptMemberListSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IntelliPromptParameterInfoSupported
        {
            get
            {
                return true;
            }
        }

        public override bool IntelliPromptQuickInfoSupported
        {
            get
            {
                return true;
            }
        }

        public override void GetTokenOutliningAction(TokenStream tokenStream, ref string outliningKey, ref OutliningNodeAction tokenAction)
        {
            
        }

        /// <summary>
        /// The text of the token left of the caret serves as the search string for both tables. The
        /// method returns true even when nothing matched, and the popup opens only when at least
        /// one item was added.
        /// </summary>
        public override bool ShowIntelliPromptMemberList(SyntaxEditor syntaxEditor)
        {
            List<IntelliPromptMemberListItem> items = new List<IntelliPromptMemberListItem>(6);
            IToken currToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - 1);
            IntelliPromptMemberList memList = syntaxEditor.IntelliPrompt.MemberList;
            string strText = syntaxEditor.Document.GetTokenText(currToken);


            int nImageIndex = 12;

            // Tests whether the typed text is a case-insensitive substring of the phrase, e.g.
            // "verif" matches; an empty token text also matches, since IndexOf of an empty string
            // returns 0.
            if ("Begin Unverified Perl".IndexOf(strText, StringComparison.OrdinalIgnoreCase) != -1)
            {
                items.Add(new IntelliPromptMemberListItem("Begin Unverified Perl", nImageIndex, "", "Begin Unverified Perl\r\n", "\r\nEnd Unverified"));
            }

			// Function rows supply column 0 as the item text and column 1 as its description.
			items.AddRange(CDynamicLanguageResources.FindAllRowsWithAll(CGlobalVariables.Singleton.LanguageResources.DataGeneratorScriptFunctionInfo, strText).Select(d => new IntelliPromptMemberListItem(d.Field<string>(0), nImageIndex, d.Field<string>(1))).ToArray());

            // Look in Authoring InMemoryDS
			if (CGlobalVariables.Singleton.LanguageAuthoringVariables.IsCompleted)
			{
				nImageIndex = 54; // 54 is table.gif image
				// Variable rows show their type name as the description and insert the variable
				// name itself.
				items.AddRange(CDynamicLanguageResources.FindAllRowsWithAll(CGlobalVariables.Singleton.LanguageAuthoringVariables.VariableInfo, strText).Select(d => new IntelliPromptMemberListItem(d.Field<string>(0), nImageIndex, "Type: " + EIlQuickInfoType.EnumToString(d.Field<EIlQuickInfoType.Enum>(1)), d.Field<string>(0), null)).ToArray());			}

			// Populate the list with more reasonable searching
			memList.Abort();
			// After the reset, these four characters are added to the allowed set, so they can be
			// typed while the list stays open.
			memList.ResetAllowedCharacters();
			memList.AllowedCharacters.Add(',');
			memList.AllowedCharacters.Add('(');
			memList.AllowedCharacters.Add(')');
			memList.AllowedCharacters.Add(' ');
			memList.RequiresExactMatch = false; //false for substring searching.
			memList.ImageList = SyntaxEditor.ReflectionImageList;

			memList.Clear();
			memList.AddRange(items.ToArray());

			// The list is anchored on the whole current token, so a chosen item covers the partly
			// typed word.
			if (memList.Count > 0)
				memList.Show(currToken.StartOffset, currToken.Length);

			return true;
        }

        /// <summary>
        /// Reads tokens backwards from the start of the caret's token, at most 500 characters back.
        /// When it meets a ')', it jumps to the matching '(' so inner calls are skipped. The first
        /// unmatched '(' gives the offset just after it. Example: with the caret after "f(a, g(b),
        /// ", the "g(b)" pair is skipped and f's '(' is found. Returns false if no '(' is found in
        /// the window.
        /// </summary>
        public override bool ShowIntelliPromptParameterInfo(SyntaxEditor syntaxEditor)
        {
            // Search backwards a maximum of 500 characters for the start of the preceding function
            int iScriptDelimStart = Math.Max(0, syntaxEditor.Caret.Offset - 500);
            int iPreFunctionOffset = -1;
            TextStream stream = syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset);
            stream.GoToCurrentTokenStart();
            bool bStopLoop = false;
            while (stream.Offset > iScriptDelimStart && !bStopLoop)
            {
                IToken token = stream.ReadTokenReverse();
                switch (token.ID)
                {
                    case (int)Tokens.OpenParenthesis:
                        iPreFunctionOffset = token.EndOffset;
                        bStopLoop = true;
                        break;
                    case (int)Tokens.CloseParenthesis:
                        // Skip previous matched parens
                        stream.GoToPreviousMatchingToken(token, (int)Tokens.OpenParenthesis);
                        break;
                }
            }

            return (iPreFunctionOffset == -1) ? false : ShowParameterInfoCore(syntaxEditor, iPreFunctionOffset);
        }

        public override bool ShowIntelliPromptQuickInfo(SyntaxEditor syntaxEditor)
        {
            // GetQuickInfo moves iOffset to the start of the token it found, so the tip is
            // anchored there.
            int iOffset = syntaxEditor.Caret.Offset;
            string text = GetQuickInfo(syntaxEditor, ref iOffset);
            // When nothing is found at the caret, the token before it is looked up.
            if (text == null && iOffset > 0)
            {
                iOffset = syntaxEditor.Caret.Offset - 1;
                text = GetQuickInfo(syntaxEditor, ref iOffset);
            }
            if (text != null)
            {
                syntaxEditor.IntelliPrompt.QuickInfo.Show(iOffset, text);
                return true;
            }
            return false;
        }

        /// <summary>
        /// With highlighting disabled, lexical parsing is switched off and nothing else runs. With
        /// prompts disabled, even the base handler is skipped. After the base handler, non-editing
        /// keys stop here; otherwise parentheses are completed and the token left of the caret
        /// picks the prompt.
        /// </summary>
        protected override void OnSyntaxEditorKeyTyped(SyntaxEditor syntaxEditor, KeyTypedEventArgs e)
        {
            LoadSettings();

			if (this.DisablePromptAndHighlight)
			{
				syntaxEditor.Document.LexicalParsingEnabled = false;
                return;
			}
			
            if (this.DisablePrompt)
                return;

            base.OnSyntaxEditorKeyTyped(syntaxEditor, e);

            if (GlobalMethods.NonEditingKey(e))
                return;

            // The token left of the caret is the one containing the character just typed.
            IToken currToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - 1);

            //for handling of parenthesis auto-completion
            char keyChar = e.KeyChar;
            if (keyChar == '(' || keyChar == ')')
            {
                AddReplaceParen(syntaxEditor, e.KeyChar);
            }

            switch (currToken.ID)
            {
                case (int)Tokens.Identifier:
                    ShowIntelliPromptMemberList(syntaxEditor);
                    break;
                case (int)Tokens.OpenParenthesis:
                    // The caret sits just after the typed '(', which is the position
                    // ShowParameterInfoCore expects, with a script word before it.
                    if (syntaxEditor.Caret.Offset > 1 && e.KeyChar == '(')
                        ShowParameterInfoCore(syntaxEditor, syntaxEditor.Caret.Offset);
                    break;
                // A typed ')' closes an inner call, so the backward scan re-finds the call that
                // still encloses the caret.
                case (int)Tokens.CloseParenthesis:
                    if (syntaxEditor.Caret.Offset > 1)
                        ShowIntelliPromptParameterInfo(syntaxEditor);
                    break;
                // Punctuation such as a comma reopens parameter info only when it is hidden, so an
                // open popup is not rebuilt on every separator.
                case (int)Tokens.Punctuation:
                    if (!syntaxEditor.IntelliPrompt.ParameterInfo.Visible && syntaxEditor.Caret.Offset > 1)
                        ShowIntelliPromptParameterInfo(syntaxEditor);
                    break;
				// The text stream starts at the typed token. When no end token follows it, a line
				// break is inserted before the caret and the closing line after it, and any
				// visible member list is aborted.
				case UnverifiedPerlStartTokenId:
					// find next matching token
					bool redundEnd = syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset - 1).GoToNextMatchingToken(currToken, UnverifiedPerlEndTokenId);

					if (!redundEnd)
					{
						syntaxEditor.SelectedView.InsertSurroundingText(DocumentModificationType.Default, "\r\n", "\r\nEnd Unverified");
						if (syntaxEditor.IntelliPrompt.MemberList.Visible)
							syntaxEditor.IntelliPrompt.MemberList.Abort();
					}
                    break;
            }
        }

        /// <summary>
        /// Applies the same settings gates as key typing. Only the auto-replace trigger reaches the
        /// base class, the member-list trigger opens the list directly, and other trigger keys do
        /// nothing.
        /// </summary>
        protected override void OnSyntaxEditorTriggerActivated(SyntaxEditor syntaxEditor, TriggerEventArgs e)
        {
            LoadSettings();

			if (this.DisablePromptAndHighlight)
			{
                syntaxEditor.Document.LexicalParsingEnabled = false;
				return;
			}
			
            if (this.DisablePrompt)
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
            // Need to update display whether or not a function is shown in tooltip
            if (UpdateParameterInfoSelectedText(syntaxEditor))
                syntaxEditor.IntelliPrompt.ParameterInfo.MeasureAndResize(syntaxEditor.IntelliPrompt.ParameterInfo.Bounds.Location);
        }

        protected override void OnSyntaxEditorIntelliPromptParameterInfoParameterIndexChanged(SyntaxEditor syntaxEditor, EventArgs e)
        {
            // Need to update display whether or not a function is shown in tooltip
            if (UpdateParameterInfoSelectedText(syntaxEditor))
                syntaxEditor.IntelliPrompt.ParameterInfo.MeasureAndResize(syntaxEditor.IntelliPrompt.ParameterInfo.Bounds.Location);
        }

        /// <summary>
        /// Does nothing when there is no token or a tip was already set; a null from GetQuickInfo
        /// leaves ToolTipText null.
        /// </summary>
        protected override void OnSyntaxEditorViewMouseHover(SyntaxEditor syntaxEditor, EditorViewMouseEventArgs e)
        {
            if (e.HitTestResult.Token == null || e.ToolTipText != null)
                return;

            int iOffset = e.HitTestResult.Token.StartOffset;
            e.ToolTipText = GetQuickInfo(syntaxEditor, ref iOffset);
        }
        
        /// <summary>
        /// Called after the character is already in the text. A ')' typed in front of an existing
        /// ')' removes both characters with Backspace and Delete and reinserts one ')' before the
        /// caret, so typing over the auto-inserted ')' leaves a single paren. A '(' is paired with
        /// a ')' placed after the caret unless the token checked one past the caret is already ')'.
        /// </summary>
        private void AddReplaceParen(SyntaxEditor syntaxEditor, char c)
        {
            if (c == ')' && syntaxEditor.Document.GetTokenText(syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset)).Equals(")"))
            {
                syntaxEditor.SelectedView.Backspace();
                syntaxEditor.SelectedView.Delete();
                syntaxEditor.SelectedView.InsertSurroundingText(")", "");
            }
            else if (c == '(' && !syntaxEditor.Document.GetTokenText(syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset + 1)).Equals(")"))
            {
                syntaxEditor.SelectedView.InsertSurroundingText("", ")");
            }

        }

        /// <summary>
        /// Expects iOffset just after a '('. It clears the popup, checks that the two tokens before
        /// iOffset are '(' and a script word, and then looks up the enclosing function. The valid
        /// text range runs from iOffset to just past the matching ')', or to one past the line end
        /// when no match is found.
        /// </summary>
        private bool ShowParameterInfoCore(SyntaxEditor syntaxEditor, int iOffset)
        {
            IntelliPromptParameterInfo paramInfo = syntaxEditor.IntelliPrompt.ParameterInfo;
            // The previous overload index and function name are captured before the reset, so the
            // overload can be restored below.
            int nOldParamIndex = paramInfo.SelectedIndex;
            string prevFuncName = paramInfo.Context as string;
            paramInfo.Hide();
            paramInfo.Info.Clear();
            paramInfo.SelectedIndex = 0;

            TextStream stream = syntaxEditor.Document.GetTextStream(iOffset);
            if (!stream.IsAtTokenStart)
                stream.GoToCurrentTokenStart();
            stream.GoToPreviousToken();
            if (stream.Token.ID != (int)Tokens.OpenParenthesis)
                return false;
            stream.GoToPreviousToken();
            if (stream.Token.ID != (int)Tokens.DgScriptWord)
                return false;

            IToken currFunction = GetContainingFunction(syntaxEditor, iOffset);
            if (currFunction != null)
            {
                string strFunctionName = syntaxEditor.Document.GetTokenText(currFunction);

                stream.Offset = iOffset - 1;
                TextRange trange;
                if (stream.GoToNextMatchingToken(stream.Token, (int)Tokens.CloseParenthesis))
                {
                    trange = new TextRange(iOffset, stream.Offset + 1);
                }
                else
                {
                    int iCurrentLine = syntaxEditor.Document.Lines.IndexOf(iOffset);
                    trange = new TextRange(iOffset, Math.Max(iOffset, syntaxEditor.Document.Lines[iCurrentLine].EndOffset) + 1);
                }
                paramInfo.ValidTextRange = trange;
                paramInfo.CloseDelimiterCharacter = ')';

                DataRow row = CGlobalVariables.Singleton.LanguageResources.DataGeneratorScriptFunctionInfo.Rows.Find(strFunctionName);

                // Column 2 holds the overload strings, which become the popup entries.
                paramInfo.Info.AddRange(row.Field<string[]>(2));
                paramInfo.Context = strFunctionName;
                // The old overload index is restored only when the same function is shown again;
                // otherwise the popup starts at overload 0.
                if (strFunctionName == prevFuncName)
                    paramInfo.SelectedIndex = nOldParamIndex;
                paramInfo.UpdateParameterIndex();
                paramInfo.HideOnParentFormDeactivate = true;
                paramInfo.Show(iOffset);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Walks back over '(' tokens, but not before the last PerlDirectiveEnd token. A '(' not
        /// preceded by a script word clears the result and the walk continues. It stops at a
        /// script-word call whose matching ')' is missing, or whose span from '(' to ')' contains
        /// iOffset.
        /// </summary>
        private IToken GetContainingFunction(SyntaxEditor syntaxEditor, int iOffset)
        {
            IToken function = null;
            TextStream stream = syntaxEditor.Document.GetTextStream(iOffset);
            // With no PerlDirectiveEnd before iOffset, the walk may go back to offset 0.
            int iScriptStart = 0;
            if (stream.GoToPreviousTokenWithID((int)Tokens.PerlDirectiveEnd))
                iScriptStart = stream.Offset;
            stream = syntaxEditor.Document.GetTextStream(iOffset);
            if (!stream.IsAtTokenStart)
                stream.GoToCurrentTokenStart();

            while (stream.GoToPreviousTokenWithID((int)Tokens.OpenParenthesis) && stream.Offset > iScriptStart)
            {
                IToken startParen = stream.Token;
                function = stream.ReadTokenReverse();
                if (function.ID != (int)Tokens.DgScriptWord)
                    function = null;
                else if(!stream.GoToNextMatchingToken(startParen, (int)Tokens.CloseParenthesis) || (startParen.StartOffset <= iOffset && iOffset <= stream.Offset))
                    break;
            }
            return function;
        }

        /// <summary>
        /// A script word found in the function table yields its column 1 description. An identifier
        /// found in the variable table, checked only once that table is loaded, yields "Type: "
        /// plus its type name. Only on a hit is offset moved to the token start; otherwise offset
        /// is left as it was and null is returned.
        /// </summary>
        private string GetQuickInfo(SyntaxEditor syntaxEditor, ref int offset)
        {
            TextStream stream = syntaxEditor.Document.GetTextStream(offset);
            if (!stream.IsAtTokenStart)
                stream.GoToCurrentTokenStart();
            switch (stream.Token.ID)
            {
                case (int)Tokens.DgScriptWord:
                    DataRow row = CGlobalVariables.Singleton.LanguageResources.DataGeneratorScriptFunctionInfo.Rows.Find(stream.TokenText);
                    if (row != null)
                    {
                        offset = stream.Offset;
                        return row.Field<string>(1);
                    }
                    break;
                case (int)Tokens.Identifier:
                    if(CGlobalVariables.Singleton.LanguageAuthoringVariables.IsCompleted)
                    {
                        row = CGlobalVariables.Singleton.LanguageAuthoringVariables.VariableInfo.Rows.Find(stream.TokenText);
                        if (row != null)
                        {
                            offset = stream.Offset;
                            return "Type: " + EIlQuickInfoType.EnumToString(row.Field<EIlQuickInfoType.Enum>(1));
                        }
                    }
                    break;
            }
            return null;
        }

        /// <summary>
        /// Column 3 holds, per overload, one text for each parameter. Starting at the selected
        /// overload, the loop moves forward to the first overload with more parameters than
        /// ParameterIndex. Example: ParameterIndex 2, overloads with 2 and 3 parameters, selected
        /// 0: i becomes 1 and entry 1 shows aParams[1][2]. Returns false when no overload has
        /// enough parameters.
        /// </summary>
        private bool UpdateParameterInfoSelectedText(SyntaxEditor syntaxEditor)
        {
            if (m_bUpdatingParamInfo)
                return false;

            IntelliPromptParameterInfo paramInfo = syntaxEditor.IntelliPrompt.ParameterInfo;
            if (paramInfo.Visible)
            {
                DataRow row = CGlobalVariables.Singleton.LanguageResources.DataGeneratorScriptFunctionInfo.Rows.Find(paramInfo.Context);

                if(row != null)
                {
                    string[][] aParams = row.Field<string[][]>(3);

                    if (paramInfo.SelectedIndex < aParams.Length)
                    {
                        int i;
                        //go through already defined parameters
                        //notice that aParams is an array of array
                        //i is checked with the first array as its size and incremented to the next array when aParams[i].Length> paramInfo.ParameterIndex is not satisfied
                        for (i = paramInfo.SelectedIndex; i < aParams.Length && aParams[i].Length <= paramInfo.ParameterIndex; i++)
                            continue;

                        if (i == aParams.Length)
                            return false;

                        m_bUpdatingParamInfo = true;
                        paramInfo.SelectedIndex = i;
                        m_bUpdatingParamInfo = false;

                        // The overload's signature string in Info is overwritten with the
                        // parameter text and stays that way until ShowParameterInfoCore refills
                        // Info.
                        paramInfo.Info[i] = aParams[i][paramInfo.ParameterIndex];
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
