/*
 * Adds HTML editing support to a SyntaxEditor dynamic language: outlining for embedded CSS and
 * JScript blocks, collapsed-node text, IntelliPrompt lists of tags, attributes and attribute
 * values, and automatic closing of element tags. The constructors build an in-memory tag table
 * once, and the list and tag-completion code reads it afterwards. The key-typed and trigger
 * handlers reload the editor settings on every call; they may turn off lexical parsing or stop
 * early before doing any prompting. From there, control goes by the ID of the token left of the
 * caret, either to ShowIntelliPromptMemberList or to CompleteElementTag. Both of these walk
 * TextStreams opened at the caret, through small helpers that look backward or forward in the
 * token stream.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ActiproSoftware.ComponentModel;
using ActiproSoftware.SyntaxEditor;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Token IDs from the lexer are compared against the Tokens enum at the end of the class, so
    /// that enum has to agree with the IDs the loaded language definition gives its tokens.
    /// </summary>
    public class HtmlDynamicSyntaxLanguage : DynamicOutliningSyntaxLanguage
    {
        #region Members

        /// <summary>
        /// Holds one row per known tag. Columns by index: 0 tagname (primary key), 1 pretext, 2
        /// posttext, 3 attributes, 4 attrDict. The list and completion code read these by index, so
        /// the column order set in LoadHtmlTags must not change.
        /// </summary>
        private DataTable m_oTagInfo;
        /// <summary>
        /// The section name and the two names below are joined with a dot, giving setting keys such
        /// as "TextEditorOptions.DisableColorPrompt".
        /// </summary>
        private const string m_strSection = "TextEditorOptions";
        private const string m_strNoColorPrompt = "DisableColorPrompt";
        private const string m_strNoHTMLPrompt = "DisableHTMLPrompt";

        /// <summary>
        /// Keys listed here end OnSyntaxEditorKeyTyped before any token inspection, so navigation,
        /// deletion and modifier keys never open a list or insert text.
        /// </summary>
        private readonly HashSet<Keys> m_oIgnoreKeys = new HashSet<Keys>
        {
            Keys.Shift,
            Keys.ShiftKey,
            Keys.Control,
            Keys.ControlKey,
            Keys.Capital,
            Keys.Alt,
            Keys.Delete,
            Keys.Home,
            Keys.End,
            Keys.Escape,
            Keys.Insert,
            Keys.Left,
            Keys.Right,
            Keys.Up,
            Keys.Down,
            Keys.Next,
            Keys.Prior,
            Keys.Back
        };

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// The tag table is built here, but the settings are not loaded yet: both flags stay false
        /// until Refresh or one of the editor event handlers calls LoadSettings.
        /// </summary>
        public HtmlDynamicSyntaxLanguage()
        {
            LoadHtmlTags();
        }

        /// <summary>
        /// Passes key and secure to the base dynamic language and then builds the same tag table as
        /// the parameterless constructor.
        /// </summary>
        public HtmlDynamicSyntaxLanguage(string key, bool secure) : base(key, secure)
        {
            LoadHtmlTags();
        }
        #endregion
        #region Public

        /// <summary>
        /// Rereads the two settings flags from persisted form settings, so that changes take effect
        /// before the next editor event.
        /// </summary>
        public void Refresh()
        {
            LoadSettings();
        }

        #endregion
        #region Private

        /// <summary>
        /// Reloads the settings store on each call. DisablePrompt is read only when highlighting
        /// stays on; otherwise it keeps its last value. The handlers check
        /// DisablePromptANDHighlight first, so in that case the stale value is never consulted.
        /// </summary>
        private void LoadSettings()
        {
            CGlobalVariables.Singleton.FormSettings.Load();
            DisablePromptANDHighlight = CGlobalVariables.Singleton.FormSettings.GetSetting(m_strSection + "." + m_strNoColorPrompt, false);
            if (!DisablePromptANDHighlight)
            {
                DisablePrompt = CGlobalVariables.Singleton.FormSettings.GetSetting(m_strSection + "." + m_strNoHTMLPrompt, false);
            }
        }

        public bool DisablePromptANDHighlight { get; set; }
        public bool DisablePrompt { get; set; }
        #endregion
        /// <summary>
        /// Chooses an outlining action for the token at the stream position without consuming it.
        /// The switch key is the token's language key and token key, e.g. "CSS" + "_" +
        /// "PropertyStartToken". Each Start needs a later End with the same outlining key.
        /// </summary>
        public override void GetTokenOutliningAction(TokenStream tokenStream, ref string outliningKey, ref OutliningNodeAction tokenAction)
        {
            IToken token = tokenStream.Peek();

            switch(token.Language.Key + "_" + token.Key)
            {
                case "CSS_PropertyStartToken":
                    
                    outliningKey = "CSS_PropertyBlock";
                    tokenAction = OutliningNodeAction.Start;
                    break;
        
                case "CSS_PropertyEndToken":
                    
                    outliningKey = "CSS_PropertyBlock";
                    tokenAction = OutliningNodeAction.End;
                    break;
        
                case "CSS_CommentStartToken":
                    
                    outliningKey = "CSS_Comment";
                    tokenAction = OutliningNodeAction.Start;
                    break;
                    
                case "CSS_CommentEndToken":
                    
                    outliningKey = "CSS_Comment";
                    tokenAction = OutliningNodeAction.End;
                    break;
                    
                case "JScript_OpenCurlyBraceToken":

                    outliningKey = "JScript_CodeBlock";
                    tokenAction = OutliningNodeAction.Start;
                    break;

                case "JScript_CloseCurlyBraceToken":

                    outliningKey = "JScript_CodeBlock";
                    tokenAction = OutliningNodeAction.End;
                    break;
                    
                case "JScript_MultiLineCommentStartToken":
                    
                    outliningKey = "JScript_MultiLineComment";
                    tokenAction = OutliningNodeAction.Start;
                    break;
                    
                case "JScript_MultiLineCommentEndToken":
                    
                    outliningKey = "JScript_MultiLineComment";
                    tokenAction = OutliningNodeAction.End;
                    break;
                    
                default:
                {
                    // Any other token keeps the action it came in with. The only change is to
                    // clear an already set action when a multiline token borders a token in the
                    // ASPDirectiveResponseWriteState lexical state.
                    if (tokenAction != OutliningNodeAction.None)
                    {
                        if (token.HasFlag(LexicalParseFlags.EndOfMultiLine))
                        {
                            // Position 0 has no earlier token to read back to, so the check is
                            // skipped there.
                            if (tokenStream.Position > 0)
                            {
                                IToken previousToken = tokenStream.ReadReverse();
                                // The lexical state is cast to IKeyedLogicalTreeNode only to read
                                // its Key for comparison.
                                if (((IKeyedLogicalTreeNode)previousToken.LexicalState).Key == "ASPDirectiveResponseWriteState")
                                {
                                    outliningKey = null;
                                    tokenAction = OutliningNodeAction.None;
                                }
                            }
                        }
                        else if (token.HasFlag(LexicalParseFlags.StartOfMultiLine))
                        {
                            // Read steps past the current token so that the Peek below sees the
                            // token after it; the IsDocumentEnd test keeps that Peek from running
                            // off the end.
                            tokenStream.Read();
                            if (tokenStream.IsDocumentEnd == false)
                            {
                                IToken nextToken = tokenStream.Peek();
                                if (((IKeyedLogicalTreeNode)nextToken.LexicalState).Key == "ASPDirectiveResponseWriteState")
                                {
                                    outliningKey = null;
                                    tokenAction = OutliningNodeAction.None;
                                }
                            }
                        }
                    }

                    break;
                }
            }
        }
        /// <summary>
        /// Handles the language's named triggers. Settings are reloaded first, so a changed option
        /// applies from the very next trigger.
        /// </summary>
        protected override void OnSyntaxEditorTriggerActivated(SyntaxEditor syntaxEditor, TriggerEventArgs e)
        {
            LoadSettings();

            if(DisablePromptANDHighlight)
            {

                // Lexical parsing is switched off for the whole document, and nothing in this
                // class turns it back on.
                syntaxEditor.Document.LexicalParsingEnabled = false;
                return;
            }

            if(DisablePrompt)
                return;
        
            switch(e.Trigger.Key)
            {
                case "TagAutoCompleteTrigger":
        
                    // The base handler runs first; tag completion is then skipped when the
                    // selection is read-only.
                    base.OnSyntaxEditorTriggerActivated(syntaxEditor, e);

                    if(syntaxEditor.SelectedView.Selection.IsReadOnly)
                        return;

                    CompleteElementTag(syntaxEditor, syntaxEditor.Caret.Offset);

                    break;
        
                case "TagListTrigger":
                    ShowIntelliPromptMemberList(syntaxEditor);
        
                    break;
        
                case "TagAttributeValueListTrigger":
                { 
                    // Puts a quote before and after the caret, leaving the caret between them, so
                    // that the list opened next sees the opening quote as the token to its left.
                    syntaxEditor.SelectedView.InsertSurroundingText("\"", "\"");
                    ShowIntelliPromptMemberList(syntaxEditor);
                    break;
                }
            }
        }
        
        /// <summary>
        /// Sets the text that stands in for a collapsed node, keyed by the node's parse-data key. A
        /// node with no ParseData, or with any other key, keeps its CollapsedText unchanged.
        /// </summary>
        public override void SetOutliningNodeCollapsedText(ActiproSoftware.SyntaxEditor.OutliningNode node)
        {
            if (node.ParseData != null)
            {
                switch(node.ParseData.Key)
                {
                    case "HTML_ElementBlock":
                        node.CollapsedText = ">...<";
                        break;
                
                    case "CSS_Comment":
                    case "JScript_MultiLineComment":
                        node.CollapsedText = "/**/";
                        break;
                
                    case "CSS_PropertyBlock":
                        node.CollapsedText = "{...}";
                        break;
                }
            }
        }


        /// <summary>
        /// Runs after each typed key. The settings gates work as in the trigger handler. After that
        /// the method finds the token just left of the caret, skipping a run of tabs, and then may
        /// re-indent after an Enter, close a tag or directive, or open a list.
        /// </summary>
        protected override void OnSyntaxEditorKeyTyped(ActiproSoftware.SyntaxEditor.SyntaxEditor syntaxEditor, ActiproSoftware.SyntaxEditor.KeyTypedEventArgs e)
        {
            LoadSettings();

            if (DisablePromptANDHighlight)
            {
                syntaxEditor.Document.LexicalParsingEnabled = false;
                return;
            }

            if (DisablePrompt)
                return;



            base.OnSyntaxEditorKeyTyped(syntaxEditor, e);

            // Any key whose text contains "Control" or "Shift", such as "Z, Control", returns here
            // along with the ignored keys, so modified keystrokes never prompt.
            if (m_oIgnoreKeys.Contains(e.KeyData) || e.KeyData.ToString().Equals("ShiftKey, Shift") || e.KeyData.ToString().Equals("ControlKey, Control")
                || e.KeyData.ToString().Equals("Z, Control") || e.KeyData.ToString().Equals("Y, Control") || e.KeyData.ToString().Contains("Control") || e.KeyData.ToString().Contains("Shift"))
                return;

            // i counts characters back from the caret. Without leading tabs, t is the token at
            // caret-1 and the second-last token is at caret-2. With a tab token of length 2, t
            // becomes the token at caret-3 and the second-last token the one at caret-4.
            int i = 1;
            IToken t = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - i);
            var tokenText = syntaxEditor.Document.GetTokenText(t);

            int tabCount = 0;
            if (tokenText.StartsWith("\t"))
            {
                // tabCount takes the whole token length, which counts as tabs only when the token
                // is made of tabs alone; it later rebuilds the indentation.
                tabCount = tokenText.Length;
                i += tabCount;
                t = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - i++);
                tokenText = syntaxEditor.Document.GetTokenText(t);
            }
            else i++;

            var SecondLastToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - i);
            var SecondLastTokenText = syntaxEditor.Document.GetTokenText(SecondLastToken);

            // Covers Enter pressed between ">" and an end tag, as in "<div>|</div>". The current
            // line is cleared, one more tab than tabCount goes before the caret, and a newline
            // plus the old indentation goes after it, so the end tag drops to its own line.
            if (tokenText.Equals("\n") && new[] { ">" }.Contains(SecondLastTokenText) && IsNextProperty(syntaxEditor, (int)Tokens.EndTagDefault))
            {
                var indentation = new string('\t', tabCount);
                syntaxEditor.SelectedView.DeleteToLineStart();
                syntaxEditor.SelectedView.InsertSurroundingText(indentation + '\t', '\n' + indentation);
            }

            // t may be the token before the tabs, not the one just typed, so these cases can also
            // fire after an Enter that followed such a token.
            switch(t.ID)
            {
                // After a style start tag ends, the closing tag is added unless a style or script
                // end tag already follows the caret.
                case (int)Tokens.CSSStartTagEnd:
                    if (syntaxEditor.Caret.Offset > 0)
                        if (!IsNextProperty(syntaxEditor, (int)Tokens.CSSEndTagStart) && !IsNextProperty(syntaxEditor, (int)Tokens.JScriptEndTagStart))
                            CompleteElementTag(syntaxEditor, syntaxEditor.Caret.Offset);
                    break;

                case (int)Tokens.JScriptStartTagEnd:
                    if (syntaxEditor.Caret.Offset > 0)
                        if (!IsNextProperty(syntaxEditor, (int)Tokens.CSSEndTagStart) && !IsNextProperty(syntaxEditor, (int)Tokens.JScriptEndTagStart))
                            CompleteElementTag(syntaxEditor, syntaxEditor.Caret.Offset);
                    break;

                case (int)Tokens.BRASATECScriptDirectiveStart:

                    // The search starts one character back and looks forward for the directive end
                    // that matches t; the directive is completed only when no such end is found.
                    if (syntaxEditor.Caret.Offset > 0 && !syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset - 1).GoToNextMatchingToken(t, (int)Tokens.BRASATECScriptDirectiveEnd))
                    {
                        if(e.KeyChar != '[')
                        {
                            // Inserts a space before the caret and " %]" after it. The member list
                            // is then aborted so it does not stay open over the completed
                            // directive.
                            syntaxEditor.SelectedView.InsertSurroundingText(" ", " %]");
                        
                            if(syntaxEditor.IntelliPrompt.MemberList.Visible)
                                syntaxEditor.IntelliPrompt.MemberList.Abort();
                        }
                    }
                    break;

                case (int)Tokens.StartTagAttributeStringValueDefault:
                {
                    // When the value token is "=" with a quote two characters back and another
                    // quote at the caret, one Backspace removes the character just typed; in every
                    // other case the value list opens.
                    if (tokenText.Equals("=") &&
                        syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset - 2).Character.Equals('"') &&
                        syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset).Character.Equals('"'))
                    {
                        syntaxEditor.SelectedView.Backspace();
                    }
                    else
                        ShowIntelliPromptMemberList(syntaxEditor);
                    break; 
                }

                case (int)Tokens.StartTagStart:
                case (int)Tokens.StartTagAttributeName:
                case (int)Tokens.StartTagAttribute:
                case (int)Tokens.StartTagName:
                    ShowIntelliPromptMemberList(syntaxEditor);
                    break;
            }

            // This reuses t, so after a tab run it tests the token before the tabs. A "[" there
            // opens the list, which then offers the "[% %]" item.
            string token = syntaxEditor.Document.GetTokenText(t);
            if (token == "[")
            {
                ShowIntelliPromptMemberList(syntaxEditor);
            }
        }

        /// <summary>
        /// Opens a stream at the caret and skips whitespace tokens. It returns true only if the
        /// next token's ID equals tokenType; it returns false at the document end or when no token
        /// is found.
        /// </summary>
        private bool IsNextProperty(SyntaxEditor syntaxEditor, int tokenType)
        {
            var stream = syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset);
            if(!stream.GoToNextNonWhitespaceToken())
                return false;

            IToken nextToken = stream.Token;
            if (nextToken == null || tokenType != nextToken.ID)
                return false;

            return true;
        }

        /// <summary>
        /// Rebuilds the member list from scratch for the token ending just left of the caret. Tag,
        /// attribute-name and attribute-value cases each fill additions with their own items. Every
        /// path except the early returns ends by showing the list, and only when it holds at least
        /// one item. It always returns true.
        /// </summary>
        public override bool ShowIntelliPromptMemberList(SyntaxEditor syntaxEditor)
        {
            List<IntelliPromptMemberListItem> additions = new List<IntelliPromptMemberListItem>(2000);

            IToken activeToken;
            // The token at caret-1 is the one that was just typed or that ends at the caret; its
            // range is also where the list is shown.
            activeToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - 1);
            IntelliPromptMemberList list = syntaxEditor.IntelliPrompt.MemberList;

            string tokenText = syntaxEditor.Document.GetTokenText(activeToken);
            // Image indexes point into SyntaxEditor.ReflectionImageList, which is assigned to the
            // list further down.
            int imageIndex = 43;
            // Aborting and clearing first drops any list still open. Resetting the allowed
            // characters undoes the extra characters the tag case adds.
            list.Abort();
            list.Clear();
            list.ResetAllowedCharacters();

            switch (activeToken.ID)
            {
                case (int)Tokens.StartTagAttributeName:
                case (int)Tokens.StartTagAttribute:
                    {
                        imageIndex = 44;
                        string tag = GetTagClosestLeft(syntaxEditor);
                        // The tag name is trimmed before lookup; when no row comes back, nothing
                        // is added and the list is not shown.
                        DataRow[] rows = CDynamicLanguageResources.FindAllRowsWithAll(m_oTagInfo, tag.Trim());

                        if (rows.Length == 0)
                            break;

                        // Column 3 holds the attribute names. Each item inserts name=" before the
                        // caret and a closing quote after it; for a row "a" that gives href="|".
                        string[] attrs = rows[0].Field<string[]>(3);
                        additions.AddRange(attrs.Select(str => new IntelliPromptMemberListItem(str, imageIndex, null, str + "=\"", "\"")));
                        list.RequiresExactMatch = false;
                        break;
                    }

                case (int)Tokens.StartTagAttributeStringValueStart:
                case (int)Tokens.StartTagAttributeStringValueDefault:
                    {
                        // When the value token is exactly =" or a single space, one character is
                        // removed and the method returns without showing a list.
                        if (activeToken.ID == (int)Tokens.StartTagAttributeStringValueDefault)
                        {
                            if (tokenText.Equals("=\"") || tokenText.Equals(" "))
                            {
                                syntaxEditor.SelectedView.Backspace();
                                return true;
                            }
                        }

                        imageIndex = 44;

                        string attrname = GetPrevProperty(syntaxEditor);
                        int offset = syntaxEditor.Caret.Offset;

                        // Get Stream
                        var stream = syntaxEditor.Document.GetTextStream(offset);
                        
                        // The pattern is not anchored, so it matches any token text that contains
                        // an equals sign followed by a quote, with optional whitespace on either
                        // side. The loop steps backward over tokens until the one before the
                        // stream position matches.
                        string pat = @"[\s\r]*=[\s\r]*""";
                        // Instantiate the regular expression object.
                        Regex r = new Regex(pat, RegexOptions.None);

                        // Check until valid
                        while(!r.IsMatch(syntaxEditor.Document.GetTokenText(stream.PeekTokenReverse())))
                        {
                            // Read backword to skip invalid token
                            stream.ReadTokenReverse();
                        }

                        // Get the key section
                        attrname = syntaxEditor.Document.GetTokenText(stream.ReadTokenReverse());
                        
                        // If we can't find key token, we are ready to validate
                        if(attrname.Equals(@"=" + '"'))
                        {
                            // read and ignore space token
                            attrname = syntaxEditor.Document.GetTokenText(stream.ReadTokenReverse());
                            // Reached when =" is a token on its own, as in href followed by =". In
                            // that case the name is the token read back before it, so attrname
                            // becomes "href".
                            stream.ReadToken();
                        }

                        string tag = GetTagClosestLeft(syntaxEditor);
                        // Single quotes in the tag are doubled because the DataTable filter
                        // expression quotes string literals with them.
                        DataRow[] rows = m_oTagInfo.Select("tagname = '" + tag.Replace("'", "''") + "'");

                        if (rows.Length == 0)
                            break;

                        // Column 4 maps attribute names to allowed values. A null dictionary, or
                        // an attribute missing from it, returns true with the list already cleared
                        // and not shown.
                        Dictionary<string, string[]> attrDict = rows[0].Field<Dictionary<string, string[]>>(4);

                        if (attrDict == null)
                            return true;

                        string[] values = new string[0];

                        if (!attrDict.TryGetValue(attrname, out values))
                            return true;

                        // For the string-value-start token each item inserts =" before the value;
                        // for the default value token it inserts the value alone.
                        string preText = activeToken.ID == (int)Tokens.StartTagAttributeStringValueStart ? "=\"" : "";

                        additions.AddRange(values.Select(str => new IntelliPromptMemberListItem(str, imageIndex, null, preText + str, ""))
                            .ToArray());

                        list.RequiresExactMatch = false;
                        break;
                    }

                case (int)Tokens.StartTagStart:
                case (int)Tokens.StartTagName:
                case (int)Tokens.Default:
                {
                    // IndexOf on the fixed text succeeds when the typed text is part of "<!--",
                    // e.g. "<" or "<!", and also when it is empty, since an empty string is found
                    // at index 0.
                    if ("<!--".IndexOf(tokenText, StringComparison.OrdinalIgnoreCase) != -1)
                        additions.Add(new IntelliPromptMemberListItem("<!-- -->", 45, null, "<!-- ", " -->"));

                    imageIndex = 43;

                    bool hasLeftBracket = activeToken.ID == (int)Tokens.StartTagStart;
                    string preText = hasLeftBracket ? "<" : "";
                    string postText = "";
                    // A lone "<" is cleared so the lookup uses an empty prefix. postText repeats
                    // as many tabs as the token at caret-2 has characters, and gets a leading
                    // newline unless a newline already follows. For "\t\t<" followed by text it
                    // becomes "\n\t\t".
                    if (tokenText.Equals("<"))
                    {
                        tokenText = "";
                        var SecondLastToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset - 2);
                        var SecondLastTokenText = syntaxEditor.Document.GetTokenText(SecondLastToken);

                        var nextToken = syntaxEditor.Document.Tokens.GetTokenAtOffset(syntaxEditor.Caret.Offset);
                        var nextTokenText = syntaxEditor.Document.GetTokenText(nextToken);

                        postText = new string('\t', SecondLastTokenText.Length);
                        if (!nextTokenText.Equals("\n"))
                            postText = '\n' + postText;
                    }

                    // Column 0 is the name shown in the list. Column 1 is inserted before the
                    // caret, after "<" when the token is a start-tag start, and postText goes
                    // after the caret.
                    additions.AddRange(CDynamicLanguageResources.FindAllRowsWithAll(m_oTagInfo, tokenText.Trim())
                        .Select(d => new IntelliPromptMemberListItem(d.Field<string>(0), imageIndex, null, preText + d.Field<string>(1), postText))
                        .ToArray());

                    imageIndex = 52;

                    // Offered as soon as the typed text contains "[", "%" or "]".
                    if (tokenText.IndexOfAny("[%]".ToCharArray()) != -1)
                        additions.Add(new IntelliPromptMemberListItem("[% %]", imageIndex, null, "[% ", " %]"));

                    // Like the comment item, this matches when the typed text is part of either
                    // fixed string, so partial input such as "[%" or "End" brings it up.
                    if ("[% Begin Unverified Perl".IndexOf(tokenText, StringComparison.OrdinalIgnoreCase) != -1 ||
                        "End Unverified %]".IndexOf(tokenText, StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        additions.Add(new IntelliPromptMemberListItem("[% Begin Unverified Perl   End Unverified %]", imageIndex, null, "[% Begin Unverified Perl\r\n", "\r\nEnd Unverified %]"));
                    }
                    
                    // These characters are added so that typing them narrows the list instead of
                    // closing it, which lets "[% " and "<!--" be typed while the list is open.
                    list.AllowedCharacters.Add('!');
                    list.AllowedCharacters.Add('-');
                    list.AllowedCharacters.Add('%');
                    list.AllowedCharacters.Add('[');
                    list.AllowedCharacters.Add(']');
                    list.AllowedCharacters.Add(' ');
                    list.RequiresExactMatch = true;
                        
                    break;
                }
            }

            list.AddRange(additions.ToArray());
            list.ImageList = SyntaxEditor.ReflectionImageList;

            if (list.Count > 0)
                list.Show(activeToken.StartOffset, activeToken.Length);

            return true;
        }

        /// <summary>
        /// Searches backward from the caret for the nearest attribute token and returns its text,
        /// or "" when there is none.
        /// </summary>
        private string GetPrevProperty(SyntaxEditor syntaxEditor)
        {
            var stream = syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset);
            if (!stream.GoToPreviousTokenWithID((int) Tokens.StartTagAttribute))
                return "";

            return syntaxEditor.Document.GetTokenText(stream.ReadToken());
        }

        /// <summary>
        /// Goes back character by character from the start of the caret's token until it reads
        /// "&lt;", then skips the token that starts there. The tokens after it are concatenated
        /// until one is a single space or has ID -1, so "&lt;input type=" yields "input".
        /// </summary>
        private string GetTagClosestLeft(SyntaxEditor syntaxEditor)
        {
            var stream = syntaxEditor.Document.GetTextStream(syntaxEditor.Caret.Offset);
            stream.GoToCurrentTokenStart();
            char ch = '\0';
            while (ch != '<')
                ch = stream.ReadCharacterReverse();
            stream.ReadToken();

            string tag = "";
            IToken token = stream.ReadToken();
            while (!syntaxEditor.Document.GetTokenText(token).Equals(" ") && token.ID != -1)
            {
                tag += syntaxEditor.Document.GetTokenText(token);
                token = stream.ReadToken();
            }

            return tag;
        }

        /// <summary>
        /// Inserts the closing tag after a start tag that has just ended at offset. It does nothing
        /// when the ToggleAutocomplete setting is true, or when enough matching end tags already
        /// follow. Example: "&lt;p&gt;&lt;b&gt;|" counts c = 1 going back, finds no end tags going
        /// forward, and inserts "&lt;/b&gt;". "&lt;div&gt;|&lt;/div&gt;" counts c = 1, the "div"
        /// end tag brings it to 0, and nothing is inserted.
        /// </summary>
        private void CompleteElementTag(SyntaxEditor syntaxEditor, int offset)
        {
            // LoadSettings runs for the other flags, but this method reads its own separate
            // ToggleAutocomplete key.
            LoadSettings();
            if (CGlobalVariables.Singleton.FormSettings.GetSetting("SyntaxEditorForm.ToggleAutocomplete", false))
                return;
            
            string begtag = null;

            TextStream stream = syntaxEditor.Document.GetTextStream(offset);
            if (!stream.GoToPreviousToken())
                return;

            // Goes on only when the token right before offset is an HTML, style or script
            // start-tag end one character wide and ending at offset, i.e. the ">" just typed.
            if ((stream.Token.ID != (int)Tokens.StartTagEnd && stream.Token.ID != (int)Tokens.CSSStartTagEnd && stream.Token.ID != (int)Tokens.JScriptStartTagEnd) || offset - stream.Offset != 1)
                return;

            int c = 0;
            bool bfound = false;

            // This walks back to the start of the document. c counts the start tags on the way
            // that equal begtag, less its end tags. begtag keeps the nearest one; style and script
            // start tags map to "style" and "script".
            while (stream.GoToPreviousToken())
            {
                switch (stream.Token.ID)
                {
                    case (int)Tokens.CSSStartTagStart:
                    case (int)Tokens.JScriptStartTagStart:
                    case (int)Tokens.StartTagName:

                        string name;
                        // Style and script start tags have their own token types with no name
                        // token, so their names are supplied here and can be matched against end
                        // tags and table rows.
                        if (stream.Token.ID == (int)Tokens.JScriptStartTagStart)
                            name = "script";
                        else if (stream.Token.ID == (int)Tokens.CSSStartTagStart)
                            name = "style";
                        else
                            name = stream.TokenText.Trim();

                        if (begtag == null)
                            begtag = name;

                        if (name == begtag)
                            c++;
                        // bfound is set by any start tag, not only by ones named begtag.
                        bfound = true;
                        break;

                    case (int)Tokens.EndTagDefault:
                        if (begtag == stream.TokenText.Trim())
                            c--;
                        break;
                }
            }

            // Return if couldn't find any start tag
            if (begtag == null)
                return;

            // The forward scan starts again at offset. End tags named begtag lower c; the first
            // end tag with a different name stops the scan. For "<div><div>|</div>", c goes 2
            // going back and 1 going forward, so "</div>" is still inserted.
            stream.Offset = offset;
            bool bclosefound = false;

            while (!stream.IsAtDocumentEnd)
            {
                switch (stream.Token.ID)
                {
                    case (int)Tokens.EndTagDefault:
                        if (begtag == stream.TokenText.Trim())
                            c--;
                        else
                            bclosefound = true;

                        break;
                }

                if (bclosefound)
                    break;

                stream.GoToNextToken();
            }

            // The primary key on tagname lets Find look a row up directly by name; unknown names
            // fall back to a built "</name>" string.
            DataRow drow = m_oTagInfo.Rows.Find(begtag);
            if (bfound && c == 0)
                return;

            if (drow == null)
                syntaxEditor.SelectedView.InsertSurroundingText(null, "</" + begtag + ">");
            else
                syntaxEditor.SelectedView.InsertSurroundingText(null, drow.Field<string>(2));
        }

        #region Styling

        private void LoadHtmlTags()
        {
            // A unique column doubles as the primary key, so each tag name can appear once and
            // Rows.Find works on it.
            DataColumn unique = new DataColumn
            {
                ColumnName = "tagname",
                Unique = true,
                DataType = typeof (string)
            };

            m_oTagInfo = new DataTable();
            m_oTagInfo.Columns.Add(unique);
            // pretext repeats the tag name in every row. posttext is the closing text used by
            // CompleteElementTag: "" for "hr" and null for "br".
            m_oTagInfo.Columns.Add(new DataColumn("pretext", typeof (string)));
            m_oTagInfo.Columns.Add(new DataColumn("posttext", typeof (string)));
            m_oTagInfo.Columns.Add(new DataColumn("attributes", typeof(string[])));
            m_oTagInfo.Columns.Add(new DataColumn("attrDict", typeof(Dictionary<string, string[]>)));
            m_oTagInfo.PrimaryKey = new[] { unique };

            // Default attributes: class, id, style, title
            string[] defAttrs = new[] { "class", "id", "style", "title" };

            // Default table cell attributes
            string[] tablecellAttrs = new[] { "abbr", "align", "axis", "bgcolor", "char", "charoff", "colspan", "headers", "height", "nowrap", "rowspan", "scope", "valign", "width" };

            // Constraint checks and notifications are deferred until EndLoadData, so a duplicate
            // tag name fails there and not at the Add that caused it.
            m_oTagInfo.BeginLoadData();

            #region HTML

            // One variable is reused for every row, so consecutive rows can share a dictionary
            // instance: div and h1 to h6, td and th. Changing a shared dictionary changes all the
            // rows that hold it.
            Dictionary<string, string[]> attrDict;

            // A
            attrDict = new Dictionary<string, string[]>{{"target", new[] {"_blank", "_parent", "_self", "_top"}}};
            // Each row lists the four default attributes first, followed by tag-specific names, as
            // one new array built by Concat.
            m_oTagInfo.Rows.Add("a", "a", "</a>", defAttrs.Concat(new []{"href", "name", "rel", "target"}).ToArray(), attrDict);
            // B
            m_oTagInfo.Rows.Add("b", "b", "</b>", defAttrs, null);
            // BlockQuote
            m_oTagInfo.Rows.Add("blockquote", "blockquote", "</blockquote>", defAttrs.Concat(new []{"cite"}).ToArray(), null);
            // Br
            m_oTagInfo.Rows.Add("br", "br", null, defAttrs, null);

            // Button
            attrDict = new Dictionary<string, string[]>
            {
                {"disabled", new[] {"disabled"}},
                {"type", new[] {"button", "reset", "submit"}}
            };
            m_oTagInfo.Rows.Add("button", "button", "</button>", defAttrs.Concat(new []{"disabled", "type", "value"}).ToArray(), attrDict);
            // Dd
            m_oTagInfo.Rows.Add("dd", "dd", "</dd>", defAttrs, null);
            // Div
            attrDict = new Dictionary<string, string[]> { { "align", new[] { "left", "right", "center", "justify" } } };
            m_oTagInfo.Rows.Add("div", "div", "</div>", defAttrs.Concat(new []{"align"}).ToArray(), attrDict);
            // Dl
            m_oTagInfo.Rows.Add("dl", "dl", "</dl>", defAttrs, null);
            // Dt
            m_oTagInfo.Rows.Add("dt", "dt", "</dt>", defAttrs, null);
            // Em
            m_oTagInfo.Rows.Add("em", "em", "</em>", defAttrs, null);
            // Embed
            m_oTagInfo.Rows.Add("embed", "embed", "</embed>", defAttrs.Concat(new []{"height", "src", "type", "width"}).ToArray(), null);
            // H1
            m_oTagInfo.Rows.Add("h1", "h1", "</h1>", defAttrs.Concat(new []{"align"}).ToArray(), attrDict);
            // H2
            m_oTagInfo.Rows.Add("h2", "h2", "</h2>", defAttrs.Concat(new []{"align"}).ToArray(), attrDict);
            // H3
            m_oTagInfo.Rows.Add("h3", "h3", "</h3>", defAttrs.Concat(new []{"align"}).ToArray(), attrDict);
            // H4
            m_oTagInfo.Rows.Add("h4", "h4", "</h4>", defAttrs.Concat(new []{"align"}).ToArray(), attrDict);
            // H5
            m_oTagInfo.Rows.Add("h5", "h5", "</h5>", defAttrs.Concat(new []{"align"}).ToArray(), attrDict);
            // H6
            m_oTagInfo.Rows.Add("h6", "h6", "</h6>", defAttrs.Concat(new []{"align"}).ToArray(), attrDict);
        
            // Hr
            attrDict = new Dictionary<string, string[]>
            {
                { "align", new[] { "left", "center", "right" } },
                { "noshade", new[] { "noshade" } }
            };
            // Its posttext is an empty string, so CompleteElementTag finds the row and inserts
            // nothing visible after it.
            m_oTagInfo.Rows.Add("hr", "hr", "", defAttrs.Concat(new[]{"align", "noshade", "size", "width"}).ToArray(), attrDict);
            // I
            m_oTagInfo.Rows.Add("i", "i", "</i>", defAttrs, null);

            // Iframe
            attrDict = new Dictionary<string, string[]> { { "align", new[] { "left", "center", "right", "top", "middle", "bottom" } },
                { "frameborder", new[]{"0","1"}},
                { "scrolling", new[]{"yes","no", "auto"}}};
            m_oTagInfo.Rows.Add("iframe", "iframe", "</iframe>", defAttrs.Concat(new []{"align", "frameborder", "height", "longdesc", "marginheight", "marginwidth", "scrolling", "src", "width"}).ToArray(), attrDict);

            // Img
            attrDict = new Dictionary<string, string[]> { { "align", new[] { "left", "right", "top", "middle", "bottom" } },
            { "ismap", new[] { "ismap" } } };
            // img and input carry closing tags in posttext, so typing their start tags adds a
            // matching end tag.
            m_oTagInfo.Rows.Add("img", "img", "</img>", defAttrs.Concat(new []{"alt", "src", "align", "border", "height", "hspace", "ismap", "longdesc", "usemap", "vspace", "width"}).ToArray(), attrDict);

            // Input
            attrDict = new Dictionary<string, string[]>
            {
                { "align", new[] { "left", "right", "top", "middle", "bottom" } },
                { "accept", new[] { "audio/*", "video/*", "image/*" } },
                { "checked", new[] { "checked" } },
                { "disabled", new[] { "disabled" } },
                { "readonly", new[] { "readonly" } },
                { "type", new[] { "button", "checkbox", "file", "hidden", "image", "password", "radio", "reset", "submit", "text" } }
            };
            m_oTagInfo.Rows.Add("input", "input", "</input>", defAttrs.Concat(new[] { "accept", "align", "alt", "checked", "disabled", "maxlength", "readonly", "size", "src", "type", "value" }).ToArray(), attrDict);

            // Label
            attrDict = null;
            // Setting this to null keeps label and li from reusing the input value lists.
            m_oTagInfo.Rows.Add("label", "label", "</label>", defAttrs.Concat(new []{"for"}).ToArray(), attrDict);
            // Li
            m_oTagInfo.Rows.Add("li", "li", "</li>", defAttrs, attrDict);

            // Object
            attrDict = new Dictionary<string, string[]> { { "align", new[] { "left", "right", "top", "middle", "bottom" } } };
            m_oTagInfo.Rows.Add("object", "object", "</object>", defAttrs.Concat(new []{"align", "archive", "border", "classid", "codebase", "codetype", "data", "declare", "height", "hspace", "standby", "usemap", "vspace", "width"}).ToArray(), attrDict);
        
            // Ol
            attrDict = new Dictionary<string, string[]> { { "compact", new[] { "compact" } } };
            m_oTagInfo.Rows.Add("ol", "ol", "</ol>", defAttrs.Concat(new []{"compact", "start"}).ToArray(), attrDict);
        
            // Option
            attrDict = new Dictionary<string, string[]> { { "disabled", new[] { "disabled" } },
            { "selected", new[] { "selected" } } };
            m_oTagInfo.Rows.Add("option", "option", "</option>", defAttrs.Concat(new []{"disabled", "label", "selected", "value"}).ToArray(), attrDict);
            // P
            m_oTagInfo.Rows.Add("p", "p", "</p>", defAttrs, null);
            // Pre
            m_oTagInfo.Rows.Add("pre", "pre", "</pre>", defAttrs, null);
        
            // Script
            attrDict = new Dictionary<string, string[]> { { "type", new[] { "text/javascript" } } };
            m_oTagInfo.Rows.Add("script", "script", "</script>", defAttrs.Concat(new []{"type", "charset", "defer", "src"}).ToArray(), attrDict);
        
            // Select
            attrDict = new Dictionary<string, string[]> { { "disabled", new[] { "disabled" } },
            { "multiple", new[] { "multiple" } } };
            m_oTagInfo.Rows.Add("select", "select", "</select>", defAttrs.Concat(new []{"disabled", "multiple", "size"}).ToArray(), attrDict);
            // Span
            attrDict = null;
            m_oTagInfo.Rows.Add("span", "span", "</span>", defAttrs, attrDict);
            // Strong
            m_oTagInfo.Rows.Add("strong", "strong", "</strong>", defAttrs, attrDict);
        
            // Style
            attrDict = new Dictionary<string, string[]> { { "type", new[] { "text/css" } },
            { "media", new[] { "screen", "tty", "tv", "projection", "handheld", "print", "braille", "aural", "all" } } };
            m_oTagInfo.Rows.Add("style", "style", "</style>", defAttrs.Concat(new []{"type", "media"}).ToArray(), attrDict);
        
            // Table
            attrDict = new Dictionary<string, string[]> { { "align", new[] { "left", "right", "center" } },
            { "frame", new[] { "void", "above", "below", "hsides", "lhs", "rhs", "vsides", "box", "border" } },
            { "rules", new[] { "none", "groups", "rows", "cols", "all" } } };
            m_oTagInfo.Rows.Add("table", "table", "</table>", defAttrs.Concat(new []{"align", "bgcolor", "border", "cellpadding", "cellspacing", "frame", "rules", "summary", "width"}).ToArray(), attrDict);
        
            // Tbody
            attrDict = new Dictionary<string, string[]> { { "align", new[] { "left", "right", "center", "justify", "char" } },
            {"valign",new []{"top","middle","bottom","baseline" }} };
            m_oTagInfo.Rows.Add("tbody", "tbody", "</tbody>", defAttrs.Concat(new []{"align", "char", "charoff", "valign"}).ToArray(), attrDict);
        
            // Td
            attrDict = new Dictionary<string, string[]> { { "align", new[] { "left", "right", "center", "justify", "char" } },
            { "nowrap", new[] { "nowrap" } },
            { "scope", new[] { "col", "colgroup", "row", "rowgroup" } },
            {"valign",new []{"top","middle","bottom","baseline" }} };
            // td and th get the shared table-cell attribute names and the same value dictionary.
            m_oTagInfo.Rows.Add("td", "td", "</td>", defAttrs.Concat(tablecellAttrs).ToArray(), attrDict);
        
            // Th
            m_oTagInfo.Rows.Add("th", "th", "</th>", defAttrs.Concat(tablecellAttrs).ToArray(), attrDict);
        
            // Textarea
            attrDict = new Dictionary<string, string[]> { { "disabled", new[] { "disabled" } },
            { "readonly", new[] { "readonly" } } };
            m_oTagInfo.Rows.Add("textarea", "textarea", "</textarea>", defAttrs.Concat(new []{"cols", "rows", "disabled", "readonly"}).ToArray(), attrDict);
        
            // Tr
            attrDict = new Dictionary<string, string[]> { { "align", new[] { "left", "right", "center", "justify", "char" } },
            { "valign", new[] { "top", "middle", "bottom", "baseline" } } };
            m_oTagInfo.Rows.Add("tr", "tr", "</tr>", defAttrs.Concat(new []{"align", "bgcolor", "char", "charoff", "valign"}).ToArray(), attrDict);
        
            // Ul
            attrDict = new Dictionary<string, string[]> { { "compact", new[] { "compact" } },
            { "type", new[] { "disc", "square", "circle" } } };
            m_oTagInfo.Rows.Add("ul", "ul", "</ul>", defAttrs.Concat(new []{"compact", "type"}).ToArray(), attrDict);

            // Video
            attrDict = new Dictionary<string, string[]> { { "autoplay", new[] { "autoplay" } },
            { "controls", new[] { "controls" } },
            { "loop", new[] { "loop" } },
            { "muted", new[] { "muted" } },
            { "preload", new[] { "auto", "metadata", "none" } }
            };
            m_oTagInfo.Rows.Add("video", "video", "</video>", defAttrs.Concat(new[] { "autoplay", "controls", "height", "loop", "muted", "poster", "preload", "src", "width" }).ToArray(), attrDict);
        
            #endregion
        
            // EndLoadData turns constraint checks back on. AcceptChanges then marks the loaded
            // rows as unchanged, making them the table's original data.
            m_oTagInfo.EndLoadData();
            m_oTagInfo.AcceptChanges();
        }

        // Directive Token Types
        public enum Tokens
        {
            /// <summary>
            /// Code compares these values with token IDs cast to int, so each number must equal the
            /// ID that the lexer gives the matching token.
            /// </summary>
            Entity = 1,
            Identifier = 2,
            Whitespace = 3,

            // HTML Element
            StartTagStart = 4,
            StartTagEnd = 5,
            StartTagAttributeName = 6,
            StartTagAttribute = 7,
            StartTagAttributeValueStart = 8,
            StartTagAttributeValueEnd = 9,
            StartTagAttributeValueDefault = 10,
            StartTagAttributeStringValueStart = 11,
            StartTagAttributeStringValueEnd = 12,
            StartTagAttributeStringValueDefault = 13,
            EndTagStart = 14,
            EndTagEnd = 15,
            EndTagDefault = 16,
            BRASATECScriptDirectiveStart = 17,
            BRASATECScriptDirectiveEnd = 18,
            PerlDirectiveStart = 19,
            PerlDirectiveEnd = 20,
            
            CSSStartTagStart = 21,
            CSSStartTagEnd = 22,
            CSSEndTagStart = 23,

            JScriptStartTagStart = 24,
            JScriptStartTagEnd = 25,
            JScriptEndTagStart = 26,

            CommentStart = 27,
            CommentEnd = 28,
            CommentDefault = 29,

            DeclarationStart = 30,
            DeclarationEnd = 31,
            DeclarationDefault = 32,

            StartTagAttributeDefault = 33,

            JScriptStartDefault = 34,
            StartTagDefault = 35,
            StartTagName = 36,

            StyleStartTagDefault = 37,
            Default = 38,
            StartTagAttributeStringValueDefault2 = 39
        };
    }
    #endregion
}
