// Stands in for Actipro SyntaxEditor's SyntaxLanguage: a language with its lexical states, child
// languages, triggers and auto-replace entries, and the hooks that the editor calls as the user
// types (the program's language classes override them). The lexer runs the states' token rules.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ActiproSoftware.SyntaxEditor
{
    public class SyntaxLanguage
    {
        public SyntaxLanguage()
            : this("Default", false)
        {
        }

        public SyntaxLanguage(string key, bool secure)
        {
            Key = key;
            Secure = secure;
            ChildLanguages = new SyntaxLanguageCollection();
            LexicalStates = new LexicalStateCollection();
            Triggers = new Dictionary<string, string>();
            AutoReplace = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        public string Key { get; internal set; }
        public bool Secure { get; private set; }
        public SyntaxLanguageCollection ChildLanguages { get; private set; }
        public LexicalStateCollection LexicalStates { get; private set; }
        public string LineCommentDelimiter { get; set; }
        // Trigger keys with the characters that activate them.
        internal Dictionary<string, string> Triggers { get; private set; }
        // Words replaced as they are completed (the AutoReplaceTrigger).
        internal Dictionary<string, string> AutoReplace { get; private set; }

        public virtual bool IntelliPromptMemberListSupported { get { return false; } }
        public virtual bool IntelliPromptParameterInfoSupported { get { return false; } }
        public virtual bool IntelliPromptQuickInfoSupported { get { return false; } }

        public virtual bool ShowIntelliPromptMemberList(SyntaxEditor syntaxEditor)
        {
            return false;
        }

        public virtual bool ShowIntelliPromptParameterInfo(SyntaxEditor syntaxEditor)
        {
            return false;
        }

        public virtual bool ShowIntelliPromptQuickInfo(SyntaxEditor syntaxEditor)
        {
            return false;
        }

        public virtual void ResetLineCommentDelimiter()
        {
            LineCommentDelimiter = null;
        }

        public virtual bool ShouldSerializeLineCommentDelimiter()
        {
            return LineCommentDelimiter != null;
        }

        /// <summary>Called for each typed character; activates the triggers that wait for it.</summary>
        protected virtual void OnSyntaxEditorKeyTyped(SyntaxEditor syntaxEditor, KeyTypedEventArgs e)
        {
            // In this stub, a trigger fires whenever its character set holds the typed character,
            // whatever the lexical state at the caret. In Actipro SyntaxEditor, a language
            // definition can limit a trigger to activation states, and it does not fire outside
            // them.
            foreach (KeyValuePair<string, string> trigger in Triggers)
            {
                if (trigger.Value.IndexOf(e.KeyChar) >= 0)
                {
                    OnSyntaxEditorTriggerActivated(syntaxEditor, new TriggerEventArgs(trigger.Key));
                }
            }
        }

        /// <summary>The AutoReplaceTrigger replaces the word just completed by its auto-replace entry.</summary>
        protected virtual void OnSyntaxEditorTriggerActivated(SyntaxEditor syntaxEditor, TriggerEventArgs e)
        {
            if (e.Trigger.Key != "AutoReplaceTrigger")
            {
                return;
            }
            string text = syntaxEditor.Document.Text;
            int end = syntaxEditor.Caret.Offset - 1;
            int start = end;
            while (start > 0 && !char.IsWhiteSpace(text[start - 1]))
            {
                start--;
            }
            string replacement;
            if (end > start && AutoReplace.TryGetValue(text.Substring(start, end - start), out replacement))
            {
                syntaxEditor.Document.DeleteText(DocumentModificationType.AutoReplace, start, end - start, DocumentModificationOptions.None);
                syntaxEditor.Document.InsertText(DocumentModificationType.AutoReplace, start, replacement);
                syntaxEditor.Caret.Offset = start + replacement.Length + 1;
            }
        }

        protected virtual void OnSyntaxEditorIntelliPromptParameterInfoSelectedIndexChanged(SyntaxEditor syntaxEditor, EventArgs e)
        {
            syntaxEditor.IntelliPrompt.ParameterInfo.MeasureAndResize(syntaxEditor.IntelliPrompt.ParameterInfo.Bounds.Location);
        }

        protected virtual void OnSyntaxEditorIntelliPromptParameterInfoParameterIndexChanged(SyntaxEditor syntaxEditor, EventArgs e)
        {
            syntaxEditor.IntelliPrompt.ParameterInfo.MeasureAndResize(syntaxEditor.IntelliPrompt.ParameterInfo.Bounds.Location);
        }

        /// <summary>Shows the quick info of the token under the mouse when the language has one.</summary>
        protected virtual void OnSyntaxEditorViewMouseHover(SyntaxEditor syntaxEditor, EditorViewMouseEventArgs e)
        {
            if (e.ToolTipText == null && e.HitTestResult.Token != null && IntelliPromptQuickInfoSupported)
            {
                ShowIntelliPromptQuickInfo(syntaxEditor);
            }
        }

        internal void RaiseKeyTyped(SyntaxEditor editor, KeyTypedEventArgs e) { OnSyntaxEditorKeyTyped(editor, e); }
        internal void RaiseViewMouseHover(SyntaxEditor editor, EditorViewMouseEventArgs e) { OnSyntaxEditorViewMouseHover(editor, e); }
        internal void RaiseParameterInfoSelectedIndexChanged(SyntaxEditor editor) { OnSyntaxEditorIntelliPromptParameterInfoSelectedIndexChanged(editor, EventArgs.Empty); }
        internal void RaiseParameterInfoParameterIndexChanged(SyntaxEditor editor) { OnSyntaxEditorIntelliPromptParameterInfoParameterIndexChanged(editor, EventArgs.Empty); }

        /// <summary>
        /// Splits text into tokens. At each offset the rules of the state on top are tried in
        /// order, after the rules of the nearest child-language state below it (its way out).
        /// Characters no rule matches join the state's default token.
        /// </summary>
        internal List<Token> Lex(string text)
        {
            var tokens = new List<Token>();
            var stack = new List<LexicalState>();
            if (LexicalStates.Count > 0)
            {
                stack.Add(LexicalStates.Contains("DefaultState") ? LexicalStates["DefaultState"] : LexicalStates[0]);
            }
            int pos = 0;
            while (pos < text.Length && stack.Count > 0)
            {
                LexicalState top = stack[stack.Count - 1];
                int bridge = stack.Count < 2 ? -1 : stack.FindLastIndex(stack.Count - 2, s => s.ChildLanguage != null);
                TokenPattern matched = null;
                LexicalState owner = top;
                int length = 0;
                foreach (LexicalState state in bridge >= 0 ? new[] { stack[bridge], top } : new[] { top })
                {
                    foreach (TokenPattern pattern in state.Patterns)
                    {
                        var m = pattern.Pattern.Match(text, pos);
                        if (m.Success && m.Length > 0)
                        {
                            matched = pattern;
                            owner = state;
                            length = m.Length;
                            break;
                        }
                    }
                    if (matched != null)
                    {
                        break;
                    }
                }
                if (matched == null)
                {
                    Token last = tokens.Count > 0 ? tokens[tokens.Count - 1] : null;
                    if (last != null && last.LexicalState == top && last.Key == top.DefaultToken.Key && last.Flags == LexicalParseFlags.None)
                    {
                        last.EndOffset++;
                    }
                    else
                    {
                        tokens.Add(new Token(top.DefaultToken, top, pos, pos + 1, LexicalParseFlags.None));
                    }
                    pos++;
                    continue;
                }
                var flags = LexicalParseFlags.None;
                if (matched.Pop)
                {
                    stack.RemoveRange(stack.IndexOf(owner), stack.Count - stack.IndexOf(owner));
                    flags = LexicalParseFlags.EndOfMultiLine;
                }
                if (matched.Push != null)
                {
                    LexicalState next = owner.Language.LexicalStates[matched.Push];
                    stack.Add(next);
                    if (next.ChildLanguage != null && next.ChildLanguage.LexicalStates.Count > 0)
                    {
                        SyntaxLanguage child = next.ChildLanguage;
                        stack.Add(child.LexicalStates.Contains("DefaultState") ? child.LexicalStates["DefaultState"] : child.LexicalStates[0]);
                    }
                    flags = LexicalParseFlags.StartOfMultiLine;
                }
                tokens.Add(new Token(matched, owner, pos, pos + length, flags));
                pos += length;
            }
            return tokens;
        }
    }
}
