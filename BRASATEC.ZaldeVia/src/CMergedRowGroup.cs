/*
 * Holds the settings for a merged row: which attribute indices are combined, the row label, the
 * destination attribute and the text and style used to join multiple items. It is persisted three
 * ways: the versioned line-based study file through Load and Save, .NET serialization through the
 * SerializationInfo constructor and GetObjectData, and a copy through Clone. GetQstObject turns
 * the settings into a "relationship" object whose attribute numbers are one-based.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    [Serializable()]
    public class CMergedRowGroup : StorableModel<CMergedRowGroup>
    {
        /// <summary>
        /// Written as the first line by Save; Load accepts only this value.
        /// </summary>
        private const int CurrentVersion = 1;

        public List<int> AttributesInvolved { get; set; }
        public string MergedRowLabel { get; set; }
        public string MultipleStartText { get; set; }
        public string MultipleItemSeparator { get; set; }
        public string MultipleEndText { get; set; }
        /// <summary>
        /// Zero-based attribute index; the default -1 is written by GetQstObject as 0.
        /// </summary>
        public int MergedDestination { get; set; }
        public EMergedRowsMultipleItemStyle.Enum MultipleItemStyle { get; set; }

        public CMergedRowGroup()
            : base()
        {
            MergedRowLabel = "";
            AttributesInvolved = new List<int>();
            MultipleStartText = "";
            MultipleItemSeparator = "";
            MultipleEndText = "";
            MergedDestination = -1;
            MultipleItemStyle = EMergedRowsMultipleItemStyle.Enum.LINE_BREAK;
        }

        /// <summary>
        /// Deserialization constructor; each key must match the one written in GetObjectData, or
        /// GetValue throws for the missing entry.
        /// </summary>
        public CMergedRowGroup(SerializationInfo info, StreamingContext context)
        {
            MergedRowLabel = info.GetString("MergedRowLabel");
            AttributesInvolved = (List<int>) info.GetValue("AttributesInvolved", typeof(List<int>));
            MultipleStartText = info.GetString("MultipleStartText");
            MultipleItemSeparator = info.GetString("MultipleItemSeparator");
            MultipleEndText = info.GetString("MultipleEndText");
            MergedDestination = info.GetInt32("MergedDestination");
            MultipleItemStyle = (EMergedRowsMultipleItemStyle.Enum) info.GetValue("MultipleItemStyle", typeof(EMergedRowsMultipleItemStyle.Enum));
        }

        /// <summary>
        /// Reads the version line, picks the reader for that version, then reads the remaining
        /// fields.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            int version = oStudyFile.Stream.ReadLineInt32();

            Action<CStudyFile> reader;
            bool convert = true;

            if(version == CurrentVersion)
            {
                reader = ReadStudyFileCurrentVersion;
                convert = false;
            }
            else
            {
                // Any version other than CurrentVersion stops the load, reporting the stream's
                // current line.
                throw (new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line)));
            }

            // Conversion would need the user's consent through ShouldConvert; the one accepted
            // version sets convert to false, so it loads without asking.
            if(convert && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            reader(oStudyFile);
        }

        /// <summary>
        /// Fields are read in exactly the order Save writes them; adding or reordering a field
        /// means changing both and raising CurrentVersion.
        /// </summary>
        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            MergedRowLabel = oStudyFile.Stream.ReadTextBlock();

            int[] attsInvolved;
            int count;
            oStudyFile.Stream.ReadLineInt32Array(out attsInvolved, out count);
            // The array read from the stream is copied into a new list.
            AttributesInvolved = new List<int>(attsInvolved);

            MultipleStartText = oStudyFile.Stream.ReadTextBlock();
            MultipleItemSeparator = oStudyFile.Stream.ReadTextBlock();
            MultipleEndText = oStudyFile.Stream.ReadTextBlock();
            MergedDestination = oStudyFile.Stream.ReadLineInt32();
            // The style is stored as its integer value and cast back here.
            MultipleItemStyle = (EMergedRowsMultipleItemStyle.Enum) oStudyFile.Stream.ReadLineInt32();
        }

        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteTextBlock(MergedRowLabel);
            oStudyFile.Stream.WriteLineInt32Array(AttributesInvolved.ToArray(), AttributesInvolved.Count);
            oStudyFile.Stream.WriteTextBlock(MultipleStartText);
            oStudyFile.Stream.WriteTextBlock(MultipleItemSeparator);
            oStudyFile.Stream.WriteTextBlock(MultipleEndText);
            oStudyFile.Stream.WriteLine(MergedDestination);
            oStudyFile.Stream.WriteLine((int) MultipleItemStyle);
        }

        /// <summary>
        /// Keys here are the ones read back by the SerializationInfo constructor.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("MergedRowLabel", MergedRowLabel);
            info.AddValue("AttributesInvolved", AttributesInvolved);
            info.AddValue("MultipleStartText", MultipleStartText);
            info.AddValue("MultipleItemSeparator", MultipleItemSeparator);
            info.AddValue("MultipleEndText", MultipleEndText);
            info.AddValue("MergedDestination", MergedDestination);
            info.AddValue("MultipleItemStyle", MultipleItemStyle);
        }

        /// <summary>
        /// A field-by-field copy; strings are immutable and can be shared.
        /// </summary>
        public override CMergedRowGroup Clone()
        {
            CMergedRowGroup MRWClone = new CMergedRowGroup();

            MRWClone.MergedRowLabel = this.MergedRowLabel;
            // A new list, so changing the clone's attributes does not change this group's.
            MRWClone.AttributesInvolved = new List<int>(this.AttributesInvolved);
            MRWClone.MergedDestination = this.MergedDestination;
            MRWClone.MultipleEndText = this.MultipleEndText;
            MRWClone.MultipleItemSeparator = this.MultipleItemSeparator;
            MRWClone.MultipleStartText = this.MultipleStartText;
            MRWClone.MultipleItemStyle = this.MultipleItemStyle;

            return MRWClone;
        }

        /// <summary>
        /// Builds a "relationship" object with the attribute list, the destination, the label after
        /// ESTEP with the given symbol tables, and the style when it is not the default.
        /// </summary>
        internal IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            CQstItemFactory oQstFactory = new CQstItemFactory();
            CQstObject obj = new CQstObject();

            obj.QstType = "relationship";

            CQstItemList attsInvolved = new CQstItemList();
            foreach (int attInvolved in AttributesInvolved)
            {
                // Indices are stored zero-based and written one-based: attributes 0 and 3 become 1
                // and 4.
                attsInvolved.AddItem(new CQstLong() { Value = attInvolved + 1 });
            }
            obj.AddItem("attributes", attsInvolved);
            obj.AddItem("replace_att", new CQstLong() { Value = this.MergedDestination + 1 });
            obj.AddItem("label", oQstFactory.GetNewString(ScriptMethods.ESTEP(this.MergedRowLabel, oSymbolTables)));
            // LINE_BREAK, the constructor's default, is expressed by leaving out "format"; any
            // other style is written as its description.
            if (this.MultipleItemStyle != EMergedRowsMultipleItemStyle.Enum.LINE_BREAK)
            {
                obj.AddItem("format", new CQstString() { Value = this.MultipleItemStyle.ToDescription() });
            }

            return obj;
        }
    }
}
