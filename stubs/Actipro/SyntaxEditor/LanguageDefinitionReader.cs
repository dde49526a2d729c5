// Part of the Actipro SyntaxEditor stand-in: reads a language definition file. The file is
//   <SyntaxLanguage Key Class CaseSensitive>
//     <Trigger Key Characters /> <AutoReplace Text Replace />
//     <State Key ChildLanguage DefaultKey DefaultID> <Token Key ID Pattern Whitespace Push Pop /> </State>
//     <SyntaxLanguage ...> (child languages, same form) </SyntaxLanguage>
//   </SyntaxLanguage>
// and Class names the language class to create (with its (key, secure) constructor).
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ActiproSoftware.SyntaxEditor.Addons.Dynamic;

namespace ActiproSoftware.SyntaxEditor
{
    internal static class LanguageDefinitionReader
    {
        public static SyntaxLanguage Read(string path)
        {
            return Read(XDocument.Load(path).Root);
        }

        private static SyntaxLanguage Read(XElement xml)
        {
            string key = (string)xml.Attribute("Key");
            string className = (string)xml.Attribute("Class");
            Type type = className == null ? typeof(DynamicOutliningSyntaxLanguage) : Type.GetType(className, true);
            var language = (SyntaxLanguage)Activator.CreateInstance(type, key, false);
            foreach (XElement child in xml.Elements("SyntaxLanguage"))
            {
                language.ChildLanguages.Add(Read(child));
            }
            foreach (XElement trigger in xml.Elements("Trigger"))
            {
                language.Triggers[(string)trigger.Attribute("Key")] = (string)trigger.Attribute("Characters");
            }
            foreach (XElement entry in xml.Elements("AutoReplace"))
            {
                language.AutoReplace[(string)entry.Attribute("Text")] = (string)entry.Attribute("Replace");
            }
            var options = (bool?)xml.Attribute("CaseSensitive") == true ? RegexOptions.None : RegexOptions.IgnoreCase;
            foreach (XElement stateXml in xml.Elements("State"))
            {
                var state = new LexicalState(language, (string)stateXml.Attribute("Key"));
                string childKey = (string)stateXml.Attribute("ChildLanguage");
                if (childKey != null)
                {
                    state.ChildLanguage = language.ChildLanguages[childKey];
                }
                state.DefaultToken = new TokenPattern
                {
                    Key = (string)stateXml.Attribute("DefaultKey") ?? "DefaultToken",
                    ID = (int?)stateXml.Attribute("DefaultID") ?? 0,
                };
                // Each Pattern is compiled as a .NET regular expression anchored with \G at the
                // lexing position, not in the pattern syntax of Actipro's dynamic language
                // definition files.
                state.Patterns.AddRange(stateXml.Elements("Token").Select(t => new TokenPattern
                {
                    Key = (string)t.Attribute("Key"),
                    ID = (int)t.Attribute("ID"),
                    Pattern = new Regex(@"\G(?:" + (string)t.Attribute("Pattern") + ")", options),
                    IsWhitespace = (bool?)t.Attribute("Whitespace") == true,
                    Push = (string)t.Attribute("Push"),
                    Pop = (bool?)t.Attribute("Pop") == true,
                }));
                language.LexicalStates.Add(state);
            }
            return language;
        }
    }
}
