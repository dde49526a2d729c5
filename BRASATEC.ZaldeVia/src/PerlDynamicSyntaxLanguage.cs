/*
 * Supplies Perl editing help for a SyntaxEditor document. Each instance builds its own sorted
 * keyword dictionary and a keyed DataTable of Perl built-ins, and combines them with the shared
 * script-function and survey-variable tables chosen by ScriptType. Key and trigger handlers first
 * reload two option flags, then may auto-close braces and parentheses, split an Enter typed
 * between braces, and open a member list or parameter hint based on the token before the caret.
 * Parameter hints go from finding an unmatched '(' to ShowParameterInfoCore and
 * GetContainingFunction, which look up the name and fill the popup; later index-change events pass
 * through UpdateParameterInfoSelectedText, guarded by a re-entry flag. Quick info at the caret and
 * hover text both go through GetQuickInfo.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;

namespace BRASATEC.ZaldeVia
{
	/// <summary>
	/// Perl language service for the SyntaxEditor. It provides outlining, auto-closing brackets,
	/// member lists, parameter hints and hover help drawn from Perl tables and the product's script
	/// function tables.
	/// </summary>
	public class CPerlDynamicSyntaxLanguage : DynamicOutliningSyntaxLanguage
	{
    /// <summary>
    /// Token IDs compared with IToken.ID after a cast to int, so every check in this class only
    /// works when the lexer assigns these same numbers. The values run without gaps from 301 to
    /// 338.
    /// </summary>
    public enum Tokens
    {
      /// <summary>
      /// Whitespace and LineTerminator are kept apart: the Enter-between-braces logic steps over
      /// both but counts only LineTerminator tokens.
      /// </summary>
      Whitespace               = 301,
      LineTerminator           = 302,

      /// <summary>
      /// The bracket pairs are used for matching: a ')' is paired with its '(' when walking
      /// backward, and a '(' with its ')' when finding the end of an argument list.
      /// </summary>
      OpenParenthesis          = 303,
      CloseParenthesis         = 304,
      OpenCurlyBrace           = 305,
      CloseCurlyBrace          = 306,
      OpenSquareBrace          = 307,
      CloseSquareBrace         = 308,

      /// <summary>
      /// ReservedFunction and ScriptWord are the only token kinds accepted as the name in front of
      /// '(' for parameter hints, and the only ones besides Identifier that GetQuickInfo looks up.
      /// </summary>
      ReservedWord             = 309,
      ReservedFunction         = 310,
      ScriptWord               = 311,

      ScalarVariable           = 312,
      ArrayVariable            = 313,
      HashVariable             = 314,

      /// <summary>
      /// Identifier tokens open the member list when typed and are looked up as survey variables
      /// for quick info.
      /// </summary>
      Identifier               = 315,
      /// <summary>
      /// OperatorSymbol tokens whose text is "," can reopen the parameter hint.
      /// </summary>
      OperatorSymbol           = 316,
      Operator                 = 317,
      RealNumber               = 318,
      IntegerNumber            = 319,
      HexIntegerNumber         = 320,

      SingleQuoteStringStart               = 321,
      SingleQuoteStringEnd                 = 322,
      SingleQuoteStringEscapedCharacter    = 323,
      SingleQuoteStringWhitespace          = 324,
      SingleQuoteStringWord                = 325,
      SingleQuoteStringDefault             = 326,

      DoubleQuoteStringStart               = 327,
      DoubleQuoteStringEnd                 = 328,
      DoubleQuoteStringEscapedCharacter    = 329,
      DoubleQuoteStringWhitespace          = 330,
      DoubleQuoteStringWord                = 331,
      DoubleQuoteStringDefault             = 332,
      
      CommentStart             = 333,
      CommentEnd               = 334,
      CommentWhitespace        = 335,
      CommentLineTerminator    = 336,
      CommentWord              = 337,
      CommentDefault           = 338
    };

    /// <summary>
    /// Selects which pair of script function tables the member list, parameter hints and quick info
    /// consult. BRASATEC is the first member and so has the value 0, which is what an unset
    /// ScriptType holds.
    /// </summary>
    public enum ScriptWords
    {
      BRASATEC,
      DataGenerator
    };
    #region Private Statics

    #region Private Data Members
    /// <summary>
    /// True while this class is setting SelectedIndex itself, so the resulting change event is
    /// ignored.
    /// </summary>
    bool m_bUpdatingParamInfo = false;
    /// <summary>
    /// Maps each Perl keyword or operator form to a one-line description. Only the member list
    /// reads it, through CreateMemberList. Quick info and parameter hints never consult it.
    /// </summary>
    SortedDictionary<string,string> m_oPerlKeywordInfo;
    /// <summary>
    /// Perl built-in functions, one row per name, with columns read by index: 0 is the name and
    /// primary key, 1 the description, 2 one signature per overload, 3 per-overload texts for each
    /// parameter. Rows.Find on the name backs parameter hints and quick info.
    /// </summary>
    DataTable m_oPerlFunctionInfo;
    #endregion
    #region Constants
    /// <summary>
    /// Settings section. LoadSettings joins it to a setting name with a dot, giving keys such as
    /// "TextEditorOptions.DisableColorPrompt".
    /// </summary>
    private const string m_strSection = "TextEditorOptions";
    /// <summary>
    /// Setting name read into DisablePromptANDHighlight.
    /// </summary>
    private const string m_strNoColorPrompt = "DisableColorPrompt";
    /// <summary>
    /// Setting name read into DisablePrompt.
    /// </summary>
    private const string m_strNoUnverifiedPerlPrompt = "DisableUnverifiedPerlPrompt";
    /// <summary>
    /// Keys that never trigger auto-closing or IntelliPrompt after they are typed.
    /// </summary>
    private HashSet<Keys> m_oIgnoreKeys = new HashSet<Keys>() { Keys.Shift, Keys.ShiftKey, Keys.Control, Keys.ControlKey, Keys.Capital, Keys.Alt, Keys.Delete, Keys.Home, Keys.End, Keys.Escape, Keys.Insert, Keys.Left, Keys.Right, Keys.Up, Keys.Down, Keys.Next, Keys.Prior, Keys.Back };
    #endregion
    #endregion
    #region Constructor
    /// <summary>
    /// Builds this instance's Perl tables and starts in BRASATEC mode.
    /// </summary>
    public CPerlDynamicSyntaxLanguage()
    {
      // The tables are built before anything else, so every handler can rely on
      // m_oPerlFunctionInfo and m_oPerlKeywordInfo being set.
      LoadPerlFunctionInfo();
      // Only the parameterless constructor sets the script type. The keyed constructor leaves
      // ScriptType at its default value.
      ScriptType = ScriptWords.BRASATEC;
    }

    /// <summary>
    /// Passes key and secure to the base class unchanged and builds the same Perl tables as the
    /// parameterless constructor.
    /// </summary>
    public CPerlDynamicSyntaxLanguage(string key, bool secure)
      : base(key, secure)
    {
      LoadPerlFunctionInfo();
    }
    #endregion
    #region Public methods
    /// <summary>
    /// Reloads the form settings store and copies the two option flags into properties. Both the
    /// key-typed and trigger handlers call it first, so the flags match the store at each event.
    /// Both reads pass false as the second argument of GetSetting.
    /// </summary>
    private void LoadSettings()
    {
      // Load runs before the reads, so the values come from the store as it is now and not from an
      // earlier load.
      CGlobalVariables.Singleton.FormSettings.Load();
      DisablePromptANDHighlight = CGlobalVariables.Singleton.FormSettings.GetSetting(m_strSection + "." + m_strNoColorPrompt, false);
      // DisablePrompt is read only when highlighting stays on. When both are disabled,
      // DisablePrompt keeps whatever value it had before.
      if (!DisablePromptANDHighlight)
      {
        DisablePrompt = CGlobalVariables.Singleton.FormSettings.GetSetting(m_strSection + "." + m_strNoUnverifiedPerlPrompt, false);
      }
    }
    /// <summary>
    /// When true, the key and trigger handlers turn off lexical parsing for the document and skip
    /// every other step.
    /// </summary>
    public bool DisablePromptANDHighlight { get; set; }
    /// <summary>
    /// When true while DisablePromptANDHighlight is false, the handlers return before the base
    /// handler, auto-closing and all popups.
    /// </summary>
    public bool DisablePrompt { get; set; }
    /// <summary>
    /// Always true, so member lists are reported as available for this language.
    /// </summary>
    public override bool IntelliPromptMemberListSupported
    {
      get { return true; }
    }
    /// <summary>
    /// Always true, so parameter hints are reported as available.
    /// </summary>
    public override bool IntelliPromptParameterInfoSupported
    {
      get { return true; }
    }
    /// <summary>
    /// Always true, so quick info is reported as available.
    /// </summary>
    public override bool IntelliPromptQuickInfoSupported
    {
      get { return true; }
    }
    /// <summary>
    /// Picks the script tables. BRASATEC uses the BRASATEC and list-building tables, and
    /// DataGenerator uses the DataGenerator and Perl-only DataGenerator tables.
    /// </summary>
    public ScriptWords ScriptType { get; set; }
    /// <summary>
    /// Every '{' opens and every '}' closes an outlining node with the key "CodeBlock".
    /// </summary>
    public override void GetTokenOutliningAction(TokenStream tokenStream, ref string outliningKey, ref OutliningNodeAction tokenAction)
    {
      // Peek looks at the token about to be read without consuming it. Tokens other than the two
      // brace keys leave outliningKey and tokenAction as they were passed in.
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
    /// <summary>
    /// Sets "#", the Perl line comment character, which ShouldSerializeLineCommentDelimiter treats
    /// as the default. The pair follows the .NET designer Reset/ShouldSerialize naming convention.
    /// </summary>
    public override void ResetLineCommentDelimiter()
    {
      LineCommentDelimiter = "#";
    }
    /// <summary>
    /// The delimiter is serialized only when it differs from the Perl default "#".
    /// </summary>
    public override bool ShouldSerializeLineCommentDelimiter()
    {
      return (LineCommentDelimiter != "#");
    }
    /// <summary>
    /// Gathers candidates from up to five sources, each filtered by the text of the token before
    /// the caret, then refills and shows the editor's member list. It returns true whether or not
    /// anything was shown.
    /// </summary>
    public override bool ShowIntelliPromptMemberList(SyntaxEditor syntaxEditor)
    {
      // Room for 2000 combined candidates is reserved up front.
      List<IntelliPromptMemberListItem> oIntelliList = new List<IntelliPromptMemberListItem>(2000);
      // Uses the token just before the caret as the partial word to filter on. The list later
      // replaces that token's span when an item is chosen.
      IToken oToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - 1);
      IntelliPromptMemberList oIntelliPromptMemberList = syntaxEditor.IntelliPrompt.MemberList;
      int imageIndex = 51;
      // This text filters every source below. After a space or an operator, it is the text of that
      // token.
      string strKeyword = syntaxEditor.Document.GetTokenText(oToken);
      // The image index chooses each group's icon in ReflectionImageList: keywords, Perl
      // functions, script functions and survey variables.
      oIntelliList.AddRange(CreateMemberList(m_oPerlKeywordInfo, strKeyword, imageIndex));

      imageIndex = 12;
      // FindAllRowsWithAll returns the matching rows. Column 0 gives the item text and column 1
      // its description, and Perl function names keep their case.
      oIntelliList.AddRange(
        CDynamicLanguageResources.FindAllRowsWithAll(m_oPerlFunctionInfo, strKeyword)
        .Select(d => new IntelliPromptMemberListItem(d.Field<string>(0), imageIndex, d.Field<string>(1))).ToArray());
      // Script functions use the same image index in both modes.
      imageIndex = 15;
      switch(ScriptType)
      {
        case ScriptWords.BRASATEC:
          // Script function names are upper-cased for display, unlike Perl names and keywords.
          oIntelliList.AddRange(
            CDynamicLanguageResources.FindAllRowsWithAll(CGlobalVariables.Singleton.LanguageResources.BrasatecScriptFunctionInfo, strKeyword)
            .Select(d => new IntelliPromptMemberListItem(d.Field<string>(0).ToUpper(), imageIndex, d.Field<string>(1))).ToArray());
          // List-building functions are offered only when the BRASATEC script language has them
          // enabled.
          if (CGlobalVariables.Singleton.BRASATECScriptLanguage.IncludeListBuilding)
          {
            // List-building functions get the same upper-casing and image index as the BRASATEC
            // functions.
            oIntelliList.AddRange(
            CDynamicLanguageResources.FindAllRowsWithAll(CGlobalVariables.Singleton.LanguageResources.ListScriptFunctionInfo, strKeyword)
            .Select(d => new IntelliPromptMemberListItem(d.Field<string>(0).ToUpper(), imageIndex, d.Field<string>(1))).ToArray());
          }
          break;

        case ScriptWords.DataGenerator:
          // In DataGenerator mode both tables are always listed, with no switch like the
          // list-building one above.
          oIntelliList.AddRange(
            CDynamicLanguageResources.FindAllRowsWithAll(CGlobalVariables.Singleton.LanguageResources.DataGeneratorScriptFunctionInfo, strKeyword)
            .Select(d => new IntelliPromptMemberListItem(d.Field<string>(0).ToUpper(), imageIndex, d.Field<string>(1))).ToArray());
          // Perl-only DataGenerator functions are added next to the general DataGenerator ones.
          oIntelliList.AddRange(
            CDynamicLanguageResources.FindAllRowsWithAll(CGlobalVariables.Singleton.LanguageResources.DataGeneratorPerlOnlyScriptFunctionInfo, strKeyword)
            .Select(d => new IntelliPromptMemberListItem(d.Field<string>(0).ToUpper(), imageIndex, d.Field<string>(1))).ToArray());
          break;
      }

      // Survey variables are listed only once the variable collection has finished loading. Until
      // then they are left out.
      if (CGlobalVariables.Singleton.LanguageAuthoringVariables.IsCompleted)
      {
        imageIndex = 54;
        // Each variable item gets "Type: " plus the type name as its description and passes the
        // name wrapped in double quotes as completion text, so choosing Q1 inserts "Q1" with its
        // quotes.
        oIntelliList.AddRange(
          CDynamicLanguageResources.FindAllRowsWithAll(CGlobalVariables.Singleton.LanguageAuthoringVariables.VariableInfo, strKeyword)
          .Select(d => new IntelliPromptMemberListItem(d.Field<string>(0), imageIndex, "Type: " + EIlQuickInfoType.EnumToString(d.Field<EIlQuickInfoType.Enum>(1)), "\"" + d.Field<string>(0) + "\"", null))
          .ToArray());
      }

      // Snapshot of everything gathered, added to the popup in a single call.
      IntelliPromptMemberListItem[] oArray = oIntelliList.ToArray();
      // The same member list object under another name, so all setup below acts on the editor's
      // list.
      IntelliPromptMemberList syntaxList = oIntelliPromptMemberList;
      // Closes any open list before it is repopulated. Comma, parentheses and space may then be
      // typed while the list stays open, and the list filters on partial matches.
      syntaxList.Abort();
      // Returns the allowed set to its reset state before the four additions, so the result does
      // not depend on earlier calls.
      syntaxList.ResetAllowedCharacters();
      syntaxList.AllowedCharacters.Add(',');
      syntaxList.AllowedCharacters.Add('(');
      syntaxList.AllowedCharacters.Add(')');
      syntaxList.AllowedCharacters.Add(' ');
      
      syntaxList.RequiresExactMatch = false;
      // The image indexes chosen above point into this list.
      syntaxList.ImageList = SyntaxEditor.ReflectionImageList;
      // Clear runs before AddRange, so items left from an earlier popup do not pile up with the
      // new ones.
      syntaxList.Clear();
      syntaxList.AddRange(oArray);

      // An empty list is never shown.
      if (syntaxList.Count > 0)
      {
        // The start and length of the filter token let the chosen item replace the partly typed
        // word.
        syntaxList.Show(oToken.StartOffset, oToken.Length);
      }

      // true is returned even when the list was empty and not shown.
      return true;
    }

    /// <summary>
    /// Finds the start of the argument list the caret is in and passes it on. The check for a
    /// function name is made in ShowParameterInfoCore.
    /// </summary>
    public override bool ShowIntelliPromptParameterInfo(SyntaxEditor syntaxEditor)
    {
      // This first stream only serves to find the cutoff. A second stream is opened below for the
      // walk.
      TextStream oTextStream = syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset - 1);
      // Stops the backward search for an enclosing '(' at the nearest token with ID 421, or at
      // most 500 characters before the caret when there is none. This keeps the scan cheap in long
      // scripts.
      int iCutOffset = (oTextStream.GoToPreviousTokenWithID(421)) ? oTextStream.Offset : System.Math.Max(0, syntaxEditor.Caret.Offset - 500);  // 500 chars back at most

      // -1 means no '(' has been found yet and is tested after the loop.
      int iOffset = -1;

      // Look for re-use cases
      oTextStream = syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset);
      // Aligning to the token start makes the reverse reads return whole tokens lying before the
      // caret's token.
      oTextStream.GoToCurrentTokenStart();

      // Set once an unmatched '(' is found. The loop also ends when the stream reaches the cutoff.
      bool bFound = false;
      // Walks backward token by token. A ')' jumps over its matching '(' so that completed nested
      // calls such as f(g(x), are skipped, and the first unmatched '(' found marks the start of
      // the current argument list.
      while (oTextStream.Offset > iCutOffset && !bFound)
      {
        // Each read moves the stream one token back.
        IToken oToken = oTextStream.ReadTokenReverse();
        switch (oToken.ID)
        {
          case (int)Tokens.OpenParenthesis:
            // The EndOffset of the '(' is the first offset inside the argument list. For "abs("
            // with '(' at offset 3 this gives 4, the offset ShowParameterInfoCore expects.
            iOffset = oToken.EndOffset;
            bFound = true;
            break;

          case (int)Tokens.CloseParenthesis:
            // Moves the stream to the matching '(', so the next reverse read continues in front of
            // the whole closed group.
            oTextStream.GoToPreviousMatchingToken(oToken, (int)Tokens.OpenParenthesis);
            break;
        }
      }

      // Returns false when no unmatched '(' lies between the cutoff and the caret, so no parameter
      // info is shown.
      if (iOffset == -1)
      {
        return false;
      }

      // The offset lies just past the unmatched '('.
      return ShowParameterInfoCore(syntaxEditor, iOffset);
    }
    /// <summary>
    /// Shows quick info for the token at the caret or, failing that, for the token just before it,
    /// and reports whether anything was shown.
    /// </summary>
    public override bool ShowIntelliPromptQuickInfo(SyntaxEditor syntaxEditor)
    {
      int iOffset = syntaxEditor.Caret.Offset;
      // GetQuickInfo writes the token start into iOffset only on success. On failure iOffset still
      // equals the caret offset, which the retry condition relies on to skip offset 0.
      string strQuickInfo = GetQuickInfo(syntaxEditor, ref iOffset);
      // When nothing is found at the caret, the lookup is redone one character back, so the
      // hover text belongs to the token the caret has just passed.
      if (strQuickInfo == null && iOffset > 0)
      {
        iOffset = syntaxEditor.Caret.Offset - 1;
        strQuickInfo = GetQuickInfo(syntaxEditor, ref iOffset);
      }
      if (strQuickInfo != null)
      {
        // Shown at the token start rather than at the caret, so the tip lines up with the word.
        syntaxEditor.IntelliPrompt.QuickInfo.Show(iOffset, strQuickInfo);
        return true;
      }

      return false;
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// Runs after each typed key in this order: settings gate, base handling, key filter,
    /// Enter-between-braces handling, auto-closing, then the popup chosen from the token before the
    /// caret. Tokens are read only after the base handler, and the popup choice uses a token
    /// captured before auto-closing edits the text.
    /// </summary>
    protected override void OnSyntaxEditorKeyTyped(SyntaxEditor syntaxEditor, KeyTypedEventArgs e)
    {
      // The settings are read again on every key press, so changes to the options apply without
      // reopening the editor.
      LoadSettings();
      // Checked before DisablePrompt. When both are true, only this branch runs.
      if (DisablePromptANDHighlight)
      {
        // With highlighting and prompts both turned off, lexical parsing is stopped for the
        // document, and no auto-close or popup logic runs.
        syntaxEditor.Document.LexicalParsingEnabled = false;
      }
      else
      {
        if (DisablePrompt)
        {
          // Returning here also skips the base handler, so typing gets no extra behaviour at all.
          return;
        }
        // Base handling runs first, before any token below is read.
        base.OnSyntaxEditorKeyTyped(syntaxEditor, e);
        // Navigation, modifier, undo/redo and any Control chord must not trigger auto-closing or
        // popups. Combined keys are matched on their enum text, for example "Up, Shift".
        if (m_oIgnoreKeys.Contains(e.KeyData) || e.KeyData.ToString().Equals("ShiftKey, Shift") || e.KeyData.ToString().Equals("ControlKey, Control") ||
          e.KeyData.ToString().Equals("Z, Control") || e.KeyData.ToString().Equals("Y, Control") ||
          e.KeyData.ToString().Equals("Up, Shift") || e.KeyData.ToString().Equals("Down, Shift") || e.KeyData.ToString().Equals("Left, Shift") || e.KeyData.ToString().Equals("Right, Shift") ||
          e.KeyData.ToString().Contains("Control"))
        {
          return;
        }
        // Stream at the caret for the backward walk.
        TextStream oTextStream = syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset);
        // Counts LineTerminator tokens passed between the caret and the '{'.
        int nCurlyBraceCount = 0;
        // The first read returns the token ending at the caret, usually the character just typed.
        IToken oToken = oTextStream.ReadTokenReverse();
        // Walks back over whitespace and line breaks from the caret toward the previous '{'. Each
        // line break is counted, and the walk stops at the first token of any other kind.
        while (oToken != null && oToken.ID != (int)Tokens.OpenCurlyBrace)
        {
          // For "{" followed by Enter with the caret before "}", the walk reads "\n" here, so the
          // count becomes 1, and then the "{" ends the loop.
          if (oToken.ID == (int)Tokens.LineTerminator)
          {
            nCurlyBraceCount++;
          }
          // Any other token stops the loop with oToken left on it. oToken is therefore the '{',
          // the first non-whitespace token, or null at the document start.
          if (oToken.ID != (int)Tokens.Whitespace && oToken.ID != (int)Tokens.LineTerminator)
          {
            break;
          }
          else
          {
            // Whitespace and line breaks are stepped over.
            oToken = oTextStream.ReadTokenReverse();
          }
        }

        // The token at the caret, meaning the one right after it, which must be '}' in the Enter
        // case.
        IToken oNextToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset);

        // The token just before the caret. After Enter it is the new "\n".
        IToken oBeforeToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - 1);
        // The next probe is at the caret minus 2, then minus 3 and so on. With the caret at 10 the
        // probes are 9, 8, 7 until a token that is not whitespace turns up.
        int nAbortLength = 2;
        // Moves further left while the token before the caret is whitespace, looking for the first
        // token that is not whitespace. The offset check keeps the lookup from going below zero.
        while (oBeforeToken.ID == (int)Tokens.Whitespace)
        {
          if (syntaxEditor.Caret.Offset - nAbortLength < 0)
          {
            // At the document start the probing stops with oBeforeToken still whitespace.
            break;
          }
          oBeforeToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - nAbortLength);
          nAbortLength += 1;
        }

        // The condition holds when Enter was pressed right between '{' and '}', with exactly one
        // line break after the brace and the caret sitting before '}'. In that case the caret is
        // indented by a tab and the '}' goes onto its own line.
        if (nCurlyBraceCount == 1 && syntaxEditor.Document.GetTokenText(oBeforeToken).Equals("\n") && syntaxEditor.Document.GetTokenText(oToken).Equals("{") && syntaxEditor.Document.GetTokenText(oNextToken).Equals("}"))
        {
          string strTokenText = syntaxEditor.Document.GetTokenText(oToken);
          // Continues the same reverse stream, which the loop left just in front of the '{'. This
          // is the token before the brace, such as indentation.
          IToken oSecondToken = oTextStream.ReadTokenReverse();
          string strSecondTokenText = syntaxEditor.Document.GetTokenText(oSecondToken);
          if (new[] { "{" }.Contains(strTokenText))
          {
            // When the text in front of the '{' ends in a tab, that indent is copied onto the
            // closing brace's line, so the '}' lines up with the opening statement.
            if (strSecondTokenText.EndsWith("\t"))
            {
              // One tab per character of that token goes onto the '}' line. A two-character token
              // gives "\n\t\t" after the caret, while the caret line itself gets one "\t".
              syntaxEditor.SelectedView.InsertSurroundingText("\t", "\n" + new string('\t', (strSecondTokenText.Length)));
            }
            else
            {
              // With no trailing tab before the '{', the '}' moves to a new line with no indent.
              syntaxEditor.SelectedView.InsertSurroundingText("\t", "\n");
            }
          }
        }
        // Typed '(', ')', '{' and '}' are passed to the pairing helpers, which edit the text
        // around the caret.
        switch (e.KeyChar)
        {
          case '\"':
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
        // Decides which popup to open from the token found by the backward walk. This is the '{'
        // or the first token that is not whitespace before the caret.
        switch (oToken.ID)
        {
          // Typing part of a name opens the member list, filtered by that text.
          case (int)Tokens.Identifier:
            ShowIntelliPromptMemberList(syntaxEditor);
            return;

          case (int)Tokens.OpenParenthesis:
            // Opens parameter info only when '(' itself was typed, not when the caret simply comes
            // to rest after an existing '('.
            if (syntaxEditor.Caret.Offset > 1 && e.KeyChar == '(')
            {
              // After '(' is typed and its ')' auto-inserted, the caret sits just past '(', which
              // is the offset ShowParameterInfoCore expects.
              ShowParameterInfoCore(syntaxEditor, syntaxEditor.Caret.Offset);
            }
            return;

          case (int)Tokens.CloseParenthesis:
            if (syntaxEditor.Caret.Offset > 1)
            {
              // After ')' is typed, the enclosing unmatched '(' is searched for again, so the hint
              // can move to an outer call.
              ShowIntelliPromptParameterInfo(syntaxEditor);
            }
            return;

          case (int)Tokens.OperatorSymbol:
            if (syntaxEditor.Document.GetTokenText(oToken) == ",")
            {
              // A comma only reopens the hint when no hint is showing yet, so each comma does not
              // reset the overload that is selected.
              if (!syntaxEditor.IntelliPrompt.ParameterInfo.Visible &&
                  syntaxEditor.Caret.Offset > 1 && syntaxEditor.SelectedView.GetCurrentToken() == LexicalStates["DefaultState"])
              {
                ShowIntelliPromptParameterInfo(syntaxEditor);
              }
            }
            // Nothing runs after the switch, so this break ends the method just as the returns do.
            break;
        }
      }
    }
    /// <summary>
    /// Uses the same two-flag gate as typed keys. Triggers with other keys are ignored, and the
    /// base handler is not called for them.
    /// </summary>
    protected override void OnSyntaxEditorTriggerActivated(SyntaxEditor syntaxEditor, TriggerEventArgs e)
    {
      LoadSettings();
      // Applies the same settings gate as typed keys. Only the auto-replace and member-list
      // triggers are handled.
      if (DisablePromptANDHighlight)
      {
        // Same effect as the matching branch in OnSyntaxEditorKeyTyped.
        syntaxEditor.Document.LexicalParsingEnabled = false;
      }
      else
      {
        if (DisablePrompt)
        {
          return;
        }
        switch (e.Trigger.Key)
        {
          case "AutoReplaceTrigger":
            // The base class performs the replacement for this trigger.
            base.OnSyntaxEditorTriggerActivated(syntaxEditor, e);
            break;

          case "MemberListTrigger":
            // Opens the same member list as typing an identifier does.
            ShowIntelliPromptMemberList(syntaxEditor);
            break;
        }
      }
    }

    /// <summary>
    /// Fires when the user changes the overload. It selects an overload that fits the current
    /// argument and refits the popup.
    /// </summary>
    protected override void OnSyntaxEditorIntelliPromptParameterInfoSelectedIndexChanged(SyntaxEditor syntaxEditor, System.EventArgs e)
    {
      if (UpdateParameterInfoSelectedText(syntaxEditor, true))
      {
        // The Info text was replaced, so the popup is measured again at its current location.
        syntaxEditor.IntelliPrompt.ParameterInfo.MeasureAndResize(syntaxEditor.IntelliPrompt.ParameterInfo.Bounds.Location);
      }
    }
    /// <summary>
    /// Fires when the caret moves to another argument. The same update runs, so the shown text
    /// follows that argument.
    /// </summary>
    protected override void OnSyntaxEditorIntelliPromptParameterInfoParameterIndexChanged(SyntaxEditor syntaxEditor, System.EventArgs e)
    {
      if (UpdateParameterInfoSelectedText(syntaxEditor, true))
      {
        syntaxEditor.IntelliPrompt.ParameterInfo.MeasureAndResize(syntaxEditor.IntelliPrompt.ParameterInfo.Bounds.Location);
      }
    }
    /// <summary>
    /// Supplies hover text for Perl built-ins, script functions and loaded survey variables.
    /// </summary>
    protected override void OnSyntaxEditorViewMouseHover(SyntaxEditor syntaxEditor, EditorViewMouseEventArgs e)
    {
      // Leaves any tooltip already set by another handler in place.
      if (e.HitTestResult.Token != null && e.ToolTipText == null)
      {
        // Start offset of the hovered token. The offset that GetQuickInfo writes back is not used
        // here.
        int iOffset = e.HitTestResult.Token.StartOffset;
        e.ToolTipText = GetQuickInfo(syntaxEditor, ref iOffset);
      }
    }
    #endregion
    #region Private Methods
    /// <summary>
    /// Called after the typed brace is already in the text, with the caret just past it. A typed
    /// '}' collapses a duplicate closer, and a typed '{' inserts one.
    /// </summary>
    private void AddReplaceCurlyBraces(SyntaxEditor syntaxEditor, char c)
    {
      // The token at the caret is the one right after the typed character.
      IToken oToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset);
      string strToken = syntaxEditor.Document.GetTokenText(oToken);
      // A typed '}' only has an effect when a '}' already follows the caret.
      if (c == '}')
      {
        // When ')' or '}' is typed right in front of an auto-inserted closer, the duplicate is
        // removed and only a single closer is kept.
        if (strToken.Equals("}"))
        {
          // Removes the typed character and the existing closer, then inserts one closer with the
          // caret placed after it.
          syntaxEditor.SelectedView.Backspace();
          // Example: with "{|}", typing '}' gives "{}|}". Backspace and Delete leave "{|", and the
          // insert yields "{}|".
          syntaxEditor.SelectedView.Delete();
          syntaxEditor.SelectedView.InsertSurroundingText("}", "");
        }
      }
      else if (c == '{')
      {
        // Looks one character beyond the caret, not at the caret itself.
        IToken oNextToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset + 1);
        string strNextToken = syntaxEditor.Document.GetTokenText(oNextToken);
        // Adds the matching '}' after the caret unless the next token is already one, so typing
        // '{' inside "{}" does not add a second closer.
        if (!strNextToken.Equals("}"))
        {
          // An empty leading text and "}" as trailing text put the brace after the caret, leaving
          // the caret between the pair.
          syntaxEditor.SelectedView.InsertSurroundingText("", "}");
        }
      }
    }
    /// <summary>
    /// Pairs parentheses the same way AddReplaceCurlyBraces pairs braces, and is likewise called
    /// after the typed character is in the text.
    /// </summary>
    private void AddReplaceParen(SyntaxEditor syntaxEditor, char c)
    {
      IToken oToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset);
      string strToken = syntaxEditor.Document.GetTokenText(oToken);
      // A typed ')' only has an effect when a ')' already follows the caret.
      if (c == ')')
      {
        if (strToken.Equals(")"))
        {
          // Example: in "f(x|)", typing ')' gives "f(x)|)", and the three edits leave "f(x)|".
          syntaxEditor.SelectedView.Backspace();
          syntaxEditor.SelectedView.Delete();
          syntaxEditor.SelectedView.InsertSurroundingText(")", "");
        }
      }
      else if (c == '(')
      {
        // Looks one character beyond the caret.
        IToken oNextToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset + 1);
        string strNextToken = syntaxEditor.Document.GetTokenText(oNextToken);
        // Adds the matching ')' after the caret unless one is already there.
        if (!strNextToken.Equals(")"))
        {
          // The caret stays between the new pair, as in "abs(|)".
          syntaxEditor.SelectedView.InsertSurroundingText("", ")");
        }
      }
    }

    private void AddReplaceQuotes(SyntaxEditor syntaxEditor)
    {

    }

    /// <summary>
    /// Fills and shows the parameter hint for an argument list starting at iOffset, the offset just
    /// past '('. It returns false when the tokens in front are not '(' and a known kind of name, or
    /// when the name has no row. By then the popup is already hidden and cleared.
    /// </summary>
    private bool ShowParameterInfoCore(SyntaxEditor syntaxEditor, int iOffset)
    {
      IntelliPromptParameterInfo oParameterInfo = syntaxEditor.IntelliPrompt.ParameterInfo;
      // The selection and context are saved before the reset, so the same function can get its
      // overload back.
      int iSelectedIndex = oParameterInfo.SelectedIndex;
      // Context is null when no hint was shown before or when it held something other than a
      // string. A null never equals a name, so the selection then resets.
      string oContext = oParameterInfo.Context as string;

      // Cleanup
      oParameterInfo.Hide();
      oParameterInfo.Info.Clear();
      oParameterInfo.SelectedIndex = 0;

      // Try and find the actual function name
      TextStream oTextStream = syntaxEditor.Document.GetTextStream(iOffset);
      // Realigns to the token start before stepping back. The token before the parameter list must
      // be '(' and the one before that must be a reserved function or script word, or the method
      // gives up.
      if (!oTextStream.IsAtTokenStart)
      {
        // The token steps below count from a token boundary.
        oTextStream.GoToCurrentTokenStart();
      }

      // Expects the '(' itself immediately before iOffset.
      oTextStream.GoToPreviousToken();
      if (oTextStream.Token.ID != (int)Tokens.OpenParenthesis)
      {
        // Anything other than '(' right before iOffset means this is not the start of an argument
        // list.
        return false;
      }

      // Example: for "print(" the step above lands on '(' and this one on "print". In "print ("
      // this step lands on the space instead, so no hint is shown.
      oTextStream.GoToPreviousToken();
      switch (oTextStream.Token.ID)
      {
        case (int)Tokens.ReservedFunction:
        case (int)Tokens.ScriptWord:
          break;

        default:
          // Names of other token kinds, such as Identifier, get no hint.
          return false;
      }

      // Find the containing function
      IToken oFunctionToken = GetContainingFunction(syntaxEditor, iOffset);
      // A null here means no enclosing call to a known kind of name was found.
      if (oFunctionToken != null)
      {
        // Ok, we're good!
        string strFunctionName = syntaxEditor.Document.GetTokenText(oFunctionToken);
        // Starts from the '(' just before iOffset so that GoToNextMatchingToken can find the ')'
        // that pairs with it.
        oTextStream.Offset = iOffset - 1;
        TextRange oValidTextRange;
        if (oTextStream.GoToNextMatchingToken(oTextStream.Token, (int)Tokens.CloseParenthesis))
        {
          // include the closing paren in the valid text range
          oValidTextRange = new TextRange(iOffset, oTextStream.Offset + 1);
        }
        else
        {
          // can't find a match so allow anything up to the end of the last display line
          int line = syntaxEditor.Document.Lines.IndexOf(iOffset);
          // Math.Max keeps the range from ever ending before iOffset. The +1 lets the caret sit at
          // the very end of the line.
          oValidTextRange = new TextRange(iOffset, Math.Max(iOffset, syntaxEditor.Document.Lines[line].EndOffset) + 1);
        }
        // Ties the popup to this stretch of text.
        oParameterInfo.ValidTextRange = oValidTextRange;
        // Typing ')' is the popup's close delimiter.
        oParameterInfo.CloseDelimiterCharacter = ')';

        // Stays null for other token kinds and for names missing from the chosen tables.
        DataRow oRow = null;
        // The table searched depends on the token kind. For script words the second table is tried
        // only when the first has no row, through the ?? operator.
        switch (oFunctionToken.ID)
        {
          case (int)Tokens.ReservedFunction:
            // Perl function names are matched against the primary key column.
            oRow = m_oPerlFunctionInfo.Rows.Find(strFunctionName);
            break;

          case (int)Tokens.ScriptWord:
            switch (ScriptType)
            {
              case ScriptWords.BRASATEC:
                oRow = CGlobalVariables.Singleton.LanguageResources.BrasatecScriptFunctionInfo.Rows.Find(strFunctionName) ?? 
                  CGlobalVariables.Singleton.LanguageResources.ListScriptFunctionInfo.Rows.Find(strFunctionName);
                break;

              case ScriptWords.DataGenerator:
                oRow = CGlobalVariables.Singleton.LanguageResources.DataGeneratorScriptFunctionInfo.Rows.Find(strFunctionName) ?? 
                  CGlobalVariables.Singleton.LanguageResources.DataGeneratorPerlOnlyScriptFunctionInfo.Rows.Find(strFunctionName);
                break;
            }
            break;
        }
        if (oRow == null)
        {
          // The popup was already hidden and cleared, so an unknown name leaves nothing on screen.
          return false;
        }
        // Column 2 holds one signature string per overload, and these become the entries the popup
        // can cycle through.
        oParameterInfo.Info.AddRange(oRow.Field<string[]>(2));
        // Context records the function name. UpdateParameterInfoSelectedText looks it up again,
        // and the next call here compares against it.
        oParameterInfo.Context = strFunctionName;

        // Keeps the overload the user had selected when the popup is reopened for the same
        // function. For a different function the selection goes back to 0.
        if (strFunctionName == oContext)
        {
          // Restoring happens before UpdateParameterIndex, so the saved overload is the one that
          // gets refreshed.
          oParameterInfo.SelectedIndex = iSelectedIndex;
        }
        // Recomputes which argument the caret is in.
        oParameterInfo.UpdateParameterIndex();

        // The hint closes when its parent form is deactivated.
        oParameterInfo.HideOnParentFormDeactivate = true;
        // Anchored at iOffset, the start of the argument list.
        oParameterInfo.Show(iOffset);

        return true;
      }

      return false;
    }
    /// <summary>
    /// Returns the name token of the nearest call whose parentheses enclose iOffset, or null when
    /// no left boundary is found. Candidates are tried from the nearest '(' outward.
    /// </summary>
    private IToken GetContainingFunction(SyntaxEditor syntaxEditor, int iOffset)
    {
      TextStream oTextStream = syntaxEditor.Document.GetTextStream(iOffset);
      IToken oFunctionToken = null;
      // Sets the left boundary for the enclosing-call search. It tries the previous token with ID
      // 19, then one with ID 421, then whether the current token itself is 19, 421 or 514. When
      // none of these hold, null is returned and no call is found.
      bool bFoundStart = oTextStream.GoToPreviousTokenWithID(19);
      if (!bFoundStart)
      {
        bFoundStart = oTextStream.GoToPreviousTokenWithID(421);
      }
      if (!bFoundStart)
      {
        // Examines the token where the stream stopped after the failed searches.
        bFoundStart = (oTextStream.Token.ID == 19 || oTextStream.Token.ID == 421);
      }
      if (!bFoundStart)
      {
        bFoundStart = (oTextStream.Token.ID == 514);
      }
      if (bFoundStart)
      {
        // Left boundary. A '(' at or before it is not considered.
        int iCutOffset = oTextStream.Offset;

        // Look for re-use cases
        oTextStream = syntaxEditor.Document.GetTextStream(iOffset);
        if (!oTextStream.IsAtTokenStart)
        {
          oTextStream.GoToCurrentTokenStart();
        }

        // Set when a candidate call is accepted. Breaking out then keeps oFunctionToken on that
        // call.
        bool bFound = false;
        // Visits each '(' between the boundary and iOffset, nearest first, and looks at the token
        // just before it to decide whether it is a call to a known function.
        while (oTextStream.GoToPreviousTokenWithID((int)Tokens.OpenParenthesis) && oTextStream.Offset > iCutOffset)
        {
          // The '(' under consideration, kept for matching after the stream moves.
          IToken oToken = oTextStream.Token;
          // Reading backward yields the token in front of the '(', which is the candidate name.
          oFunctionToken = oTextStream.ReadTokenReverse();
          switch (oFunctionToken.ID)
          {
            case (int)Tokens.ReservedFunction:
            case (int)Tokens.ScriptWord:
              // Accepts the call when its ')' cannot be found (the call is still being typed) or
              // when iOffset lies between the '(' and its matching ')'. Otherwise the call is
              // already closed before iOffset and the search moves to the next '(' further back.
              if (!oTextStream.GoToNextMatchingToken(oToken, (int)Tokens.CloseParenthesis) || (oToken.StartOffset <= iOffset && iOffset <= oTextStream.Offset))
              {
                bFound = true;
              }
              break;

            default:
              // Clears the candidate so that a bracket with no function name in front of it is
              // never returned.
              oFunctionToken = null;
              break;
          }
          if (bFound)
          {
            break;
          }

        }
      }

      // Null when no boundary was found.
      return oFunctionToken;
    }
    /// <summary>
    /// Looks up the description for the token at offset according to its token kind. On success,
    /// offset is moved to the token start and the text is returned. Otherwise offset is left
    /// unchanged and null is returned.
    /// </summary>
    private string GetQuickInfo(SyntaxEditor syntaxEditor, ref int offset)
    {
      // Stream at the requested offset.
      TextStream oStream = syntaxEditor.Document.GetTextStream(offset);
      if (!oStream.IsAtTokenStart)
      {
        // An offset inside a token is pulled back, so TokenText is the whole word.
        oStream.GoToCurrentTokenStart();
      }
      DataRow oRow;
      switch (oStream.Token.ID)
      {
        case (int)Tokens.ReservedFunction:
          // Only the function table is searched. ReservedWord tokens have no case here and the
          // keyword dictionary is not read, so keywords never produce quick info.
          oRow = m_oPerlFunctionInfo.Rows.Find(oStream.TokenText);
          if (oRow != null)
          {
            // The offset becomes the token start, so the tip is placed at the start of the word.
            offset = oStream.Offset;
            return oRow.Field<string>(1);
          }
          break;

        case (int)Tokens.ScriptWord:
          switch (ScriptType)
          {
            case ScriptWords.BRASATEC:
              // Uses the same ?? fallback as ShowParameterInfoCore in BRASATEC mode.
              oRow = CGlobalVariables.Singleton.LanguageResources.BrasatecScriptFunctionInfo.Rows.Find(oStream.TokenText) ??
                CGlobalVariables.Singleton.LanguageResources.ListScriptFunctionInfo.Rows.Find(oStream.TokenText);
              break;

            case ScriptWords.DataGenerator:
              // In DataGenerator mode only this table is searched here, not the Perl-only
              // DataGenerator table that the member list and hints use.
              oRow = CGlobalVariables.Singleton.LanguageResources.DataGeneratorScriptFunctionInfo.Rows.Find(oStream.TokenText);
              break;

            default:
              // Any other ScriptType value yields no row.
              oRow = null;
              break;
          }
          if (oRow != null)
          {
            offset = oStream.Offset;
            return oRow.Field<string>(1);
          }
          break;

        case (int)Tokens.Identifier:
          if (CGlobalVariables.Singleton.LanguageAuthoringVariables.IsCompleted)
          {
            // Rows.Find needs the variable table to have a primary key, so the name is matched
            // through that key.
            oRow = CGlobalVariables.Singleton.LanguageAuthoringVariables.VariableInfo.Rows.Find(oStream.TokenText);
            if (oRow != null)
            {
              offset = oStream.Offset;
              // The same "Type: " text the member list shows for variables.
              return "Type: " + EIlQuickInfoType.EnumToString(oRow.Field<EIlQuickInfoType.Enum>(1));
            }
          }
          break;
      }
      // null tells callers that nothing was found.
      return null;
    }
    /// <summary>
    /// Moves the parameter hint to an overload with enough parameters for the argument at the
    /// caret, and puts that argument's text into it. It returns true only when it changed the
    /// selection or text, which tells callers to resize the popup.
    /// </summary>
    bool UpdateParameterInfoSelectedText(SyntaxEditor syntaxEditor, bool force)
    {
      // This flag blocks re-entry. Setting SelectedIndex below raises the selected-index-changed
      // event, which calls this method again.
      if (m_bUpdatingParamInfo)
      {
        // false also tells the event handlers not to resize.
        return false;
      }

      IntelliPromptParameterInfo oIntelliPromptParameterInfo = syntaxEditor.IntelliPrompt.ParameterInfo;
      // A hidden popup is left alone, and false is returned.
      if (oIntelliPromptParameterInfo.Visible)
      {

        // Perl built-ins are looked up first. Script functions are only searched when the context
        // name is not a Perl function.
        DataRow oRow = m_oPerlFunctionInfo.Rows.Find(oIntelliPromptParameterInfo.Context);
        // Script tables are consulted only for names missing from the Perl table.
        if (oRow == null)
        {
          switch (ScriptType)
          {
            case ScriptWords.DataGenerator:
              oRow = CGlobalVariables.Singleton.LanguageResources.DataGeneratorScriptFunctionInfo.Rows.Find(oIntelliPromptParameterInfo.Context) ??
                CGlobalVariables.Singleton.LanguageResources.DataGeneratorPerlOnlyScriptFunctionInfo.Rows.Find(oIntelliPromptParameterInfo.Context);
              break;

            // Any script type other than DataGenerator falls back to the BRASATEC and list-building
            // tables.
            default:
              oRow = CGlobalVariables.Singleton.LanguageResources.BrasatecScriptFunctionInfo.Rows.Find(oIntelliPromptParameterInfo.Context)  ??
                CGlobalVariables.Singleton.LanguageResources.ListScriptFunctionInfo.Rows.Find(oIntelliPromptParameterInfo.Context);
              break;
          }
        }
        if (oRow != null)
        {
          // Column 3 holds, for each overload, an array of texts with one entry per parameter
          // position. The overloads are indexed the same way as Info.
          string[][] strArrays = oRow.Field<string[][]>(3);
          // A selection beyond the per-parameter arrays leaves the popup unchanged.
          if (oIntelliPromptParameterInfo.SelectedIndex < strArrays.Length)
          {
            // Adjust selected index to only show those with this argument
            int iSelectedIndex = oIntelliPromptParameterInfo.SelectedIndex;
            // Moves forward past overloads with too few parameters for the argument being typed.
            // For example, with ParameterIndex 1 and overloads of 0, 1 and 2 parameters starting
            // at index 0, the selection lands on index 2.
            while (iSelectedIndex < strArrays.Length && strArrays[iSelectedIndex].Length <= oIntelliPromptParameterInfo.ParameterIndex)
            {
              // The selection only moves forward. An earlier overload with enough parameters is
              // never chosen.
              iSelectedIndex += 1;
            }
            // Every remaining overload has fewer parameters than the current argument position, so
            // the popup is left unchanged.
            if (iSelectedIndex == strArrays.Length)
            {
              // No function matches
              return false;
            }

            m_bUpdatingParamInfo = true;
            oIntelliPromptParameterInfo.SelectedIndex = iSelectedIndex;
            m_bUpdatingParamInfo = false;

            // Get the info for this selected index
            oIntelliPromptParameterInfo.Info[iSelectedIndex] = strArrays[iSelectedIndex][oIntelliPromptParameterInfo.ParameterIndex];

            // true makes the callers measure the popup again.
            return true;
          }
        }
      }
      return false;
    }
    /// <summary>
    /// Builds this instance's keyword dictionary and Perl function table. Both constructors call
    /// it, and every lookup in the class depends on the column order set here.
    /// </summary>
    private void LoadPerlFunctionInfo()
    {
      // The function name is unique and the primary key, so Rows.Find can look it up and a
      // duplicate name fails to load.
      DataColumn functionNameColumn = new DataColumn() { ColumnName = "function-name", DataType = typeof(string), Unique = true };
      // Column 1 holds plain text, used as the member list description and as quick info.
      DataColumn functionInfoColumn = new DataColumn("function-info", typeof(string));
      // Column 2 holds string arrays, read as the per-overload entries of the hint.
      DataColumn memberInfoColumn = new DataColumn("member-info", typeof(string[]));
      // Column 3 holds arrays of string arrays, read by UpdateParameterInfoSelectedText.
      DataColumn parameterInfoColumn = new DataColumn("parameter-info", typeof(string[][]));
      // Declarations are collected first and loaded as rows at the end.
      List<CDynamicFunctionDeclaration> oTempFunctionInfo = new List<CDynamicFunctionDeclaration>(200);
      m_oPerlFunctionInfo = new DataTable();
      m_oPerlFunctionInfo.Columns.AddRange(new DataColumn[] { functionNameColumn, functionInfoColumn, memberInfoColumn, parameterInfoColumn });
      // The primary key is the column that Rows.Find searches.
      m_oPerlFunctionInfo.PrimaryKey = new[] { functionNameColumn };
      // BeginInit/EndInit cover the bulk load, and AcceptChanges marks the loaded rows as
      // unchanged.
      m_oPerlFunctionInfo.BeginInit();
      // Keys include operator forms such as "m//" and file tests such as "-r", and substring
      // filtering matches these too: the keyword entries matching "q" are "q//", "qq//", "qr//",
      // "qw//" and "qx//". A key added twice throws when the initializer runs, because collection
      // initializers call Add.
      m_oPerlKeywordInfo = new SortedDictionary<string, string>() {
          {"continue", "Continue is actually a flow control statement rather than a function. If there is a continue block attached to a block (typically in a while or foreach ), it is always executed just before the conditional is about to be evaluated again. Thus it can be used to increment a loop variable, even when the loop has been continued via the next statement."},
          {"defined", "Test whether a value, variable, or function is defined."},
          {"delete", "Deletes a value from a hash."},
          {"do", "Turn a BLOCK into a TERM."},
          {"each", "Retrieve the next key/value pair from a hash."},
          {"else", "Default conditional block to run only if all previous conditional statements are false."},
          {"elsif", "Conditional block to run only if all previous conditional statements are false."},
          {"exists", "Test whether a hash key is present."},
          {"for", "Execute a code block a given number of times or until the condition is false or iterate over an array object."},
          {"foreach", "Iterate over an array object."},
          {"goto", "Create spaghetti code."},
          {"if", "Conditionally execute a block of code if the statement is true."},
          {"keys", "Retrieve list of indices from a hash."},
          {"last", "Exit a block prematurely."},
          {"local", "Create a temporary value for a global variable (dynamic scoping)."},
          {"m//", "Match a string with a regular expression pattern."},
          {"my", "Declare and assign a local variable (lexical scoping)."},
          {"next", "Iterate a block prematurely."},
          {"no", "Unimport some module symbols or semantics at compile time."},
          {"our", "Declare and assign a package variable (lexical scoping)."},
          {"q//", "Singly quote a string."},
          {"qq//", "Doubly quote a string."},
          {"qw//", "Quote a list of words."},
          {"qx//", "Backquote quote a string."},
          {"qr//", "Compile a regular expression pattern."},
          {"redo", "Start this loop iteration over again."},
          {"ref", "Find out the type of object being referenced."},
          {"return", "Get out of a function early."},
          {"reverse", "Flip a string or a list."},
          {"s///", "Replace a regular expression pattern with a string."},
          {"scalar", "Force a scalar context."},
          {"study", "Optimize input data for repeated searches."},
          {"sub", "Declare a subroutine, possibly anonymously."},
          {"tell", "Get current seekpointer on a filehandle."},
          {"telldir", "Get current seekpointer on a directory handle."},
          {"tie", "Bind a variable to an object class."},
          {"tied", "Get a reference to the object underlying a tied variable."},
          {"time", "Return number of seconds since 1970."},
          {"tr///", "Transliterate a string."},
          {"undef", "Remove a variable or function definition."},
          {"unless", "Conditionally execute a code block if the statement is false"},
          {"until", "Execute a code block a given number of times or until the condition is true."},
          {"untie", "Break a tie binding to a variable."},
          {"use", "Load in a module at compile time."},
          {"values", "Return a list of the values in a hash."},
          {"wantarray", "Get void vs. scalar vs. list context of current subroutine call."},
          {"while", "Execute a block continually while the statement is true."},
          {"y///", "Transliterate a string."},
          {"__FILE__", "Represents the current file name."},
          {"__LINE__", "Represents the current line number."},
          {"-r", "Returns true if file is readable by effective uid/gid."},
		      {"-w", "Returns true if file is writable by effective uid/gid."},
		      {"-x", "Returns true if file is executable by effective uid/gid."},
		      {"-o", "Returns true if file is owned by effective uid."},
		      {"-R", "Returns true if file is readable by real uid/gid."},
		      {"-W", "Returns true if file is writable by real uid/gid."},
		      {"-X", "Returns true if file is executable by real uid/gid."},
		      {"-O", "Returns true if file is owned by real uid."},
		      {"-e", "Returns true if file exists."},
		      {"-z", "Returns true if file has zero size (is empty)."},
		      {"-s", "Test if file has nonzero size (returns size in bytes)."},
		      {"-f", "Returns true if file is a plain file."},
		      {"-d", "Returns true if file is a directory."},
		      {"-l", "Returns true if file is a symbolic link."},
		      {"-S", "Returns true if file is a socket."},
		      {"-b", "Returns true if file is a block special file."},
		      {"-c", "Returns true if file is a character special file."},
		      {"-T", "Returns true if file is an ASCII text file."},
          {"-B", "Returns true if file is a binary file."}
      };

      // Each declaration takes a name, a short description and its overloads. Each overload takes
      // a description and an array alternating parameter name and parameter text, left empty for
      // the form with no arguments. For abs at the first argument, overload 0 has no parameters,
      // so UpdateParameterInfoSelectedText moves the selection to overload 1.
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("abs", "Returns the absolute value of an argument.", new[] { new CDynamicFunctionOverload("Returns the absolute value of $_.", new string[0]), new CDynamicFunctionOverload("Returns the absolute value of X.", new[] { "X", "a number." }) }));
      // The atan2 array alternates two pairs, "Y" with its text and "X" with its text, giving two
      // parameters.
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("atan2", "Returns the arctangent of Y/X in the range -PI to PI.", new[] { new CDynamicFunctionOverload("Returns the arctangent of Y/X in the range -PI to PI.", new[] { "Y", "a number.", "X", "a number." }) }));
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("binmode", "Arranges for a file handle to be read or written in \"binary\" or \"text\" mode on systems where the run-time libraries distinguish between binary and text files.", new[] { new CDynamicFunctionOverload("Arranges for FILEHANDLE to be read or written in \"binary\" or \"text\" mode on systems where the run-time libraries distinguish between binary and text files.", new[] { "FILEHANDLE", "a file handle object. If FILEHANDLE is an expression, the value is taken as the name of the file handle." }), new CDynamicFunctionOverload("Arranges for FILEHANDLE to be read or written in \"binary\" or \"text\" mode with multiple directives specified by LAYER<br/>which alter the behavior of the FILEHANLDE on systems where the run-time libraries distinguish between binary and text files.", new[] { "FILEHANDLE", "a file handle object. If FILEHANDLE is an expression, the value is taken as the name of the file handle.", "LAYER", "a single string that may contain multiple directives to alter the behavior of FILEHANDLE." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("bless", "This function tells the specified object referenced that it is now an object in the specified package.", new[] { new CDynamicFunctionOverload("This function tells the object referenced by REF that it is now an object in the current package.", new[] { "REF", "a perl object." }), new CDynamicFunctionOverload("This function tells the object referenced by REF that it is now an object in the CLASSNAME package.", new[] { "REF", "a perl object.", "CLASSNAME", "the package name to be given to REF." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("caller", "Returns the context of the current subroutine call.", new[] { new CDynamicFunctionOverload("Returns the context of the current subroutine call.", new string[0]), new CDynamicFunctionOverload("Returns the context of the current subroutine call. With EXPR, it returns some extra information that the debugger uses to print a stack trace.", new[] { "EXPR", "indicates how many call frames to go back before the current one." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("chdir", "Changes the working directory to the specified argument, if possible.  It returns true on success, false otherwise.", new[] { new CDynamicFunctionOverload("Changes to the directory specified by $ENV{HOME} , if set; if not, changes to the directory specified by $ENV{LOGDIR}.", new string[0]), new CDynamicFunctionOverload("Changes the working directory to EXPR, if possible.  It returns true on success, false otherwise.", new[] { "EXPR", "the working directory to be change." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("chmod", "Changes the permissions of a list of files.", new[] { new CDynamicFunctionOverload("Changes the permissions of a list of files. Returns the number of files successfully changed.", new[] { "MODE", "the numeric mode which should probably be an octal number, and which definitely should not be a string of octal digits: 0644 is okay, but \"0644\" is not.", "FILES", "the file names to be changed." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("chomp", "Removes any trailing string that corresponds to the current value of $/. It returns the total number of characters removed from all its arguments.", new[] { new CDynamicFunctionOverload("Removes any trailing string that corresponds to the current value of $/ from $_. It returns the total number of characters removed.", new string[0]), new CDynamicFunctionOverload("Removes any trailing string that corresponds to the current value of $/ from VARIABLE. It returns the total number of characters removed from all its arguments.<br/>If VARIABLE is a hash, it chomps the hash's values, but not its keys.<br/>If VARIABLE is a list, each element is chomped, and the total number of characters removed is returned.", new[] { "VARIABLE", "the perl variable to be chomped." }) }));
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("chop", "Chops off the last character of a string and returns the character chopped.", new[] { new CDynamicFunctionOverload("Chops off the last character of $_ and returns the character chopped.", new string[0]), new CDynamicFunctionOverload("Chops off the last character of VARIABLE and returns the character chopped. If VARIABLE is a hash, it chops the hash's values, but not its keys.<br/>If VARIABLE is a list, each element is chopped. Only the value of the last chop is returned.", new[] { "VARIABLE", "the perl variable to be chopped." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("chown", "Changes the owner (and group) of a list of files. Returns the number of files successfully changed.", new[] { new CDynamicFunctionOverload("Changes the owner (and group) of LIST to UID and GID. Returns the number of files successfully changed.", new[] { "UID", "the uid number to be changed. -1 is interpreted to leave it unchanged.", "GID", "the gid number to be changed. -1 is interpreted to leave it unchanged.", "LIST", "the list of files to be changed." }) }));
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("chr", "Returns the character represented by a number in the character set.", new[] { new CDynamicFunctionOverload("Returns the character represented by $_ in the character set.", new string[0]), new CDynamicFunctionOverload("Returns the character represented by NUMBER in the character set.", new[] { "NUMBER", "the number to have its ASCII or Unicode character retrieved." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("close", "Closes the file or pipe associated with the file handle, flushes the IO buffers, and closes the system file descriptor. Returns true if those operations succeed and if no error was reported by any PerlIO layer.", new[] { new CDynamicFunctionOverload("Closes the current file or pipe associated, flushes the IO buffers, and closes the system file descriptor. Returns true if those operations succeed and if no error was reported by any PerlIO layer.", new string[0]), new CDynamicFunctionOverload("Closes FILEHANDLE and flushes the IO buffers, and closes the system file descriptor. Returns true if those operations succeed and if no error was reported by any PerlIO layer.", new[] { "FILEHANDLE", "the file handle to be closed." }) }));
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("closedir", "Closes a directory opened by \"opendir\" and returns the success of that system call.", new[] { new CDynamicFunctionOverload("Closes DIRHANDLE opened by \"opendir\" and returns the success of that system call.", new[] { "DIRHANDLE", "the directory handle to be closed." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("cos", "Returns the cosine of and expression (expressed in radians).", new[] { new CDynamicFunctionOverload("Returns the cosine of $_ (expressed in radians).", new string[0]), new CDynamicFunctionOverload("Returns the cosine of EXPR (expressed in radians).", new[] { "EXPR", "the expression to compute cosine." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("die", "Raises an exception.", new[] { new CDynamicFunctionOverload("Raises an exception and exists with a non-zero value.  Inside an \"eval\" the error message is stuffed into $@ and the \"eval\" is terminated.", new string[0]), new CDynamicFunctionOverload("Raises an exception and prints LIST to STDERR and exits with a non-zero value. Inside an \"eval\" the error message is stuffed into $@ and the \"eval\" is terminated.", new[] { "LIST", "the list of strings or string to be printed." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("eof", "Returns true if the next read on a file handle will return end of file or is not open.", new[] { new CDynamicFunctionOverload("Returns true if the next read on STDIN will return end of file or is not open.", new string[0]), new CDynamicFunctionOverload("Returns true if the next read on FILEHANDLE will return end of file or is not open.", new[] { "FILEHANDLE", "the file handle to be tested." }) }));

      // eval has three overloads: none, EXPR and BLOCK. The last two each have one parameter, so
      // stepping forward from overload 0 at the first argument stops at EXPR.
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("eval", "The value of expression is parsed and executed as if it were a little Perl program or is used to trap exceptions.", new[] { new CDynamicFunctionOverload("$_ is parsed and executed as if it were a little Perl program.", new string[0]), new CDynamicFunctionOverload("EXPR is parsed and executed as if it were a little Perl program.", new[] { "EXPR", "the string to be parsed and executed." }), new CDynamicFunctionOverload("Trap exceptions in BLOCK and $@ is set to the error message.", new[] { "BLOCK", "the block of perl code to trap exceptions." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("exp", "Returns <em>e</em> (the natural logarithm base) to the power of an expression.", new[] { new CDynamicFunctionOverload("Returns <em>e</em> (the natural logarithm base) to the power of $_.", new string[0]), new CDynamicFunctionOverload("Returns <em>e</em> (the natrual logarithm base) to the power of EXPR", new[] { "EXPR", "the number that specifies a power." }) }));


      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("flock", "Apply an advisory lock on an open file. Returns true for success, false on failure.", new[] { new CDynamicFunctionOverload("Apply an advisory OPERATION on FILEHANDLE. Returns true for success, false on failure.", new[] { "FILEHANDLE", "the file handle to apply the lock.", "OPERATION", "the type of lock to apply to FILEHANDLE. One of LOCK_SH, LOCK_EX, LOCK_UN, or LOCK_NB." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("fork", "Create a new process just like this one.", new[] { new CDynamicFunctionOverload("Create a new process just like this one.", new string[0]) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("getc", "Get\tthe next character from the file handle.", new[] { new CDynamicFunctionOverload("Get the next character from STDIN.", new string[0]), new CDynamicFunctionOverload("Gets the next character from FILEHANDLE, or the undefined value at end of file.", new[] { "FILEHANDLE", "the file handle to retrieve the next character." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("glob", "Expand filenames using wildcards.", new[] { new CDynamicFunctionOverload("Expand filenames specified in $_ using wildcards.", new string[0]), new CDynamicFunctionOverload("Expand filenames specified in EXPR using wildcards. In list context, returns a (possibly empty) list of filename expansions on the value of EXPR", new[] { "EXPR", "the filenames to be expanded." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("gmtime", "Convert UNIX time into a record or string using Greenwich time.", new[] { new CDynamicFunctionOverload("Convert unix time return from \"time\" into record or string using Greenwich time.", new string[0]), new CDynamicFunctionOverload("Convert UNIX time into record or string using Greenwich time.", new[] { "UNIX", "a unix time stamp." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("grep", "Locate elements in a list and test if true against a given criterion.", new[] { new CDynamicFunctionOverload("Locate elements in LIST using EXPR to test if true against a given criterion.", new[] { "EXPR", "a regular expression for testing array elements.", "LIST", "the perl array to be tested." }), new CDynamicFunctionOverload("Locate elements in LIST using BLOCK to test if true against a given criterion.", new[] { "BLOCK", "perl function or block of code that returns true if the array elements match the condition, false otherwise.", "LIST", "the perl array to be tested." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("hex", "Convert a string to a hexadecimal number.", new[] { new CDynamicFunctionOverload("Convert string stored in $_ to a hexadecimal number.", new string[0]), new CDynamicFunctionOverload("Convert EXPR to a hexadecimal number.", new[] { "EXPR", "the perl string to be interpreted." }) }));
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("index", "Returns the position of the first occurrence of a substring in a string at or after a position.", new[] { new CDynamicFunctionOverload("Returns the position of the first occurrence of SUBSTR in STR starting at the beginning.", new[] { "STR", "the string to be searched.", "SUBSTR", "the string to be found." }), new CDynamicFunctionOverload("Returns the position of the first occurrence of SUBSTR in STR starting at POSITION.", new[] { "STR", "the string to be searched.", "SUBSTR", "the string to be found.", "POSITION", "the start position to begin searching." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("int", "Get the integer portion of a number.", new[] { new CDynamicFunctionOverload("Get the integer portion of a $_.<br/>You should not use this function for rounding: one because it truncates towards 0, and two because machine representations of floating-point numbers can sometimes produce counterintuitive results.", new string[0]), new CDynamicFunctionOverload("Get the integer portion of EXPR.<br/>You should not use this function for rounding: one because it truncates towards 0, and two because machine representations of floating-point numbers can sometimes produce counterintuitive results.", new[] { "EXPR", "the expression to retrieve the integer portion." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("join", "Join a list into a string using a separator.", new[] { new CDynamicFunctionOverload("Join LIST into a string EXPR.", new[] { "EXPR", "the delimiter to be inserted between each item in LIST.", "LIST", "a perl array to be joined." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("lc", "Return lower-case version of a string.", new[] { new CDynamicFunctionOverload("Return lower-case version of $_.", new string[0]), new CDynamicFunctionOverload("Return lower-case version of EXPR", new[] { "EXPR", "the string to be lower-cased." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("lcfirst", "Return a string with just the next letter in lower case.", new[] { new CDynamicFunctionOverload("Return a string with just the next letter in lower case from $_.", new string[0]), new CDynamicFunctionOverload("Return a string with just the next letter in lower case from EXPR.", new[] { "EXPR", "the string to lower-case the first letter." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("length", "Return the number of bytes in a string.", new[] { new CDynamicFunctionOverload("Return the number of bytes in $_.", new string[0]), new CDynamicFunctionOverload("Return the number of bytes in EXPR.", new[] { "EXPR", "a perl string." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("localtime", "Convert UNIX time into a record or string using local time.", new[] { new CDynamicFunctionOverload("Convert Unix time return from \"time\" into a record or string using local time.", new string[0]), new CDynamicFunctionOverload("Convert UNIX time into a record or string using local time", new[] { "UNIX", "a unix time stamp." }) }));
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("log", "Retrieve the natural logarithm (base <em>e</em>) for a number.", new[] { new CDynamicFunctionOverload("Retrieve the natural logarithm for $_.", new string[0]), new CDynamicFunctionOverload("Returns the natural logarithm (base <em>e</em>) of EXPR.", new[] { "EXPR", "the expression to compute the natural logarithm." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("map", "Apply a change to a list to get back a new list with the changes.", new[] { new CDynamicFunctionOverload("Evaluates the BLOCK for each element of LIST.", new[] { "BLOCK", "a block of perl code or a perl function.", "LIST", "the perl array to enumerate." }) }));
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("oct", "Convert a string to an octal number.", new[] { new CDynamicFunctionOverload("Convert $_ to an octal number.", new string[0]), new CDynamicFunctionOverload("Convert EXPR to an octal number.", new[] { "EXPR", "a perl expression to be interpreted as an octal string.<br/>If EXPR happens to start off with 0x , interprets it as a hex string. If EXPR starts off with 0b, it is interpreted as a binary string. Leading whitespace is ignored in all three cases." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("open", "Open a file, pipe, or descriptor.", new[] { new CDynamicFunctionOverload("Opens the file in read mode whose filename is given by EXPR, and associates it with FILEHANDLE.", new[] { "FILEHANDLE", "the file handle name.", "EXPR", "the file name to be opened." }), new CDynamicFunctionOverload("Opens the file with MODE whose filename is given by EXPR, and associates it with FILEHANDLE.", new[] { "FILEHANDLE", "the file handle name.", "MODE", "the mode for the file to be opened with.", "EXPR", "the file name to be opened." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("opendir", "Open a directory.", new[] { new CDynamicFunctionOverload("Open a directory given by EXPR, and associates it with DIRHANDLE.", new[] { "DIRHANDLE", "the directory handle name", "EXPR", "the directory name to be opened." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("ord", "Find a character's numeric representation.", new[] { new CDynamicFunctionOverload("Find the numeric representation for $_.", new string[0]), new CDynamicFunctionOverload("Find the numeric representation for EXPR. If EXPR is an empty string, returns 0.", new[] { "EXPR", "a perl string." }) }));
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("pack", "Convert a list into a binary representation.", new[] { new CDynamicFunctionOverload("Takes a LIST of values and converts it into a string using the rules given by the TEMPLATE. The resulting string is the concatenation of the converted values.", new[] { "TEMPLATE", "a sequence of characters that give the order and type of values.", "LIST", "the perl string to convert." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("pop", "Remove the last element from an array and return it.", new[] { new CDynamicFunctionOverload("Remove the last element from @_ and return it.", new string[0]), new CDynamicFunctionOverload("Remove the last element from LIST and return it.", new[] { "LIST", "a perl array." }) }));


      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("pos", "Find or set the offset for the last/next m//g search.", new[] { new CDynamicFunctionOverload("Returns the offset of where the last m//g search left off for $_.", new string[0]), new CDynamicFunctionOverload("Returns the offset of where the last m//g search left off for SCALAR.", new[] { "SCALAR", "a perl string." }) }));
      // The print overloads are LIST, FILEHANDLE, then FILEHANDLE with LIST. At the second
      // argument, a selection starting at 0 skips the two one-parameter overloads and lands on the
      // third.
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("print", "Output a list to a file handle.", new[] { new CDynamicFunctionOverload("Prints LIST to STDOUT.<br/>The current value of $, (if any) is printed between each LIST item. The current value of $\\ (if any) is printed after the entire LIST has been printed.", new[] { "LIST", "a string or a list of strings." }), new CDynamicFunctionOverload("Prints $_ to FILEHANDLE.<br/>The current value of $, (if any) is printed between each list item. The current value of $\\ (if any) is printed after the entire list has been printed.", new[] { "FILEHANDLE", "the file handle to send the output." }), new CDynamicFunctionOverload("Prints LIST to FILEHANDLE.<br/>The current value of $, (if any) is printed between each LIST item. The current value of $\\ (if any) is printed after the entire LIST has been printed.", new[] { "FILEHANDLE", "the file handle to send the output.", "LIST", "a string or a list of strings." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("printf", "Output a formatted list to a file handle.", new[] { new CDynamicFunctionOverload("Prints LIST to STDOUT using a format. The first argument of the list will be interpreted as the format.<br/>The current value of $, (if any) is printed between each LIST item.", new[] { "LIST", "a string or a list of strings." }), new CDynamicFunctionOverload("Prints LIST to STDOUT using FORMAT.<br/>The current value of $, (if any) is printed between each list item.", new[] { "FORMAT", "the format to be used for each list item.", "LIST", "a string or a list of strings." }), new CDynamicFunctionOverload("Prints LIST to FILEHANDLE using FORMAT.<br/>The current value of $, (if any) is printed between each LIST item.", new[] { "FILEHANDLE", "the file handle to send the output.", "FORMAT", "the format to be used for each list item.", "LIST", "a string or a list of strings." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("push", "Append one or more elements to an array.", new[] { new CDynamicFunctionOverload("Append LIST to the end of ARRAY.", new[] { "ARRAY", "the perl array to be increased.", "LIST", "the values to be appended." }) }));
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("quotemeta", "Returns the value of an expression with all non-\"word\" characters back slashed.", new[] { new CDynamicFunctionOverload("Returns the value of EXPR with all non-\"word\" characters back slashed.", new[] { "EXPR", "the expression to be escaped." }) }));
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("rand", "Retrieve the next pseudorandom number.", new[] { new CDynamicFunctionOverload("Retrieve the next pseudorandom number between 0 and 1.", new string[0]), new CDynamicFunctionOverload("Retrieve the next pseudorandom number between 0 and EXPR", new[] { "EXPR", "the exclusive upper bound of the random number returned." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("read", "Fixed-length buffered input from a file handle.", new[] { new CDynamicFunctionOverload("Attempts to read LENGTH characters of data into the beginning of variable SCALAR from the specified FILEHANDLE. Returns the number of characters actually read, 0 at end of file, or undef if there was an error.", new[] { "FILEHANDLE", "the file handle to be read.", "SCALAR", "the variable to store the bytes read.", "LENGTH", "the number of characters to be read." }), new CDynamicFunctionOverload("Attempts to read LENGTH characters of data into variable SCALAR starting at OFFSET from the specified FILEHANDLE. Returns the number of characters actually read, 0 at end of file, or undef if there was an error", new[] { "FILEHANDLE", "the file handle to be read.", "SCALAR", "the variable to store the bytes read.", "LENGTH", "the number of characters to be read.", "OFFSET", "the start position in SCALAR.<br/>A negative OFFSET specifies placement at that many characters counting backwards from the end of the string. A positive OFFSET greater than the length of SCALAR results in the string being padded to the required size with \"\0\" bytes before the result of the read is appended." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("readdir", "Get a directory from a directory handle.", new[] { new CDynamicFunctionOverload("Returns the next directory entry for DIRHANDLE.", new[] { "DIRHANDLE", "the directory handle to be read." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("readline", "Fetch a record from a file.", new[] { new CDynamicFunctionOverload("Fetch a record from FILEHANDLE until end-of-file is reached, whereupon the subsequent call returns undef.", new[] { "FILEHANDLE", "the file handle to be read." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("readpipe", "Execute a system command and collect standard output.", new[] { new CDynamicFunctionOverload("EXPR is executed as a system command. The collected standard output of the command is returned. In scalar context, it comes back as a single (potentially multi-line) string. In list context, returns a list of lines.", new[] { "EXPR", "the system command and arguments to be executed." }) }));

      // rename declares only an overload with no parameters, as do require, rewinddir and rindex
      // below. At any argument position no overload has enough parameters, so
      // UpdateParameterInfoSelectedText leaves their hint unchanged.
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("rename", "Change a filename.", new[] { new CDynamicFunctionOverload("Change a filename.", new string[0]) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("require", "Load in external functions from a library at runtime.", new[] { new CDynamicFunctionOverload("Load in external functions from a library at runtime.", new string[0]) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("rewinddir", "Reset directory handle.", new[] { new CDynamicFunctionOverload("Reset directory handle.", new string[0]) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("rindex", "Works just like \"index\" except that it returns the position of the last occurrence of a substring in a string beginning at or before a specified position.", new[] { new CDynamicFunctionOverload("Works just like \"index\" except that it returns the position of the last occurrence of a substring in a string beginning at or before a specified position.", new string[0]) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("rmdir", "Remove a directory if that directory is empty.", new[] { new CDynamicFunctionOverload("Deletes the directory specified by $_ if that directory is empty. Returns true on success, false otherwise.", new string[0]), new CDynamicFunctionOverload("Deletes the directory specified by FILENAME if that directory is empty. Returns true on success, false otherwise.", new[] { "FILENAME", "the empty directory to be deleted." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("seek", "Reposition file pointer for random-access I/O.", new[] { new CDynamicFunctionOverload("Reposition FILEHANDLE pointer to POSITION relative to WHENCE.", new[] { "FILEHANDLE", "the file handle to move the I/O pointer.", "POSITION", "number of bytes to move the I/O pointer.", "WHENCE", " 0 to set the new position in bytes to POSITION; 1 to set it to the current position plus POSITION; and 2 to set it to EOF plus POSITION, typically negative." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("seekdir", "Reposition directory pointer.", new[] { new CDynamicFunctionOverload("Reposition DIRHANDLE pointer to POSITION.", new[] { "DIRHANDLE", "the directory handle to move the I/O pointer.", "POSITION", "offset to move the I/O pointer." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("shift", "Remove the first element of an array, and return it.", new[] { new CDynamicFunctionOverload("Remove the first element in @_, and return it, shortening the array by 1 and moving everything down.", new string[0]), new CDynamicFunctionOverload("Remove the first element in ARRAY, and return it, shortening the array by 1 and moving everything down.", new[] { "ARRAY", "the perl array to be shifted." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("sin", "Return the sine of a number.", new[] { new CDynamicFunctionOverload("Return the sine of $_.", new string[0]), new CDynamicFunctionOverload("Return the sine of EXPR", new[] { "EXPR", "a number to compute the sine." }) }));
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("sleep", "Wait for some number of seconds.", new[] { new CDynamicFunctionOverload("Wait forever.", new string[0]), new CDynamicFunctionOverload("Wait for EXPR seconds.", new[] { "EXPR", "an integer." }) }));
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("sort", "Sort a list of values.", new[] { new CDynamicFunctionOverload("Sort LIST of values in standard string comparison order.", new[] { "LIST", "the perl array to be sorted." }), new CDynamicFunctionOverload("Sort LIST of values based on result from BLOCK.", new[] { "LIST", "the perl array to be sorted.", "BLOCK", "the name of a subroutine or an anonymous, in-line sort subroutine that returns an integer less than, equal to, or greater than 0 , depending on how the elements of the list are to be ordered." }) }));

      // The four splice overloads take one to four parameters in order. At the third argument
      // (ParameterIndex 2), a selection at 0 moves past overloads 0 and 1 to overload 2.
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("splice", "Add or remove elements anywhere in an array.", new[] { new CDynamicFunctionOverload("Remove all elements from ARRAY and returns the elements removed.", new[] { "ARRAY", "the perl array to be cleared." }), new CDynamicFunctionOverload("Removes all elements from ARRAY beginning at and after OFFSET and returns the elements removed.", new[] { "ARRAY", "the perl array to be cleared.", "OFFSET", "the index to be begin removing elements." }), new CDynamicFunctionOverload("Removes LENGTH elements from ARRAY beginning at and after OFFSET and returns the elements removed.", new[] { "ARRAY", "the perl array to be cleared.", "OFFSET", "the index to be begin removing elements.", "LENGTH", "the number of elements to remove." }), new CDynamicFunctionOverload("Removes LENGTH elements from ARRAY beginning at and after OFFSET and replaces them with LIST and returns the elements removed.", new[] { "ARRAY", "the perl array to be cleared.", "OFFSET", "the index to be begin removing elements.", "LENGTH", "the number of elements to remove.", "LIST", "the perl array whose elements will be inserted." }) }));

      // split goes from zero to three parameters, so as the argument position grows the selection
      // can step forward one overload at a time.
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("split", "Split up a string using a regular expression delimiter.", new[] { new CDynamicFunctionOverload("Splits $_ base on whitespace (after skipping any leading whitespace) and returns that list.", new string[0]), new CDynamicFunctionOverload("Splits $_ based on PATTERN and returns that list.", new[] { "PATTERN", "the regular expression for matching delimiting characters. Anything matching PATTERN is taken to be a delimiter separating the fields." }), new CDynamicFunctionOverload("Splits EXPR based on PATTERN and returns that list.", new[] { "PATTERN", "the regular expression for matching delimiting characters. Anything matching PATTERN is taken to be a delimiter separating the fields.", "EXPR", "the string to be split into a list." }), new CDynamicFunctionOverload("Splits EXPR based on PATTERN into LIMIT fields and returns that list.", new[] { "PATTERN", "the regular expression for matching delimiting characters. Anything matching PATTERN is taken to be a delimiter separating the fields.", "EXPR", "the string to be split into a list.", "LIMIT", "the maximum number of fields the EXPR will be split into." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("sprintf", "Formatted print into a string.", new[] { new CDynamicFunctionOverload("Returns a string FORMAT of EXPR.", new[] { "FORMAT", "the format to be used on EXPR.", "EXPR", "the string to be formatted." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("sqrt", "Square root function.", new[] { new CDynamicFunctionOverload("Return the positive square root of $_.", new string[0]), new CDynamicFunctionOverload("Return the positive square root of EXPR.", new[] { "EXPR", "the number to be square rooted." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("srand", "Seed the random number generator.", new[] { new CDynamicFunctionOverload("Sets EXPR as the random number seed for the \"rand\" operator and returns it.", new[] { "EXPR", "the random number seed." }) }));

      // The last three stat overloads each take one parameter, so stepping forward from overload 0
      // stops at the first of them, EXPR.
      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("stat", "Get a file's status information.", new[] { new CDynamicFunctionOverload("Returns a 13-element list giving the status info for a file with name $_.", new string[0]), new CDynamicFunctionOverload("Returns a 13-element list giving the status info for a file with name EXPR.", new[] { "EXPR", "the name of the file to return it's status." }), new CDynamicFunctionOverload("Returns a 13-element list giving the status info for FILEHANDLE", new[] { "FILEHANDLE", "an open file handle." }), new CDynamicFunctionOverload("Returns a 13-element list giving the status info for DIRHANDLE", new[] { "DIRHANDLE", "an open directory handle." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("substr", "Get or alter a portion of a string.", new[] { new CDynamicFunctionOverload("Extracts a substring out of EXPR starting at OFFSET to the end of the string and returns it.", new[] { "EXPR", "the string to extract a substring.", "OFFSET", "the index to begin extracting." }), new CDynamicFunctionOverload("Extracts a substring out of EXPR that is LENGTH characters long starting at OFFSET.", new[] { "EXPR", "the string to extract a substring.", "OFFSET", "the index to begin extracting.", "LENGTH", "the number of characters to extract." }), new CDynamicFunctionOverload("Replaces LENGTH characters in EXPR starting at OFFSET with REPLACEMENT and returns the removed substring.", new[] { "EXPR", "the string to extract a substring.", "OFFSET", "the index to begin extracting.", "LENGTH", "the number of characters to extract.", "REPLACEMENT", "the string to be inserted." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("system", "Run a separate program.", new[] { new CDynamicFunctionOverload("Run a separate PROGRAM.", new[] { "PROGRAM", "a string or list of commands to be executed." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("truncate", "Shorten a file.", new[] { new CDynamicFunctionOverload("Truncates the file named by EXPR, to the specified LENGTH.", new[] { "EXPR", "the name of the file to be truncated.", "LENGTH", "the new file length in bytes." }), new CDynamicFunctionOverload("Truncates the file opened on FILEHANDLE to the specified LENGTH. The position in the file of FILEHANDLE is left unchanged.", new[] { "FILEHANDLE", "an open file handle.", "LENGTH", "the new file length in bytes." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("uc", "Return upper-case version of a string.", new[] { new CDynamicFunctionOverload("Returns an uppercased version of $_.", new string[0]), new CDynamicFunctionOverload("Returns an uppercased version of EXPR.", new[] { "EXPR", "the string to be uppercased." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("ucfirst", "Return a string with just the next letter in upper case.", new[] { new CDynamicFunctionOverload("Returns the value of $_ with the first character in uppercase.", new string[0]), new CDynamicFunctionOverload("Returns the value of EXPR with the first character in uppercase.", new[] { "EXPR", "the string to have the first character in uppercase." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("unlink", "Deletes a list of files.", new[] { new CDynamicFunctionOverload("Deletes LIST of files.", new[] { "LIST", "names of files to be deleted." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("unpack", "Convert binary structure into normal perl variables.", new[] { new CDynamicFunctionOverload("Takes a binary EXPR and converts it into normal perl variables using the rules given by the TEMPLATE. The string is broken into chunks described by the TEMPLATE. Each chunk is converted separately to a perl value.", new[] { "TEMPLATE", "a sequence of characters that give the order and type of values.", "EXPR", "the binary structure to divide into converted chunks." }) }));

      oTempFunctionInfo.Add(new CDynamicFunctionDeclaration("unshift", "Prepend more elements to the beginning of a list.", new[] { new CDynamicFunctionOverload("Prepend LIST to the beginning of ARRAY.", new[] { "ARRAY", "the array to insert more elements.", "LIST", "the list of items to be inserted." }) }));

      // Rows are loaded in declaration order once all declarations are built.
      foreach (CDynamicFunctionDeclaration functions in oTempFunctionInfo)
      {
        // Column order must stay name, quick info, member info, parameter info, because the rest
        // of the class reads the columns by index 0 to 3.
        m_oPerlFunctionInfo.LoadDataRow(new object[] { functions.Name, functions.QuickInfo, functions.GetMemberListInfo(), functions.GetParameterListInfo() }, true);
      }

      m_oPerlFunctionInfo.EndInit();
      m_oPerlFunctionInfo.AcceptChanges();
    }

    /// <summary>
    /// Returns an array with one item per matching dictionary entry, each using the given image
    /// index and the entry's description.
    /// </summary>
    private IEnumerable<IntelliPromptMemberListItem> CreateMemberList(SortedDictionary<string, string> oInfo, string strTokenText, int imageIndex)
    {
      // Matches anywhere in the keyword, ignoring case, so "ea" finds both "each" and "rand". An
      // empty token text matches every keyword.
      return oInfo.Where(kvp => kvp.Key.IndexOf(strTokenText, StringComparison.OrdinalIgnoreCase) != -1)
        .Select(kvp => new IntelliPromptMemberListItem(kvp.Key, imageIndex, kvp.Value)).ToArray();
    }
    #endregion
  }
}
