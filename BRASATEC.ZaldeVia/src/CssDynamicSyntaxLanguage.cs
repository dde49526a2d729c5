/*
 * Provides CSS editing support for an ActiproSoftware SyntaxEditor on top of a dynamic outlining
 * language. Each constructor first builds an in-memory table of CSS property names and their
 * keyword values. ShowIntelliPromptMemberList reads that table to suggest property names and
 * values. GetTokenOutliningAction and SetOutliningNodeCollapsedText mark property blocks and
 * comments as foldable regions. On every typed key, OnSyntaxEditorKeyTyped reloads the prompt
 * settings and may stop there. Otherwise it auto-pairs braces and parentheses, re-indents after a
 * newline typed behind "{", offers "[% %]" snippets and hands word tokens on to
 * ShowIntelliPromptMemberList.
 */
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;
using CoUtilGraphLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;

namespace BRASATEC.ZaldeVia {
	public class CssDynamicSyntaxLanguage : DynamicOutliningSyntaxLanguage {
		/// <summary>
		/// Table with a unique, primary-key "key" column of property names and a "values" column of
		/// String[] keyword lists. LoadCSSPropertyInfo fills it, and ShowIntelliPromptMemberList
		/// queries it through CDynamicLanguageResources.FindAllRowsWithAll.
		/// </summary>
		private DataTable m_oCSSInfo;
		private const String m_strSection = "TextEditorOptions";
		private const String m_strNoColorPrompt = "DisableColorPrompt";
		private const String m_strNoCSSPrompt = "DisableCSSPrompt";
		/// <summary>
		/// OnSyntaxEditorKeyTyped checks e.KeyData against this set by exact equality. KeyData
		/// carries modifier flags, so a combination such as Shift+Left does not equal Left and is
		/// not caught here.
		/// </summary>
		private HashSet<System.Windows.Forms.Keys> m_oIgnoreKeys = new HashSet<System.Windows.Forms.Keys>() {
			System.Windows.Forms.Keys.Shift, System.Windows.Forms.Keys.ShiftKey, System.Windows.Forms.Keys.Control, System.Windows.Forms.Keys.ControlKey, System.Windows.Forms.Keys.Capital, System.Windows.Forms.Keys.Alt, System.Windows.Forms.Keys.Delete, System.Windows.Forms.Keys.Home, System.Windows.Forms.Keys.End, System.Windows.Forms.Keys.Escape, System.Windows.Forms.Keys.Insert, System.Windows.Forms.Keys.Left, System.Windows.Forms.Keys.Right, System.Windows.Forms.Keys.Up, System.Windows.Forms.Keys.Down, System.Windows.Forms.Keys.Next, System.Windows.Forms.Keys.Prior, System.Windows.Forms.Keys.Back, System.Windows.Forms.Keys.Tab
		};

		/// <summary>
		/// Both constructors build the property table, so it exists before any prompt is requested.
		/// </summary>
		public CssDynamicSyntaxLanguage() {
			LoadCSSPropertyInfo();
		}

		/// <summary>
		/// The key and secure arguments go unchanged to the base dynamic language.
		/// </summary>
		public CssDynamicSyntaxLanguage(String key, bool secure)
			: base(key, secure) {
			LoadCSSPropertyInfo();
		}

		/// <summary>
		/// Called on every typed key, so each keystroke reloads the settings store and sees setting
		/// changes made while the editor is open. The keys are the section name and setting name
		/// joined by a dot. DisablePrompt is read only when DisablePromptANDHighlight is false;
		/// otherwise it keeps whatever value it had before.
		/// </summary>
		private void LoadSettings() {
			CGlobalVariables.Singleton.FormSettings.Load();
			DisablePromptANDHighlight = CGlobalVariables.Singleton.FormSettings.GetSetting("TextEditorOptions.DisableColorPrompt", false);
			if(!DisablePromptANDHighlight) {
				DisablePrompt = CGlobalVariables.Singleton.FormSettings.GetSetting("TextEditorOptions.DisableCSSPrompt", false);
			}
		}

		/// <summary>
		/// When true, OnSyntaxEditorKeyTyped turns off lexical parsing and does nothing else for
		/// that key.
		/// </summary>
		public bool DisablePromptANDHighlight { get; set; }
		/// <summary>
		/// When true, and highlighting is still on, OnSyntaxEditorKeyTyped returns before any base
		/// handling or prompting.
		/// </summary>
		public bool DisablePrompt { get; set; }
		/// <summary>
		/// The switch statements below compare IToken.ID against these values, so they only take
		/// effect where the language definition gives its tokens the same numeric IDs.
		/// </summary>
		public enum Tokens {
			WhitespaceToken = 101,
			LineTerminatorToken = 102,
			IdentifierToken = 103,
			PropertyStartToken = 104,
			PropertyEndToken = 105,
			PropertyWhitespaceToken = 106,
			PropertyLineTerminatorToken = 107,
			PropertyWordToken = 108,
			PropertyDefaultToken = 109,
			ValueStartToken = 110,
			ValueEndToken = 111,
			ValueWhitespaceToken = 112,
			ValueLineTerminatorToken = 113,
			ValueWordToken = 114,
			ValueDefaultToken = 115,
			CommentDefaultToken = 116,
			CommentStartToken = 117,
			CommentEndToken = 118,
			CommentWhitespaceToken = 119,
			CommentLineTerminatorToken = 120,
			CommentWordToken = 121
		}


		/// <summary>
		/// Matches on the string key of the next token, not on its numeric ID. A start token and an
		/// end token that share an outlining key enclose one foldable node. Any other token leaves
		/// both ref parameters as the caller passed them.
		/// </summary>
		public override void GetTokenOutliningAction(ActiproSoftware.SyntaxEditor.TokenStream tokenStream, ref string outliningKey, ref ActiproSoftware.SyntaxEditor.OutliningNodeAction tokenAction) {
			switch(tokenStream.Peek().Key) {
				case "PropertyStartToken":
					outliningKey = "PropertyBlock";
					tokenAction = OutliningNodeAction.Start;
					break;
				case "PropertyEndToken":
					outliningKey = "PropertyBlock";
					tokenAction = OutliningNodeAction.End;
					break;
				case "CommentStartToken":
					outliningKey = "Comment";
					tokenAction = OutliningNodeAction.Start;
					break;
				case "CommentEndToken":
					outliningKey = "Comment";
					tokenAction = OutliningNodeAction.End;
					break;
			}
		}

		/// <summary>
		/// Chooses the text shown for a folded node from the outlining key set above. Nodes without
		/// ParseData, or with another key, keep their default collapsed text.
		/// </summary>
		public override void SetOutliningNodeCollapsedText(ActiproSoftware.SyntaxEditor.OutliningNode node) {
			if(node.ParseData != null) {
				switch(node.ParseData.Key) {
					case "Comment":
						node.CollapsedText = "/**/";
						break;
					case "PropertyBlock":
						node.CollapsedText = "{...}";
						break;
				}
			}
		}


		/// <summary>
		/// Builds a list from the token that ends at the caret and shows it over that token, so
		/// picking an item replaces the typed word. Property words get "name: " completions and
		/// value words get "value;" completions. Snippet items may be appended to either. Every
		/// path returns true.
		/// </summary>
		public override bool ShowIntelliPromptMemberList(SyntaxEditor syntaxEditor) {
			List<IntelliPromptMemberListItem> oItems = new List<IntelliPromptMemberListItem>(2000);
			IToken oToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - 1);
			IntelliPromptMemberList oMemberList = syntaxEditor.IntelliPrompt.MemberList;
			String strText = syntaxEditor.Document.GetTokenText(oToken);

			// Text starting with "#" gets no list at all.
			if(strText.StartsWith("#")) {
				return true;
			}

			int imageIndex = 19;

			switch(oToken.ID) {
				// Each matched row's key becomes an item whose completion appends ": ", so
				// choosing "color" inserts "color: ".
				case (int)Tokens.PropertyWordToken:
					oItems.AddRange(
						CDynamicLanguageResources.FindAllRowsWithAll(m_oCSSInfo, strText)
						.Select(d => new IntelliPromptMemberListItem(
							d.Field<string>(0)
							, imageIndex
							, null
							, d.Field<string>(0) + ": "
							, null
						)).ToArray()
					);
					break;
				case (int)Tokens.ValueWordToken:
					// Looks backwards for the nearest property name, then offers only the first
					// matching row's values. For example, if the lookup yields the "color" row,
					// the items are its 17 colour names, each inserted with a trailing ";".
					String strPrevProperty = GetPrevProperty(syntaxEditor);
					DataRow[] oRows = CDynamicLanguageResources.FindAllRowsWithAll(m_oCSSInfo, strPrevProperty);
					// An unknown property returns without clearing or showing anything, which also
					// skips the snippet items below.
					if(oRows.Length == 0) {
						return true;
					}
					String[] oValues = oRows[0].Field<String[]>(1);
					oItems.AddRange(oValues.Select(str => new IntelliPromptMemberListItem(
						str
						, imageIndex
						, null
						, str + ";"
						, null
					)));
					break;
			}

			// Any of '[', '%' or ']' in the word offers the "[% %]" pair. The pre and post texts
			// are inserted around the caret, so it lands between them.
			if(strText.IndexOfAny("[%]".ToCharArray()) != -1) {
				oItems.Add(new IntelliPromptMemberListItem(
					"[% %]"
					, imageIndex
					, null
					, "[% "
					, " %]"
				)
				);
			}

			// The typed text is searched for inside the two fixed phrases, not the other way
			// round. "perl" or "%]" therefore match, case-insensitively, and an empty token text
			// matches both phrases.
			if("[% Begin Unverified Perl".IndexOf(strText, StringComparison.OrdinalIgnoreCase) != -1 || "End Unverified %]".IndexOf(strText, StringComparison.OrdinalIgnoreCase) != -1) {
				oItems.Add(new IntelliPromptMemberListItem(
					"[% Begin Unverified Perl   End Unverified %]"
					, imageIndex
					, null
					, "[% Begin Unverified Perl\r\n"
					, "\r\nEnd Unverified %]"
				)
				);
			}

			// The list is aborted and cleared first so that a list still open from an earlier
			// keystroke is replaced, not appended to.
			oMemberList.Abort();
			oMemberList.Clear();
			oMemberList.ImageList = SyntaxEditor.ReflectionImageList;
			oMemberList.ResetAllowedCharacters();
			// These characters are added to the allowed set so that typing them, such as the '-'
			// in "background-color", does not close the list.
			oMemberList.AllowedCharacters.Add('-');
			oMemberList.AllowedCharacters.Add(':');
			oMemberList.AllowedCharacters.Add(';');
			oMemberList.AllowedCharacters.Add('%');
			oMemberList.AllowedCharacters.Add('[');
			oMemberList.AllowedCharacters.Add(']');
			oMemberList.AllowedCharacters.Add(' ');
			oMemberList.RequiresExactMatch = false;
			oMemberList.AddRange(oItems.ToArray());

			// The list is shown only when at least one item was gathered.
			if(oMemberList.Count > 0) {
				oMemberList.Show(oToken.StartOffset, oToken.Length);
			}
			return true;
		}

		/// <summary>
		/// Returns the text of the nearest PropertyWordToken before the caret, or "" if there is
		/// none. The search does not stop at block boundaries.
		/// </summary>
		private String GetPrevProperty(SyntaxEditor syntaxEditor) {

			ActiproSoftware.SyntaxEditor.TextStream oPropertyStream = syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset);
			if(!oPropertyStream.GoToPreviousTokenWithID((int)Tokens.PropertyWordToken)) {
				return "";
			}
			return syntaxEditor.Document.GetTokenText(oPropertyStream.ReadToken());
		}

		/// <summary>
		/// Rebuilds the table from scratch. Because "key" is unique and the primary key, adding the
		/// same property name twice would violate the constraint. BeginLoadData and EndLoadData
		/// suspend notifications and constraint checks while the rows are added, and AcceptChanges
		/// marks every row as unchanged.
		/// </summary>
		private void LoadCSSPropertyInfo() {
			m_oCSSInfo = new DataTable();
			var oKeyColumn = new DataColumn {
				ColumnName = "key",
				Unique = true,
				DataType = typeof(String)
			};
			m_oCSSInfo.Columns.Add(oKeyColumn);
			m_oCSSInfo.Columns.Add(new DataColumn("values", typeof(String[])));
			m_oCSSInfo.PrimaryKey = new DataColumn[] { oKeyColumn };

			// The combined arrays are plain concatenations without duplicate removal. "border"
			// gets 17 colours + 10 styles + 3 widths = 30 entries, and "font" gets 13 weights + 3
			// styles + 3 sizes + 3 families = 22 entries, with "normal" listed twice.
			var oColors = new String[] { "aqua", "black", "blue", "fuchsia", "gray", "grey", "green", "lime", "maroon", "navy", "olive", "purple", "red", "silver", "teal", "white", "yellow" };
			//Border style
			var oBorderStyle = new String[] { "none", "hidden", "dotted", "dashed", "solid", "double", "groove", "ridge", "inset", "outset" };
			//Border width
			var oBorderWidth = new String[] { "thin", "medium", "thick" };
			//Border Style and width and color
			var oBorderFamily = oColors.Concat(oBorderStyle.Concat(oBorderWidth)).ToArray();

			//Font Size
			var oFontSize = new String[] { "small", "medium", "large" };
			//Font Family
			var oFontFamily = new String[] { "times", "courier", "arial" };
			//Font style
			var oFontStyle = new String[] { "normal", "italic", "oblique" };
			//Font weight
			var oFontWeight = new String[] { "normal", "bold", "bolder", "lighter", "100", "200", "300", "400", "500", "600", "700", "800", "900" };
			//Font property
			var oFontFamily2 = oFontWeight.Concat(oFontStyle.Concat(oFontSize.Concat(oFontFamily))).ToArray();

			//Background Family
			var oBackgroundURI = new String[] { "url(", "none" };
			var oBackgroundPosition = new String[] { "left", "top", "center", "right", "bottom" };
			var oBackgroundRepeat = new String[] { "repeat", "repeat-x", "repeat-y", "no-repeat" };
			// "background" gets 17 colours + 2 URI entries + 5 positions + 4 repeats = 28 entries.
			var oBackgroundFamily = oColors.Concat(oBackgroundURI.Concat(oBackgroundPosition.Concat(oBackgroundRepeat))).ToArray();

			m_oCSSInfo.BeginLoadData();
			m_oCSSInfo.Rows.Add("background-color", oColors);
			m_oCSSInfo.Rows.Add("background-image", oBackgroundURI);
			m_oCSSInfo.Rows.Add("background-position", oBackgroundPosition);
			m_oCSSInfo.Rows.Add("background-repeat", oBackgroundRepeat);
			m_oCSSInfo.Rows.Add("background", oBackgroundFamily);
			m_oCSSInfo.Rows.Add("border-color", oColors);
			m_oCSSInfo.Rows.Add("border-style", oBorderStyle);
			m_oCSSInfo.Rows.Add("border-width", oBorderWidth);
			m_oCSSInfo.Rows.Add("border", oBorderFamily);
			m_oCSSInfo.Rows.Add("color", oColors);
			m_oCSSInfo.Rows.Add("float", new String[] { "left", "right", "none" });
			m_oCSSInfo.Rows.Add("font-family", oFontFamily);
			m_oCSSInfo.Rows.Add("font-size", oFontSize);
			m_oCSSInfo.Rows.Add("font-style", oFontStyle);
			m_oCSSInfo.Rows.Add("font-weight", oFontWeight);
			m_oCSSInfo.Rows.Add("font", oFontFamily2);
			// Properties with an empty array are still found by the value lookup, but they produce
			// no items, so no list opens unless a snippet matches.
			m_oCSSInfo.Rows.Add("height", new String[] { });
			m_oCSSInfo.Rows.Add("max-height", new String[] { });
			m_oCSSInfo.Rows.Add("min-height", new String[] { });
			m_oCSSInfo.Rows.Add("margin", new String[] { });
			m_oCSSInfo.Rows.Add("margin-bottom", new String[] { });
			m_oCSSInfo.Rows.Add("margin-left", new String[] { });
			m_oCSSInfo.Rows.Add("margin-right", new String[] { });
			m_oCSSInfo.Rows.Add("margin-top", new String[] { });
			m_oCSSInfo.Rows.Add("opacity", new String[] { });
			m_oCSSInfo.Rows.Add("padding", new String[] { });
			m_oCSSInfo.Rows.Add("padding-bottom", new String[] { });
			m_oCSSInfo.Rows.Add("padding-left", new String[] { });
			m_oCSSInfo.Rows.Add("padding-right", new String[] { });
			m_oCSSInfo.Rows.Add("padding-top", new String[] { });
			m_oCSSInfo.Rows.Add("text-align", new String[] { "left", "right", "center", "justify", "inherit" });
			m_oCSSInfo.Rows.Add("text-decoration", new String[] { "none", "underline", "overline", "line-through", "blink" });
			m_oCSSInfo.Rows.Add("width", new String[] { });
			m_oCSSInfo.Rows.Add("max-width", new String[] { });
			m_oCSSInfo.Rows.Add("top", new String[] { });
			m_oCSSInfo.Rows.Add("left", new String[] { });
			m_oCSSInfo.Rows.Add("bottom", new String[] { });
			m_oCSSInfo.Rows.Add("right", new String[] { });
			m_oCSSInfo.Rows.Add("overflow", new String[] { "visible", "hidden", "scroll", "auto", "no-display", "no-content" });
			m_oCSSInfo.Rows.Add("overflow-x", new String[] { "visible", "hidden", "scroll", "auto", "no-display", "no-content" });
			m_oCSSInfo.Rows.Add("overflow-y", new String[] { "visible", "hidden", "scroll", "auto", "no-display", "no-content" });
			m_oCSSInfo.Rows.Add("vertical-align", new String[] { "bottom", "middle", "top" });
			m_oCSSInfo.Rows.Add("visibility", new String[] { "visible", "hidden", "collapse" });
			m_oCSSInfo.Rows.Add("z-index", new String[] { });
			m_oCSSInfo.Rows.Add("position", new String[] { "static", "absolute", "fixed", "relative" });
			m_oCSSInfo.Rows.Add("line-height", new String[] { });
			m_oCSSInfo.EndLoadData();
			m_oCSSInfo.AcceptChanges();
		}

		#region OnSyntaxEditorKeyTyped override and helpers

		/// <summary>
		/// Runs after the typed character is already in the document. Settings are loaded first
		/// because the two disable flags decide whether anything else runs. After that come the
		/// base handling, the ignore-key filter, auto-pairing, re-indenting, the snippet list, and
		/// finally the CSS list for word tokens.
		/// </summary>
		protected override void OnSyntaxEditorKeyTyped(SyntaxEditor syntaxEditor, KeyTypedEventArgs e) {
			LoadSettings();
			if(DisablePromptANDHighlight) {
				// Turning off lexical parsing removes highlighting, and returning here also skips
				// every prompt.
				syntaxEditor.Document.LexicalParsingEnabled = false;
				return;
			};
			if(DisablePrompt) {
				return;
			};
			base.OnSyntaxEditorKeyTyped(syntaxEditor, e);
			// Modifier combinations are matched through their enum text, such as "Z, Control" for
			// Ctrl+Z, so undo and redo do not reopen lists.
			if(m_oIgnoreKeys.Contains(e.KeyData)
				|| e.KeyData.ToString().Equals("ShiftKey, Shift")
				|| e.KeyData.ToString().Equals("ControlKey, Control")
				|| e.KeyData.ToString().Equals("Z, Control")
				|| e.KeyData.ToString().Equals("Y, Control")) {
				return;
			}
			var iSkip = 1;
			// iSkip counts how far back from the caret to look. 1 gives the token just before the
			// caret.
			IToken oToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - iSkip);

			String strText = syntaxEditor.Document.GetTokenText(oToken);
			// Only brace and parenthesis pairing does anything here.
			switch(e.KeyChar) {
				case '"':
					AddReplaceQuotes(syntaxEditor);
					break;
				case '(':
				case ')':
					AddReplaceParen(syntaxEditor, e.KeyChar);
					break;
				case '{':
				case '}':
					AddReplaceCurlyBraces(syntaxEditor, e.KeyChar);
					break;
			}

			int iTabLevel = 0;
			// A token starting with a tab is taken as the indentation run, and its length is the
			// tab level. For example, with "{\n\t\t" before the caret, the tab run has length 2,
			// the token at caret-3 is "\n" and iSkip ends at 4. Without tabs, iSkip becomes 2.
			if(strText.StartsWith("\t")) {
				iTabLevel = strText.Length;
				iSkip += iTabLevel;
				oToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - iSkip++);
				strText = syntaxEditor.Document.GetTokenText(oToken);
			} else {
				iSkip++;
			}

			// With iSkip as traced above, this is the token just before the newline, such as "{".
			var oPreviousToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - iSkip);
			String strPreviousToken = syntaxEditor.Document.GetTokenText(oPreviousToken);

			// Pressing Enter between "{" and the closing "}" clears the new line's indentation. It
			// then puts tabs + one extra tab before the caret and a newline plus the outer tabs
			// after it. With a tab level of 0, "{|}" becomes "{\n\t|\n}".
			if(strText.Equals("\n")) {
				var previousChars = new String[] { "{" };
				String tabs = new String('\t', iTabLevel);
				if(previousChars.Contains(strPreviousToken) && IsNextProperty(syntaxEditor, (int)Tokens.PropertyEndToken)) {
					syntaxEditor.SelectedView.DeleteToLineStart();

					syntaxEditor.SelectedView.InsertSurroundingText(tabs + "\t", "\n" + tabs);
				}
			}
			// A second list, offering only the snippet items, is built from the same token.
			List<IntelliPromptMemberListItem> oItems = new List<IntelliPromptMemberListItem>(2000);
			IntelliPromptMemberList oMemberList = syntaxEditor.IntelliPrompt.MemberList;
			oMemberList.Abort();
			oMemberList.Clear();
			oMemberList.ResetAllowedCharacters();

			int imageIndex = 52;

			if(strText.IndexOfAny("[%]".ToCharArray()) != -1) {
				oItems.Add(new IntelliPromptMemberListItem(
					"[% %]"
					, imageIndex
					, null
					, "[% "
					, " %]"
				)
				);
			}

			// A lone space would match both phrases, since both contain spaces, and would open the
			// list after every space typed.
			if(strText != " ") {
				if("[% Begin Unverified Perl".IndexOf(strText, StringComparison.OrdinalIgnoreCase) != -1 || "End Unverified %]".IndexOf(strText, StringComparison.OrdinalIgnoreCase) != -1) {
					oItems.Add(new IntelliPromptMemberListItem(
						"[% Begin Unverified Perl   End Unverified %]"
						, imageIndex
						, null
						, "[% Begin Unverified Perl\r\n"
						, "\r\nEnd Unverified %]"
					)
					);
				}
			}

			oMemberList.AllowedCharacters.Add('%');
			oMemberList.AllowedCharacters.Add('[');
			oMemberList.AllowedCharacters.Add(']');
			oMemberList.RequiresExactMatch = false;
			oMemberList.AddRange(oItems.ToArray());
			oMemberList.ImageList = SyntaxEditor.ReflectionImageList;
			if(oMemberList.Count > 0) {
				oMemberList.Show(oToken.StartOffset, oToken.Length);
			}

			// For property and value words, ShowIntelliPromptMemberList aborts and clears the list
			// just shown and rebuilds it with CSS items plus the snippets.
			switch(oToken.ID) {
				case (int)Tokens.PropertyWordToken:
				case (int)Tokens.ValueWordToken:
					ShowIntelliPromptMemberList(syntaxEditor);
					break;
			}
		}

		/// <summary>
		/// For a typed '}' that sits right before an existing "}", Backspace removes the typed
		/// brace and Delete removes the existing one. Then one "}" is put back before the caret, so
		/// the caret steps past a single brace. For '{', a "}" is added after the caret unless the
		/// token one past the caret is already "}".
		/// </summary>
		private void AddReplaceCurlyBraces(SyntaxEditor syntaxEditor, char c) {
			if(c == '}' && syntaxEditor.Document.GetTokenText(syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset)).Equals("}")) {
				syntaxEditor.SelectedView.Backspace();
				syntaxEditor.SelectedView.Delete();

				syntaxEditor.SelectedView.InsertSurroundingText("}", "");
				return;
			}
			if(c == '{' && !syntaxEditor.Document.GetTokenText(syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset + 1)).Equals("}")) {
				syntaxEditor.SelectedView.InsertSurroundingText("", "}");
			}

		}

		/// <summary>
		/// Same step-over and auto-close rules as AddReplaceCurlyBraces, applied to parentheses.
		/// </summary>
		private void AddReplaceParen(SyntaxEditor syntaxEditor, char c) {
			if(c == ')' && syntaxEditor.Document.GetTokenText(syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset)).Equals(")")) {
				syntaxEditor.SelectedView.Backspace();
				syntaxEditor.SelectedView.Delete();

				syntaxEditor.SelectedView.InsertSurroundingText(")", "");
				return;
			}
			if(c == '(' && !syntaxEditor.Document.GetTokenText(syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset + 1)).Equals(")")) {
				syntaxEditor.SelectedView.InsertSurroundingText("", ")");
			}

		}

		private void AddReplaceQuotes(SyntaxEditor syntaxEditor) {
		}

		/// <summary>
		/// Starts one character before the caret, skips whitespace tokens and returns true only if
		/// the next non-whitespace token has the given ID. Reaching the end without such a token
		/// returns false.
		/// </summary>
		private bool IsNextProperty(SyntaxEditor syntaxEditor, int tokenType) {
			ActiproSoftware.SyntaxEditor.TextStream oPropertyStream = syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset - 1);
			if(!oPropertyStream.GoToNextNonWhitespaceToken()) {
				return false;
			}
			IToken oToken = oPropertyStream.Token;
			if(oToken == null || tokenType != oToken.ID) {
				return false;
			}
			return true;
		}

		#endregion OnSyntaxEditorKeyTyped override and helpers
	}
}
