/*
 * Reads and writes translation units for a two-language XLIFF 1.2 exchange, keyed by trans-unit id
 * with a source text and a target text per unit. Load checks the file against schemas embedded in
 * the assembly and picks one target per unit. If units carry more than one language, it asks the
 * user to pick one and drops the units in the other languages. Save rebuilds a fresh XLIFF
 * document from the units held in memory, together with the language and StudyName properties.
 * Errors are shown in message boxes and not thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Text;
using System.Reflection;

namespace BRASATEC.ZaldeVia
{
    public class CXliff : ILanguageFile
    {
        /// <summary>
        /// Maps each trans-unit id to a two-element array: index 0 is the source text and index 1
        /// is the target text. Save writes both values trimmed.
        /// </summary>
        private readonly Dictionary<string, string[]> m_transUnits;
        /// <summary>
        /// Maps each id to the language of the target that Load picked, either its xml:lang or
        /// TargetLanguage. Load uses it only to find units to drop after the language choice. Its
        /// entries stay even when the unit is removed from m_transUnits.
        /// </summary>
        private readonly Dictionary<string, string> m_transUnitLngs;

        //Properties
        public string SourceLanguage {get; set;}
        public string TargetLanguage { get; set; }
        public string StudyName { get; set; }
        public string[] UIDs
        {
            // ToArray returns a new array on each call, so later adds or removes do not change an
            // array already handed out.
            get { return m_transUnits.Keys.ToArray(); }
        }

        public bool PromptOnLanguageConflicts { get; set; }

        public DialogResult LanguageConflictChoice { get; set; }

        private class StateValues
        {
            public const string final = "final";
            public const string needs_adaptation = "needs-adaptation";
            public const string needs_l10n = "needs-l10n";
            public const string needs_review_adaptation = "needs-review-adaptation";
            public const string needs_review_l10n = "needs-review-l10n";
            public const string needs_review_translation = "needs-review-translation";
            public const string needs_translation = "needs-translation";
            public const string @new = "new";
            public const string signed_off = "signed-off";
            public const string translated = "translated";
            public const string UserDefinedPrefix = "x-";
            /// <summary>
            /// A state counts as finished when it is final, signed-off, translated, or any
            /// user-defined value starting with "x-". Load uses this to prefer a finished target
            /// when a unit has several targets.
            /// </summary>
            public static bool Finished(string text)
            {
                if(text == final || text == signed_off || text == translated)
                    return true;
                if (text.StartsWith(UserDefinedPrefix))
                    return true;
                return false;
            }
        }

        private class StateQualifierValues
        {
            public const string exact_match = "exact-match";
            public const string fuzzy_match = "fuzzy-match";
            public const string id_match = "id-match";
            public const string leveraged_glossary = "leveraged-glossary";
            public const string leveraged_inherited = "leveraged-inherited";
            public const string leveraged_mt = "leveraged-mt";
            public const string leveraged_repository = "leveraged-repository";
            public const string leveraged_tm = "leveraged-tm";
            public const string mt_suggestion = "mt-suggestion";
            public const string rejected_grammar = "rejected-grammar";
            public const string rejected_inaccurate = "rejected-inaccurate";
            public const string rejected_length = "rejected-length";
            public const string rejected_spelling = "rejected-spelling";
            public const string tm_suggestion = "tm-suggestion";
            public const string UserDefinedPrefix = "x-"; 
        }

        public CXliff()
        {
            this.m_transUnits = new Dictionary<string, string[]>();
            this.m_transUnitLngs = new Dictionary<string, string>();
            this.SourceLanguage = "";
            this.TargetLanguage = "";
            this.StudyName = "";
            // All texts start empty, so a Save before any Load writes empty language attributes
            // and an original of just ".brasatec".
            this.PromptOnLanguageConflicts = true;
        }

        public void AddTransUnit(string strTransId, string value)
        {
            // Dictionary.Add throws ArgumentException on a duplicate id. The target starts empty
            // until a translation is loaded.
            this.m_transUnits.Add(strTransId, new[] { value, "" });    
        }

        public bool TransUnitExists(string strTransId)
        {
            return this.m_transUnits.ContainsKey(strTransId);
        }

        public string[] GetTransUnit(string strTransId)
        {
            // Throws KeyNotFoundException for an unknown id. It returns the stored array itself,
            // so writing into it changes what Save will output.
            return this.m_transUnits[strTransId];
        }

        public string[] GetTransUnitIds()
        {
            return this.UIDs; 
        }

        public bool Load(string fileName)
        {
            HashSet<string> lngs = new HashSet<string>();
            StreamReader reader = null;
            try
            {
                FileInfo fi = new FileInfo(fileName);
                // Clearing happens before the existence check, so a failed load leaves the object
                // empty, or holding only the units read before the error.
                this.m_transUnits.Clear();
                this.m_transUnitLngs.Clear();

                if (!fi.Exists)
                {
                    throw new FileNotFoundException( fileName + " does not exist.");
                }
                reader = new StreamReader(fi.OpenRead(), Encoding.UTF8);

                XDocument xliff = XDocument.Load(reader);
                reader.Close();
                // Nulling the reader after closing it stops the finally block from closing it a
                // second time.
                reader = null;
                var strError = "";
                if (!Validate(fileName, xliff, out strError))
                {
                    // Validate returns false only when the built-in XML schema check fails or the
                    // user declines to import a file that fails the XLIFF schema.
                    throw new Exception(strError);
                }

                // The file, body and trans-unit elements are matched by local name in any
                // namespace. Source and target are looked up further down in the trans-unit's
                // default namespace.
                XElement file = xliff.Root.Elements().Where(el => el.Name.LocalName == "file").FirstOrDefault();
                if (file == null)
                {
                    throw new Exception("Missing required file element in xliff document.");
                }

                XAttribute attr = file.Attribute("source-language");
                if (attr == null)
                {
                    throw new Exception("Missing required 'source-language' attribute in 'file' element.");
                }
                this.SourceLanguage = attr.Value;

                if (file.Attribute("target-language") != null)
                {
                    this.TargetLanguage = file.Attribute("target-language").Value;
                    lngs.Add(this.TargetLanguage);
                }
                
                attr = file.Attribute("original");    
                if (attr == null)
                {
                    throw new Exception("Missing required 'original' attribute in 'file' element.");
                }

                this.StudyName = attr.Value;
                // Only the first ".brasatec" is removed, and Save adds it back. For example,
                // "Study1.brasatec" becomes "Study1" here and is written again as
                // "Study1.brasatec".
                int extIndex = this.StudyName.IndexOf(".brasatec", StringComparison.Ordinal);
                if (extIndex >= 0)
                {
                    this.StudyName = this.StudyName.Remove(extIndex, ".brasatec".Length);
                }

                XElement body = file.Elements().FirstOrDefault(x => x.Name.LocalName == "body");
                if (body == null)
                {
                    throw new Exception("Missing required 'body' element.");
                }
                var transUints = body.Elements().Where(el => el.Name.LocalName == "trans-unit"); 
                foreach (var transUint in transUints)
                {
                    XElement source = transUint.Element(transUint.GetDefaultNamespace() + "source");
                    XAttribute transId = transUint.Attribute("id");
                    if (transId == null)
                    {
                        throw new Exception("Missing required 'id' attribute in 'trans-unit' element.");
                    }

                    // This placeholder has no namespace, no mrk children and no xml:lang. A unit
                    // without a target therefore gets an empty text and the file's TargetLanguage.
                    XElement target = new XElement("target", "");
                    var targets = transUint.Elements(transUint.GetDefaultNamespace() + "target").ToArray();

                    if (targets.Length > 1)
                    {
                        // Takes the last target whose state is finished, or the last target if
                        // none is. For example, with states new, translated and
                        // needs-review-translation, the translated target is chosen.
                        target = targets.LastOrDefault(e => e.Attribute("state") != null && StateValues.Finished(e.Attribute("state").Value)) ?? 
                            targets.Last();
                    }
                    else if (targets.Length > 0)
                    {
                        target = targets[0];
                    }

                    StringBuilder val = new StringBuilder();
                    // When mrk children exist, only their texts are joined. Any text in the target
                    // outside the mrk elements is left out.
                    if (target.Elements(target.GetDefaultNamespace() + "mrk").Any())
                    {
                        foreach(var mrk in target.Elements(target.GetDefaultNamespace() + "mrk"))
                        {
                            val.Append(XElementHelper.Text(mrk));
                        }
                    }
                    else
                    {
                        val.Append(XElementHelper.Text(target));
                    }

                    // A repeated id makes Add throw. The catch below then reports it and Load
                    // returns false.
                    this.m_transUnits.Add(transId.Value, new [] { XElementHelper.Text(source), val.ToString() });
                    XAttribute langAttribute = target.Attribute(XNamespace.Xml + "lang");
                    // Only an xml:lang that differs from the file's target-language is added to
                    // the language set. For example, target-language "de" plus one unit with
                    // xml:lang "fr" gives the set {de, fr}, which triggers the dialog below.
                    if (langAttribute != null && langAttribute.Value != this.TargetLanguage)
                    {
                        lngs.Add(langAttribute.Value);
                        this.m_transUnitLngs.Add(transId.Value, langAttribute.Value);
                    }
                    else
                    {
                        this.m_transUnitLngs.Add(transId.Value, TargetLanguage);    
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure above is reported here with its message, and the caller only sees
                // false.
                MessageBox.Show(ex.Message, "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            } 
            finally 
            {
                if (reader != null) 
                    reader.Close();
            }

            // This block sits outside the try, so an exception from the dialog reaches the caller
            // instead of the message box.
            if (lngs.Count > 1)
            {
                using (dlgXliffLanguage dialog = new dlgXliffLanguage(fileName))
                {
                    var il = lngs.ToArray();
                    // The languages are sorted so the dialog lists them alphabetically.
                    Array.Sort(il);
                    dialog.Languages = il;
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        this.TargetLanguage = dialog.SelectedLanguage;
                        // The query is lazy, but it reads m_transUnitLngs while the loop removes
                        // keys from m_transUnits, so the two do not interfere.
                        var removeList = this.m_transUnitLngs.Where(lng => lng.Value != this.TargetLanguage).Select(lng => lng.Key);
                        foreach (string tId in removeList)
                        {
                            this.m_transUnits.Remove(tId);
                        }
                    }
                    else
                    {
                        // Cancelling returns false but keeps every unit loaded in all languages.
                        return false;
                    }
                }
            }

            return true;
        }

        public void Save(string fileName )
        {
            try
            {
                FileInfo fi = new FileInfo(fileName);
                if (fi.Exists)
                {
                    // The old file is deleted before writing, so nothing of its content survives,
                    // even if it was longer than the new output.
                    fi.Delete();
                }

                XmlTextWriter xw = new XmlTextWriter(fi.OpenWrite(), Encoding.UTF8);
                XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
                XNamespace ns = "urn:oasis:names:tc:xliff:document:1.2";
                // Each unit is written with approved="no" and plain source and target texts.
                // States and xml:lang read by Load are not written back. Units come out in the
                // dictionary's enumeration order.
                XElement newXml = new XElement(ns + "xliff",
                    new XAttribute("version", "1.2"),
                    new XAttribute("xmlns", "urn:oasis:names:tc:xliff:document:1.2"),
                    new XAttribute(XNamespace.Xmlns + "xsi", xsi),
                    new XAttribute(xsi + "schemaLocation", "urn:oasis:names:tc:xliff:document:1.2 xliff-core-1.2-transitional.xsd"),
                    new XElement(ns + "file",
                        new XAttribute("datatype", "html"),
                        new XAttribute("original", (this.StudyName + ".brasatec")),
                        new XAttribute("source-language", this.SourceLanguage),
                        new XAttribute("target-language", this.TargetLanguage),
                        new XElement(ns + "body", 
                            from item in m_transUnits
                            select new XElement(ns + "trans-unit",
                                new XAttribute("id", item.Key),
                                new XAttribute("approved", "no"),
                                new XElement(ns + "source", item.Value[0].Trim()),
                                new XElement(ns + "target", item.Value[1].Trim())
                                   ))));

                xw.WriteStartDocument();
                newXml.WriteTo(xw);

                xw.Close();
            }
            catch(Exception ex)
            {
                // Errors are only displayed. Save returns nothing, so a caller cannot tell whether
                // the file was written.
                MessageBox.Show(string.Format("{0}. {1}", ex.Source, ex.Message), "BRASATEC Web", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }


        /// <summary>
        /// Works in two passes. The first pass checks against the embedded schema whose resource
        /// name ends in "xml.xsd", with a handler that collects messages, so only an exception
        /// makes it fail. The second pass adds the XLIFF transitional schema and lets the user
        /// accept a file that fails it.
        /// </summary>
        private static bool Validate(string filename, XDocument xliff, out String strError)
        {
            var sb = new StringBuilder();
            var executingAssembly = Assembly.GetExecutingAssembly();
            bool valid = false;
            var schemas = new XmlSchemaSet();
            // First throws if no such resource exists. That exception happens outside this
            // method's try blocks and is caught by Load.
            string schemaName = executingAssembly.GetManifestResourceNames().First(s =>s.EndsWith("xml.xsd") );
            schemas.Add(XmlSchema.Read(executingAssembly.GetManifestResourceStream(schemaName),
                (x, args) => sb.Append(args.Message)));
            try
            {
                xliff.Validate(schemas, (x, args) => sb.Append(args.Message));
                // Reaching here means the validation pass did not throw. Messages gathered by the
                // handler do not count as failure.
                valid = true;
            }
            catch (Exception ex)
            {
                sb.AppendFormat("{0}\n\n{1}", ex.Source, ex.Message);
            }
            if (!valid)
            {
                strError = sb.ToString();
                return false;
            }

            try
            {
                // A missing resource here throws inside the try, and it leads to the same import
                // prompt as a schema error.
                schemaName = executingAssembly.GetManifestResourceNames().First(s => s.EndsWith("xliff-core-1.2-transitional.xsd"));
                schemas.Add(XmlSchema.Read(executingAssembly.GetManifestResourceStream(schemaName),
                (x, args) => sb.Append(args.Message)));
                // Without a handler, the first error against the XLIFF schema throws, so the user is asked.
                xliff.Validate(schemas, null);

            }
            catch (Exception ex)
            {
                // "Yes" falls through and returns true, so a file that fails the XLIFF schema can
                // still be imported.
                if(MessageBox.Show("'" + filename + "' does not appear to be a valid xliff file do you want to attempt to import the translation anyway?", "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
                {
                    sb.AppendFormat("{0}\n\n{1}", ex.Source, ex.Message);
                    strError = sb.ToString();
                    return false;
                }
                
            }
            // On success, strError may still hold messages collected in the first pass, but Load
            // ignores it when true is returned.
            strError = sb.ToString();
            return true;
        }

       
    }
}
