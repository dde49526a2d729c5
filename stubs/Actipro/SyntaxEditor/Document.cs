// Stands in for Actipro SyntaxEditor's Document: the text of an editor with its lines, its
// language and the tokens (and outlining nodes) the language makes of it.
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;

namespace ActiproSoftware.SyntaxEditor
{
    public class Document
    {
        private string m_strText = "";
        private SyntaxLanguage m_oLanguage = new SyntaxLanguage();
        private bool m_bLexicalParsingEnabled = true;

        public Document()
        {
            Multiline = true;
            Tokens = new TokenCollection();
            Lines = new DocumentLineCollection();
            OutliningNodes = new List<OutliningNode>();
            Parse();
        }

        /// <summary>Raised after the text changed.</summary>
        internal event EventHandler TextChanged;

        public string Text
        {
            get { return m_strText; }
            set
            {
                m_strText = value ?? "";
                Parse();
                if (TextChanged != null)
                {
                    TextChanged(this, EventArgs.Empty);
                }
            }
        }

        public SyntaxLanguage Language
        {
            get { return m_oLanguage; }
            set
            {
                m_oLanguage = value ?? new SyntaxLanguage();
                Parse();
            }
        }

        public bool Multiline { get; set; }

        /// <summary>When false the text is one default token, not lexed by the language.</summary>
        public bool LexicalParsingEnabled
        {
            get { return m_bLexicalParsingEnabled; }
            set
            {
                m_bLexicalParsingEnabled = value;
                Parse();
            }
        }

        public TokenCollection Tokens { get; private set; }
        public DocumentLineCollection Lines { get; private set; }
        internal List<OutliningNode> OutliningNodes { get; private set; }

        /// <summary>Reads the language definition file (see LanguageDefinitionReader) and uses its language.</summary>
        public void LoadLanguageFromXml(string path, int encryptionKey)
        {
            // encryptionKey is ignored in this stub. Actipro's Document uses it to decrypt an
            // encrypted language definition file.
            Language = LanguageDefinitionReader.Read(path);
        }

        public string GetTokenText(IToken token)
        {
            return token == null ? "" : m_strText.Substring(token.StartOffset, token.Length);
        }

        public TextStream GetTextStream(int offset)
        {
            return new TextStream(this, offset);
        }

        public Position OffsetToPosition(int offset)
        {
            int line = Lines.IndexOf(offset);
            return new Position(line, offset - Lines[line].StartOffset);
        }

        public void DeleteText(DocumentModificationType type, int offset, int length, DocumentModificationOptions options)
        {
            Text = m_strText.Remove(offset, length);
        }

        public void InsertText(DocumentModificationType type, int offset, string text)
        {
            Text = m_strText.Insert(offset, text ?? "");
        }

        private void Parse()
        {
            Lines.Reset(m_strText);
            List<Token> tokens = m_bLexicalParsingEnabled ? m_oLanguage.Lex(m_strText) : new List<Token>();
            if (tokens.Count == 0 && m_strText.Length > 0)
            {
                var state = new LexicalState(m_oLanguage, "DefaultState") { DefaultToken = new TokenPattern { Key = "DefaultToken" } };
                tokens.Add(new Token(state.DefaultToken, state, 0, m_strText.Length, LexicalParseFlags.None));
            }
            Tokens.Reset(tokens);
            Outline();
        }

        /// <summary>Asks an outlining language for each token's action and pairs starts with ends.</summary>
        private void Outline()
        {
            OutliningNodes.Clear();
            var language = m_oLanguage as DynamicOutliningSyntaxLanguage;
            if (language == null)
            {
                return;
            }
            var open = new List<OutliningNode>();
            var stream = new TokenStream(Tokens);
            while (!stream.IsDocumentEnd)
            {
                IToken token = stream.Peek();
                string key = token.Key;
                var action = OutliningNodeAction.None;
                int position = stream.Position;
                language.GetTokenOutliningAction(stream, ref key, ref action);
                stream.Position = position;
                if (action == OutliningNodeAction.Start)
                {
                    open.Add(new OutliningNode(new OutliningNodeParseData(key), token.StartOffset));
                }
                else if (action == OutliningNodeAction.End)
                {
                    OutliningNode node = open.LastOrDefault(n => n.ParseData.Key == key);
                    if (node != null)
                    {
                        open.Remove(node);
                        node.EndOffset = token.EndOffset;
                        language.SetOutliningNodeCollapsedText(node);
                        OutliningNodes.Add(node);
                    }
                }
                stream.Read();
            }
        }
    }
}
