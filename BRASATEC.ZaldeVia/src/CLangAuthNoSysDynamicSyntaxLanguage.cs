/*
 * Adds IntelliPrompt member lists, parameter info, quick info and hover tips to a SyntaxEditor
 * language whose function names lex as DgScriptWord tokens. Both constructors build
 * m_oDgFunctionInfo, a table of six functions keyed by name, which every later lookup reads by
 * column index. Each typed key first goes to the base class, then may auto-pair parentheses, then
 * opens a popup chosen by the token before the caret. Parameter info walks back to the open
 * parenthesis of the enclosing call, checks that a function name precedes it, and fills the popup
 * with that function's overloads. Quick info and hover tips share GetQuickInfo, which resolves
 * function names from the table and identifiers from the global variable info.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;
using BRASATEC.ZaldeVia.Data;
using EIlQuickInfoType = BRASATEC.ZaldeVia.EIlQuickInfoType;
namespace BRASATEC.ZaldeVia
{
	public class CLangAuthNoSysDynamicSyntaxLanguage : DynamicOutliningSyntaxLanguage
	{
		#region Public Enumerations

		/// <summary>
		/// Token IDs the lexer reports; every token.ID comparison in this class casts one of these
		/// members, e.g. (int)Tokens.OpenParenthesis is 503.
		/// </summary>
		public enum Tokens 
		{
			Whitespace				= 501, 
			LineTerminator			= 502, 
			OpenParenthesis			= 503, 
			CloseParenthesis		= 504, 
			Punctuation				= 505, 
			DgScriptWord			= 506, 
			Identifier				= 507, 
			RealNumber				= 508, 
			IntegerNumber			= 509, 
			StringStart				= 510, 
			StringEnd				= 511, 
			StringEscapedCharacter	= 512, 
			StringDefault			= 513,
		};

		#endregion

		#region Public Members

		/// <summary>
		/// Both constructors load the function table, so m_oDgFunctionInfo is set before any
		/// IntelliPrompt handler can use it.
		/// </summary>
		public CLangAuthNoSysDynamicSyntaxLanguage()
		{
			LoadDgFunctionInfo();
		}

		public CLangAuthNoSysDynamicSyntaxLanguage( string key, bool secure )
            : base( key, secure )
		{
			LoadDgFunctionInfo();
		}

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

		/// <summary>
		/// Leaves outliningKey and tokenAction as they were passed in, so tokens add no outlining
		/// nodes here.
		/// </summary>
		public override void GetTokenOutliningAction(TokenStream tokenStream, ref string outliningKey, ref OutliningNodeAction tokenAction)
		{
		}

		/// <summary>
		/// Always returns true, even when no items were found and the list stays hidden.
		/// </summary>
		public override bool ShowIntelliPromptMemberList(SyntaxEditor syntaxEditor)
		{
            var items = new List<IntelliPromptMemberListItem>( 6 );
            // The token just left of the caret is the word being typed; its text filters local
            // variables and its span anchors the list.
            IToken previousToken = syntaxEditor.Document.Tokens.GetTokenAtOffset( syntaxEditor.Caret.Offset - 1 );
            IntelliPromptMemberList list = syntaxEditor.IntelliPrompt.MemberList;
            string previousTokenText = syntaxEditor.Document.GetTokenText( previousToken );

            // Variables are offered only once the authoring variable info has finished loading;
            // before that the list is left empty.
            if( CGlobalVariables.Singleton.LanguageAuthoringVariables.IsCompleted )
            {
                // local variables
                items.AddRange( CDynamicLanguageResources.FindAllRowsWithAll( CGlobalVariables.Singleton.LanguageAuthoringVariables.VariableInfo, previousTokenText ).Select( d => new IntelliPromptMemberListItem( d.Field<string>( 0 ), 54, "Type: " + EIlQuickInfoType.EnumToString( d.Field<EIlQuickInfoType.Enum>( 1 ) ), d.Field<string>( 0 ), null ) ).ToArray() );

                // merged variables
                // get active respondents first
                // only load variable file if necessary because it throws an exception when not in edit mode, and may not exist
                var activeResp = RespondentsDataTable.ActiveRespondentsDataTable;
                // Records whether this method opened its own respondents table, so only that copy
                // is disposed and the shared active table stays open.
                bool dispose = false;
                if( activeResp == null )
                {
                    activeResp = new RespondentsDataTable();
                    activeResp.Open( RespondentsDataTable.GetDataTableFileName(), true, false );
                    dispose = true;
                }
                {
                    // Merged and segment variable names are added unfiltered; only the local
                    // variables above are matched against the typed text.
                    items.AddRange( activeResp.MergedVariableNames.Select( mergedVar => new IntelliPromptMemberListItem( mergedVar, 54 ) ) );
                    items.AddRange( activeResp.SegmentVariableNames.Select( s => new IntelliPromptMemberListItem( s, 54 ) ) );
                    if( dispose )
                    {
                        activeResp.Dispose();
                    }
                }
            }

            // Closes any open list before its settings and items are rebuilt.
            list.Abort();
            list.ResetAllowedCharacters();
            list.AllowedCharacters.Add( ',' );
            list.AllowedCharacters.Add( '(' );
            list.AllowedCharacters.Add( ')' );
            list.AllowedCharacters.Add( ' ' );

			list.RequiresExactMatch	= false;
			list.ImageList			= SyntaxEditor.ReflectionImageList;

            list.Clear();
            list.AddRange( items.ToArray() );

            // An empty list is not shown, and the span of the typed token is what a chosen item
            // completes.
            if (list.Count > 0)
            {
                list.Show(previousToken.StartOffset, previousToken.Length);
            }

			return true;
		}

		/// <summary>
		/// Searches back from the current token start, at most 500 characters, for an unmatched
		/// open parenthesis. A close parenthesis makes the stream jump to its matching open one, so
		/// calls that are already closed are skipped. In "Value(Decimal(1,2,3), |" the reverse read
		/// meets Decimal's ")", jumps to its "(", and then stops on Value's "(".
		/// </summary>
		public override bool ShowIntelliPromptParameterInfo(SyntaxEditor syntaxEditor)
		{
			int startOffset	= Math.Max(0, syntaxEditor.Caret.Offset - 500);
			int parenOffset	= -1;

			TextStream textStream = syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset);
			textStream.GoToCurrentTokenStart();

			bool foundOpenParen = false;
			while (textStream.Offset > startOffset && !foundOpenParen)
			{
				IToken token	= textStream.ReadTokenReverse();
				int tokenID		= token.ID;
				if (tokenID == (int)Tokens.OpenParenthesis)
				{
					// EndOffset is the position just after "(", which is where
					// ShowParameterInfoCore expects to start.
					parenOffset	= token.EndOffset;
					foundOpenParen = true;
				}
				else if (tokenID == (int)Tokens.CloseParenthesis)
				{
					textStream.GoToPreviousMatchingToken(token, (int)Tokens.OpenParenthesis);
				}

			}

			// With no open parenthesis inside the window, no popup is shown.
			return (parenOffset != -1) ? ShowParameterInfoCore(syntaxEditor, parenOffset) : false;
		}

		public override bool ShowIntelliPromptQuickInfo(SyntaxEditor syntaxEditor)
		{
			// Get quick info for the current location
			int offset	= syntaxEditor.Caret.Offset;
			string info	= this.GetQuickInfo(syntaxEditor, ref offset);
            // When nothing is found at the caret, the character just before it is tried, which
            // covers a caret placed right after a word.
            if( info == null && offset > 0 )
            {
                //OR, get quick info from the char to the left of the caret
                //(Example: useful if the caret is just after a closing parenthesis ')')
                offset = syntaxEditor.Caret.Offset - 1;
                info = this.GetQuickInfo( syntaxEditor, ref offset );
            }

			// See if something was found
            if( info != null ) 
            {
                syntaxEditor.IntelliPrompt.QuickInfo.Show( offset, info );
				return true;			
			}

			// Do default behavior
			return false;
		}
		#endregion

		#region Private Members

		protected override void OnSyntaxEditorKeyTyped(SyntaxEditor syntaxEditor, KeyTypedEventArgs e)
		{
			// Call base class event to process any triggers and intelli prompt tips first
			base.OnSyntaxEditorKeyTyped(syntaxEditor, e);
            // Keys that do not edit text open no popup.
            if( GlobalMethods.NonEditingKey( e ) )
            {
                return;
            }

            IToken previousToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - 1);
            char key = e.KeyChar;
            if( key == '(' || key == ')' )
            {
                AddReplaceParen(syntaxEditor, e.KeyChar);
            }
                
            // The typed character is already in the document, so the token before the caret
            // usually contains it; typing "(" therefore lands in the OpenParenthesis case.
            switch( previousToken.ID )
            {
                case ((int)Tokens.Identifier):
					ShowIntelliPromptMemberList(syntaxEditor);
                    break;
                case ((int)Tokens.OpenParenthesis):
                    // The caret offset must exceed 1, which leaves room for a function name before
                    // the "(".
                    if( e.KeyChar == '(' && syntaxEditor.Caret.Offset > 1 )
                    {
						ShowParameterInfoCore( syntaxEditor, syntaxEditor.Caret.Offset );
                    }
                    break;
                case ((int)Tokens.CloseParenthesis):
                    // After a close parenthesis the search restarts, so the popup moves to the
                    // outer call once an inner call is closed.
                    if( syntaxEditor.Caret.Offset > 1 )
                    {
                        ShowIntelliPromptParameterInfo( syntaxEditor );
                    }
                    break;
                case ((int)Tokens.Punctuation):
                    // Punctuation opens parameter info only when it is hidden, so an open popup
                    // keeps its selected overload.
                    if( !syntaxEditor.IntelliPrompt.ParameterInfo.Visible && syntaxEditor.Caret.Offset > 1 )
                    {
                        ShowIntelliPromptParameterInfo( syntaxEditor );
                    }
                    break;
            }
		}

		protected override void OnSyntaxEditorTriggerActivated(SyntaxEditor syntaxEditor, TriggerEventArgs e)
		{
			// Trigger keys other than these two are ignored, and the base handler runs only for
			// auto-replace.
			switch (e.Trigger.Key)
			{
				case("AutoReplaceTrigger"):
					base.OnSyntaxEditorTriggerActivated(syntaxEditor, e);
					break;

				case("MemberListTrigger"):
					this.ShowIntelliPromptMemberList(syntaxEditor);
					break;
			}
		}

		protected override void OnSyntaxEditorIntelliPromptParameterInfoSelectedIndexChanged(SyntaxEditor syntaxEditor, System.EventArgs e)
		{
			// The popup is resized at its current location only when the text for the selected
			// overload has changed.
			if( this.UpdateParameterInfoSelectedText(syntaxEditor) )
			{
				syntaxEditor.IntelliPrompt.ParameterInfo.MeasureAndResize(syntaxEditor.IntelliPrompt.ParameterInfo.Bounds.Location);}
		}

		protected override void OnSyntaxEditorIntelliPromptParameterInfoParameterIndexChanged(SyntaxEditor syntaxEditor, System.EventArgs e)
		{
			// Update the info and show it
			if( this.UpdateParameterInfoSelectedText(syntaxEditor) )
			{
				syntaxEditor.IntelliPrompt.ParameterInfo.MeasureAndResize(syntaxEditor.IntelliPrompt.ParameterInfo.Bounds.Location);}
		}

		protected override void OnSyntaxEditorViewMouseHover(SyntaxEditor syntaxEditor, EditorViewMouseEventArgs e)
		{
			// A tooltip text already supplied by another handler is left as it is.
			if (e.HitTestResult.Token != null && e.ToolTipText == null)
			{
				int offset = e.HitTestResult.Token.StartOffset;
				e.ToolTipText = this.GetQuickInfo(syntaxEditor, ref offset);
			}
		}

        /// <summary>
        /// Typing ")" right before an existing ")" overtypes it: the typed and existing characters
        /// are removed and one ")" is put back before the caret. Typing "(" adds a ")" after the
        /// caret unless the token one past the caret is already ")".
        /// </summary>
        private void AddReplaceParen(SyntaxEditor syntaxEditor, char c)
        {
            if( c == ')' && syntaxEditor.Document.GetTokenText( syntaxEditor.Document.Tokens.GetTokenAtOffset( syntaxEditor.Caret.Offset ) ).Equals( ")" ) )
            {
                syntaxEditor.SelectedView.Backspace();
                syntaxEditor.SelectedView.Delete();
                syntaxEditor.SelectedView.InsertSurroundingText( ")", "" );
                return;
            }
            else if( c == '(' && !syntaxEditor.Document.GetTokenText( syntaxEditor.Document.Tokens.GetTokenAtOffset( syntaxEditor.Caret.Offset + 1 ) ).Equals( ")" ) )
            {
                syntaxEditor.SelectedView.InsertSurroundingText( "", ")" );
            } 
        }

        /// <summary>
        /// iOffset must be the position just after "(", and the token before that "(" must be a
        /// DgScriptWord; otherwise false is returned and the popup is left hidden and empty. The
        /// previous index and context are saved first, so a popup reopened for the same function
        /// keeps its selected overload.
        /// </summary>
        private bool ShowParameterInfoCore( SyntaxEditor syntaxEditor, int iOffset )
        {
            IntelliPromptParameterInfo parameterInfo	= syntaxEditor.IntelliPrompt.ParameterInfo;
            int oldIndex = parameterInfo.SelectedIndex;
            string context = parameterInfo.Context as string;

            parameterInfo.Hide();
            parameterInfo.Info.Clear();
            parameterInfo.SelectedIndex = 0;

            TextStream textStream = syntaxEditor.Document.GetTextStream( iOffset );
            if( !textStream.IsAtTokenStart )
            {
                textStream.GoToCurrentTokenStart();
            }
            textStream.GoToPreviousToken();
            if( textStream.Token.ID != (int)Tokens.OpenParenthesis ) return false;

            textStream.GoToPreviousToken();
            if( textStream.Token.ID != (int)Tokens.DgScriptWord ) return false;

            // The function name is taken from the enclosing call as GetContainingFunction finds
            // it, not from the token checked just above.
            IToken text = GetContainingFunction( syntaxEditor, iOffset );
            if( text == null ) return false;

            string sFuncName = syntaxEditor.Document.GetTokenText( text );

            // Moves the stream onto the "(" so that its matching ")" can be found. For "Value(x)",
            // iOffset is 6, the stream sits on "(" at 5, the ")" is at 7, and the valid range is 6
            // to 8.
            textStream.Offset = iOffset - 1;

            TextRange validRange;
            if( textStream.GoToNextMatchingToken( textStream.Token, (int)Tokens.CloseParenthesis ) )
            {
                validRange = new TextRange(iOffset, textStream.Offset + 1);
            }
            else
            {
                int iLine = syntaxEditor.Document.Lines.IndexOf( iOffset );
                // With no matching ")", the range runs to the end of the line plus one; Math.Max
                // keeps it from ending before iOffset.
                validRange = new TextRange( iOffset, Math.Max( iOffset, syntaxEditor.Document.Lines[iLine].EndOffset ) + 1 );
            }
			
			parameterInfo.ValidTextRange		= validRange;
			parameterInfo.CloseDelimiterCharacter = ')'; 

			// Rows.Find uses the function-name primary key, and column 2 holds the member-info
			// strings, one for each overload.
			var row = m_oDgFunctionInfo.Rows.Find( sFuncName );
			parameterInfo.Info.AddRange( row.Field<string[]>( 2 ) );
            parameterInfo.Context = sFuncName;

            if( sFuncName == context )
            {
                parameterInfo.SelectedIndex = oldIndex;
            }
            parameterInfo.UpdateParameterIndex();
            parameterInfo.HideOnParentFormDeactivate = true;
			parameterInfo.Show(iOffset);

            return true;
        }

        /// <summary>
        /// Steps back through earlier open parentheses and tests the token before each one. A token
        /// that is not a DgScriptWord clears the result and the search goes on. The loop stops on a
        /// DgScriptWord whose "(" is unclosed, or whose span from "(" to ")" contains iOffset.
        /// </summary>
        private IToken GetContainingFunction(SyntaxEditor syntaxEditor, int iOffset)
        {
            IToken function = null;

			TextStream textStream = syntaxEditor.Document.GetTextStream( iOffset );
			if( !textStream.IsAtTokenStart )
			{
				textStream.GoToCurrentTokenStart();
			}

			while( textStream.GoToPreviousTokenWithID( (int)Tokens.OpenParenthesis ) && textStream.Offset > 0 )
			{
				IToken parenToken = textStream.Token;
				function = textStream.ReadTokenReverse();
				if( function.ID != (int)Tokens.DgScriptWord)
				{
					function = null;
				}
				else if( !textStream.GoToNextMatchingToken( parenToken, (int)Tokens.CloseParenthesis ) ||
					( parenToken.StartOffset <= iOffset && iOffset <= textStream.Offset ) )
				{
					break;
				}
			}
            return function;            
        }

        /// <summary>
        /// On a hit, offset is moved to the start of the token so the popup is anchored there. On a
        /// miss, offset keeps its value and null is returned.
        /// </summary>
        private string GetQuickInfo( SyntaxEditor syntaxEditor, ref int offset )
        {
            TextStream textStream	= syntaxEditor.Document.GetTextStream(offset);
			if (!textStream.IsAtTokenStart)
				textStream.GoToCurrentTokenStart();
			
			switch (textStream.Token.ID)
			{
				case ((int)Tokens.DgScriptWord):
					// row is declared in this case and assigned again in the next one, because
					// both switch sections share one scope.
					DataRow row = m_oDgFunctionInfo.Rows.Find( textStream.TokenText );
					if (row != null)
					{
						offset = textStream.Offset;
						return row.Field<string>( 1 );
					}
					break;

				case ((int)Tokens.Identifier):
                    // An identifier gets quick info only if the variable info has finished loading
                    // and holds a row keyed by the identifier's text.
                    if( CGlobalVariables.Singleton.LanguageAuthoringVariables.IsCompleted &&
                        ( row = CGlobalVariables.Singleton.LanguageAuthoringVariables.VariableInfo.Rows.Find( textStream.TokenText ) ) != null )
                    {
                        offset = textStream.Offset;
                        return "Type: " + EIlQuickInfoType.EnumToString( row.Field<EIlQuickInfoType.Enum>( 1 ) );
					}
					break;
			}
			return null;
        }

        /// <summary>
        /// When the selected overload has no parameter at ParameterIndex, the first later overload
        /// that has one is selected instead. With overloads of 1 and 3 parameters, overload 0
        /// selected and ParameterIndex 2, overload 1 is chosen and its text becomes
        /// paramListInfo[1][2]. Each function loaded here has one overload, so a parameter index
        /// past its count returns false and the text is left unchanged.
        /// </summary>
        private bool UpdateParameterInfoSelectedText( SyntaxEditor syntaxEditor )
        {
            if (m_bUpdatingParamInfo)
                return false;
            IntelliPromptParameterInfo	paramInfo = syntaxEditor.IntelliPrompt.ParameterInfo;
            if (paramInfo.Visible == true)
            {
	            DataRow row = m_oDgFunctionInfo.Rows.Find( paramInfo.Context );

                if (row != null)
                {
					string[][] paramListInfo = row.Field<string[][]>( 3 );

                    if (paramInfo.SelectedIndex < paramListInfo.Length)
                    {
                        int newIndex = paramInfo.SelectedIndex;

                        while (newIndex < paramListInfo.Length && paramListInfo[newIndex].Length <= paramInfo.ParameterIndex)
                        {
                            newIndex++;
                        }
                        if (newIndex == paramListInfo.Length)
                        {
                            return false; // no changes necessary
                        }

                        // The flag is set while SelectedIndex changes, so a change event raised by
                        // that assignment returns at the guard above without re-entering the
                        // update.
                        m_bUpdatingParamInfo = true;
                        paramInfo.SelectedIndex = newIndex;
                        m_bUpdatingParamInfo = false;

                        paramInfo.Info[newIndex] = paramListInfo[newIndex][paramInfo.ParameterIndex];
                        return true;
                    }
                }
            }
            return false;
        }

	    /// <summary>
	    /// Column order matters: name, quick info, member info and parameter info are read
	    /// elsewhere as indexes 0 to 3. The name column is unique and is the primary key, which
	    /// lets Rows.Find look functions up by name.
	    /// </summary>
	    private void LoadDgFunctionInfo()
		{
			// set up the columns for the data table
			var nameColumn			= new DataColumn() { ColumnName = "function-name", DataType = typeof( string ), Unique = true };
			var quickInfoColumn		= new DataColumn( "function-info", typeof( string ) );
			var memberInfoColumn	= new DataColumn( "member-info", typeof( string[] ) );
			var paramInfoColumn		= new DataColumn( "parameter-info", typeof( string[][] ) );

            var functions = new List<CDynamicFunctionDeclaration>(6)
            {
                new CDynamicFunctionDeclaration(
                    "Decimal",
                    "Create a random number between a specified range with a specified number of decimal places.",
                    new CDynamicFunctionOverload(
                        "Create a random number between Num1 and Num2 with number of Decimals.",
                        "Num1", "a number",
                        "Num2", "a number",
                        "Decimals", "number of decimal places in the return value.")),
                new CDynamicFunctionDeclaration(
                    "Ignore",
                    "Do not answer this field unless it is required.",
                    new CDynamicFunctionOverload( "Do not answer this field unless it is required." ) ),
                new CDynamicFunctionDeclaration(
                    "Mask",
                    "Create random input based on a specified mask format.",
                    new CDynamicFunctionOverload(
                        "Create random input based on a specified Pattern format.",
                        "Pattern", "a formatting mask.<br/>" +
                            "<strong>#</strong>  Any number<br/>" +
                            "<strong>U</strong>  Any upper case letter<br/>" +
                            "<strong>L</strong>  Any lower case letter<br/>" +
                            "<strong>A</strong>  Any letter<br/>" +
                            "<strong>?</strong>  Any letter or number<br/>" +
                            "<strong>*</strong>  Anything<br/>" +
                            "<strong>\\</strong>  Escape character, used to escape any of the previous formatting characters.")),
                new CDynamicFunctionDeclaration(
                    "Regex",
                    "Create random input that matches a specified regular expression.",
                    new CDynamicFunctionOverload(
                        "Create a random input that matches a Pattern.",
                        "Pattern", "a regular expression.")),
                new CDynamicFunctionDeclaration(
                    "Stop",
                    "Halt data generation for this respondent.",
                    new CDynamicFunctionOverload( "Halt data generation for this respondent when this field is encountered." ) ),
                new CDynamicFunctionDeclaration(
                    "Value",
                    "Copy the answer given from another field.",
                    new CDynamicFunctionOverload(
                        "Copy the answer given from another Field.",
                        "Field", "field name to duplicate the answer." ) ),
            };

            m_oDgFunctionInfo = new DataTable();
			m_oDgFunctionInfo.Columns.AddRange( new DataColumn[] { nameColumn, quickInfoColumn, memberInfoColumn, paramInfoColumn } );
			m_oDgFunctionInfo.PrimaryKey = new DataColumn[] { nameColumn };

            m_oDgFunctionInfo.BeginInit();
            foreach( CDynamicFunctionDeclaration fnDecl in functions )
            {
                // LoadDataRow with true looks the key up first, so a repeated function name
                // updates the existing row instead of adding a second one.
                m_oDgFunctionInfo.LoadDataRow( new object[] { fnDecl.Name, fnDecl.QuickInfo, fnDecl.GetMemberListInfo(), fnDecl.GetParameterListInfo() }, true );
            }
            m_oDgFunctionInfo.EndInit();

            m_oDgFunctionInfo.AcceptChanges();
        }

        /// <summary>
        /// Built by the constructors and only read after that.
        /// </summary>
        DataTable m_oDgFunctionInfo;
        /// <summary>
        /// Re-entry guard used only by UpdateParameterInfoSelectedText.
        /// </summary>
        bool m_bUpdatingParamInfo;
        #endregion
    }
}
