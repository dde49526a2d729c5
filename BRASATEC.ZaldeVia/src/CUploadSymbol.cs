/*
 * Turns a variable's upload record into bytes and rebuilds it from them. The record holds its use,
 * upload type, name, owner, verifier and export recipe. Serialize writes a fixed header: the use,
 * the upload-type code for some uses, the name, a generatable flag for data generators, then the
 * owner. After the header it adds a length-prefixed Deflate block holding the verifier or the
 * export delegates and arguments. Deserialize reads the same fields back in the same order. Owners
 * and list arguments are stored as category tags plus positions or ids inside the live managers
 * reached through CGlobalVariables. Reading them back therefore needs those managers to hold the
 * same items in the same order as when they were written.
 */
namespace BRASATEC.ZaldeVia
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;
    using BRASATEC.ZaldeVia.Data;

    /// <summary>
    /// This class is serialized to disk to record the owner and nature of any uploaded variable. ( No more reliance on
    /// parsing labels. ) It now supports new ways to generate exported variables, like registry variables.
    /// </summary>
    [Serializable]
    public class CUploadSymbol : CMemoryBackedSerializer, IEquatable<CUploadSymbol>
    {
        // Type indices in serialization.
        private const byte PrimitiveType = 0;
        /// <summary>
        /// Each non-null export argument is preceded by one of these tags, and Deserialize switches
        /// on the tag to decide how to rebuild the argument.
        /// </summary>
        private const byte DataOwnerType = 1;
        private const byte ListType = 2;
        private const byte MiscType = 3;

        /// <summary>
        /// Numbers under which primitive values are written to the stream.
        /// </summary>
        private enum EPrimitiveType : byte
        {
            /// <summary>
            /// These numbers are persisted, both as argument type codes and as upload-type codes,
            /// so changing a value changes how existing stored bytes are read back.
            /// </summary>
            SByte = 0,
            Byte = 1,
            Int16 = 2,
            UInt16 = 3,
            Int32 = 4,
            UInt32 = 5,
            Int64 = 6,
            UInt64 = 7,
            Char = 8,
            Single = 9,
            Double = 10,
            Decimal = 11,
            Boolean = 12,
            String = 13,
        }

        /// <summary>
        /// Maps the four accepted UploadType strings to the byte code written by Serialize;
        /// Deserialize reverses the mapping with its own switch. For example "int" is written as 6,
        /// the Int64 code, and 6 is read back as "int". An UploadType outside these keys makes the
        /// dictionary indexer throw during Serialize.
        /// </summary>
        private readonly Lazy<Dictionary<string, byte>> m_oSerializeUploadType = new Lazy<Dictionary<string, byte>>(
            () => new Dictionary<string, byte>
            {
                {"text", (byte) EPrimitiveType.String},
                {"int", (byte) EPrimitiveType.Int64},
                {"double", (byte) EPrimitiveType.Double},
                {"bool", (byte) EPrimitiveType.Boolean},
            });

        /// <summary>
        /// Method that given some variable arguments performs the calculation of the export symbol
        /// in specific implementations.
        /// </summary>
        /// <param name="oJob">Object that provides access to the object on which the symbols will be created.</param>
        /// <param name="oRecodeMap">Current recode map that takes care of value replacement in the variable names.</param>
        /// <param name="oArgs">Array of properties needed to describe the equation for the computed item.</param>
        /// <returns>The list of export symbols generated.</returns>
        public delegate List<CExportSymbol> UploadToExport(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oArgs);

        /// <summary>
        /// Method that given some variable arguments performs the calculation of the export symbol value labels
        /// in specific implementations.
        /// </summary>
        /// <param name="oJob">Object that provides access to the object on which the symbols will be created.</param>
        /// <param name="oRecodeMap">Current recode map that takes care of value replacement in the variable names.</param>
        /// <param name="oArgs">Array of properties needed to describe the equation for the computed item.</param>
        /// <returns>The list of value labels for the export symbol.</returns>
        public delegate List<CExportSymbol.SValueLabel> ExportValueLabels(ICreateExportSymbols oJob, CRecodeMap oRecodeMap, object[] oArgs);

        /// <summary>
        /// Method that builds the list of variable export symbols based in specific implementations.
        /// </summary>
        public UploadToExport ToExportSymbol { get; set; }

        /// <summary>
        /// Method that builds the list of variable export symbols' value labels based in specific implementations.
        /// </summary>
        public ExportValueLabels ValueLabels { get; set; }

        /// <summary>
        /// Arguments to build the export symbol, defined when the variable is created.
        /// </summary>
        public object[] ToExportSymbolArgs { get; set; }

        /// <summary>
        /// Get or Set -1 for not yet set, else one of ESymbolUse.Enum
        /// </summary>
        public ESymbolUse.Enum SymbolUse { get; set; }

        /// <summary>
        /// Get or Set one of - text, int, double or bool
        /// </summary>
        public string UploadType { get; set; }

        /// <summary>
        /// Get or Set type string - should not be null or empty.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Get or Set the verification methodology and the specific category of array the symbol belongs to.
        /// </summary>
        public IFieldVerifier Verifier { get; set; }

        /// <summary>
        /// Get or Set has the symbol been generated but is not yet saved to disk.
        /// </summary>
        public bool IsGeneratable { get; set; }

        /// <summary>
        /// Get or Set the the owner of this symbol.
        /// </summary>
        public IDataOwner Owner { get; set; }

        /// <summary>
        /// Checks whether the given upload symbol belongs to the same variable as this one.
        /// </summary>
        /// <param name="other">The other upload symbol.</param>
        /// <returns>True is they refer to the same variable in the same category, otherwise false.</returns>
        public bool Equals(CUploadSymbol other)
        {
            // Both Verifier and Owner are interface-typed, so == compares references here, not
            // contents. The argument arrays match when both are null, or when both are present and
            // SequenceEqual finds the elements equal pairwise by their default equality.
            return other != null
                   && SymbolUse == other.SymbolUse
                   && UploadType == other.UploadType
                   && Name == other.Name
                   && IsGeneratable == other.IsGeneratable
                   && Verifier == other.Verifier
                   && Owner == other.Owner
                   && (ToExportSymbolArgs == null && other.ToExportSymbolArgs == null
                       || ToExportSymbolArgs != null && other.ToExportSymbolArgs != null && ToExportSymbolArgs.SequenceEqual(other.ToExportSymbolArgs));
        }

        public override string ToString()
        {
            return string.Format("CUploadSymbol(Name={0}, UploadType={1}, Owner={2})", Name, UploadType, Owner);
        }

        /// <summary>
        /// Writes a one-byte presence flag before the value. It writes 0 for null and stops there;
        /// otherwise it writes 1 followed by the formatter's output. ReadValue consumes exactly
        /// this layout.
        /// </summary>
        private static void WriteValue(Stream stream, object value, IRemotingFormatter formatter, params Header[] headers)
        {
            if (value == null)
            {
                stream.WriteByte(0);
                return;
            }

            stream.WriteByte(1);
            formatter.Serialize(stream, value, headers);
        }

        /// <summary>
        /// Reads the presence flag written by WriteValue; a 0 gives null without touching the
        /// formatter, anything else deserializes the next object and casts it to T.
        /// </summary>
        private static T ReadValue<T>(Stream stream, IFormatter formatter)
            where T : class
        {
            return stream.ReadByte() == 0 ? null : (T)formatter.Deserialize(stream);
        }

        /// <summary>
        /// Writes the owner block only for ACCUMULATE, DATAGENERATOR and EXPORT; other uses write
        /// nothing, and DeserializeOwner sets Owner to null for them.
        /// </summary>
        private void SerializeOwner(Stream stream)
        {
            switch (SymbolUse)
            {
                case ESymbolUse.Enum.ACCUMULATE:
                case ESymbolUse.Enum.DATAGENERATOR:
                case ESymbolUse.Enum.EXPORT:
                    // Each branch starts with a true boolean, so DeserializeOwner can read one
                    // flag and learn whether an owner follows. For EXPORT that flag is written by
                    // SerializeDataOwner.
                    if (Owner != null)
                    {
                        switch (SymbolUse)
                        {
                            case ESymbolUse.Enum.ACCUMULATE:
                            case ESymbolUse.Enum.DATAGENERATOR:
                                // Accumulate and data-generator owners keep only their category;
                                // DeserializeOwner restores them as a wrapper carrying that
                                // category, not as the original object.
                                stream.Write(true);
                                stream.Write((int)Owner.Category);
                                break;

                            case ESymbolUse.Enum.EXPORT:
                                // Export owners are stored as a full locator so the same live
                                // object can be found again on reading.
                                SerializeDataOwner(stream, Owner);
                                break;
                        }
                    }
                    else
                    {
                        // A false flag marks a missing owner and nothing more is written for it.
                        stream.Write(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Mirrors SerializeOwner. The flag read first decides whether an owner follows, and the
        /// use decides whether it comes back as a category-only wrapper or as a located live
        /// object.
        /// </summary>
        private void DeserializeOwner(Stream stream)
        {
            switch (SymbolUse)
            {
                case ESymbolUse.Enum.ACCUMULATE:
                case ESymbolUse.Enum.DATAGENERATOR:
                case ESymbolUse.Enum.EXPORT:
                    if (stream.ReadBoolean())
                    {
                        switch (SymbolUse)
                        {
                            case ESymbolUse.Enum.ACCUMULATE:
                            case ESymbolUse.Enum.DATAGENERATOR:
                                // Only the category survives the round trip, so Owner here is a
                                // new CDataOwnerWrapper, never the instance that was serialized.
                                Owner = new CDataOwnerWrapper { Category = (EDataCategory.Enum)stream.ReadInt32() };
                                break;

                            case ESymbolUse.Enum.EXPORT:
                                Owner = DeserializeDataOwner(stream);
                                break;
                        }
                    }
                    else
                    {
                        Owner = null;
                    }
                    break;
                // Uses that never write an owner block must not read one, otherwise the following
                // bytes would be taken as owner data.
                default:
                    Owner = null;
                    break;
            }
        }

        /// <summary>
        /// Serializes the current instance to an array of bytes.
        /// </summary>
        /// <returns>Array of bytes that represent the binary serialization of the instance.</returns>
        public override byte[] Serialize()
        {
            // Builds the byte image in one memory stream. After the plain header it adds a
            // Deflate-compressed block for DATAGENERATOR and EXPORT symbols, holding the verifier
            // or the export delegates and arguments.
            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                // The use is written first because every later field, on both writing and reading,
                // depends on it.
                stream.Write((int)SymbolUse);
                switch (SymbolUse)
                {
                    case ESymbolUse.Enum.UPLOAD:
                    case ESymbolUse.Enum.ACCUMULATE:
                    case ESymbolUse.Enum.EXPORT:
                        // The upload type becomes a single byte code through
                        // m_oSerializeUploadType, so UploadType must be one of text, int, double
                        // or bool for these three uses.
                        stream.WriteByte(m_oSerializeUploadType.Value[UploadType]);
                        break;
                }

                // The name is written for every use.
                stream.WriteString(Name);
                if (SymbolUse == ESymbolUse.Enum.DATAGENERATOR)
                {
                    // Only data generators carry the generatable flag; Deserialize reads it under
                    // the same condition.
                    stream.Write(IsGeneratable);
                }

                // The owner must come after the name and flag because DeserializeOwner reads it at
                // exactly this point.
                SerializeOwner(stream);

                // The optional payload is compressed into a separate buffer first so its
                // compressed length can be written ahead of it in the main stream.
                using (var tempStream = new MemoryStream())
                {
                    // leaveOpen is true so tempStream can still be read after the Deflate stream
                    // is disposed. Disposing it first flushes the remaining compressed bytes into
                    // tempStream.
                    using (var zipStream = new DeflateStream(tempStream, CompressionMode.Compress, true))
                    {
                        if (SymbolUse == ESymbolUse.Enum.DATAGENERATOR)
                        {
                            // The verifier goes through the binary formatter with a presence flag,
                            // so a null verifier reads back as null.
                            WriteValue(zipStream, Verifier, formatter);
                        }

                        if (SymbolUse == ESymbolUse.Enum.EXPORT)
                        {
                            // The delegates are wrapped in SerializeDelegate before formatting.
                            // Each is preceded by a presence flag, so a missing delegate comes
                            // back as null.
                            WriteValue(zipStream, ToExportSymbol == null ? null : new SerializeDelegate(ToExportSymbol), formatter);
                            WriteValue(zipStream, ValueLabels == null ? null : new SerializeDelegate(ValueLabels), formatter);
                            // The argument count is written as one byte. A null array writes 0,
                            // and so does an empty array; Deserialize turns a count of 0 into a
                            // null array, so an empty array reads back as null.
                            if (ToExportSymbolArgs != null)
                            {
                                zipStream.WriteByte((byte)ToExportSymbolArgs.Length);
                                foreach (var oArg in ToExportSymbolArgs)
                                {
                                    if (oArg != null)
                                    {
                                        zipStream.Write(true);
                                        // Types found in TypeNumber are written as the
                                        // PrimitiveType tag, then their EPrimitiveType code, then
                                        // the raw value. The switch below must cover the same
                                        // codes as the reader's switch.
                                        if (TypeNumber.Value.ContainsKey(oArg.GetType()))
                                        {
                                            zipStream.WriteByte(PrimitiveType);
                                            zipStream.WriteByte(TypeNumber.Value[oArg.GetType()]);
                                            // Each case casts to the exact runtime type recorded
                                            // in TypeNumber, so the unboxing matches and the
                                            // matching read call restores the same type.
                                            switch ((EPrimitiveType)TypeNumber.Value[oArg.GetType()])
                                            {
                                                case EPrimitiveType.Boolean:
                                                    zipStream.Write((bool)oArg);
                                                    break;
                                                case EPrimitiveType.Byte:
                                                    zipStream.Write((byte)oArg);
                                                    break;
                                                case EPrimitiveType.SByte:
                                                    zipStream.Write((sbyte)oArg);
                                                    break;
                                                case EPrimitiveType.Int16:
                                                    zipStream.Write((short)oArg);
                                                    break;
                                                case EPrimitiveType.UInt16:
                                                    zipStream.Write((ushort)oArg);
                                                    break;
                                                case EPrimitiveType.Int32:
                                                    zipStream.Write((int)oArg);
                                                    break;
                                                case EPrimitiveType.UInt32:
                                                    zipStream.Write((uint)oArg);
                                                    break;
                                                case EPrimitiveType.Int64:
                                                    zipStream.Write((long)oArg);
                                                    break;
                                                case EPrimitiveType.UInt64:
                                                    zipStream.Write((ulong)oArg);
                                                    break;
                                                case EPrimitiveType.Char:
                                                    zipStream.Write((char)oArg);
                                                    break;
                                                case EPrimitiveType.Single:
                                                    zipStream.Write((float)oArg);
                                                    break;
                                                case EPrimitiveType.Double:
                                                    zipStream.Write((double)oArg);
                                                    break;
                                                case EPrimitiveType.Decimal:
                                                    zipStream.Write((decimal)oArg);
                                                    break;
                                                case EPrimitiveType.String:
                                                    zipStream.WriteString((string)oArg);
                                                    break;
                                            }
                                        }
                                        else if (oArg is IDataOwner)
                                        {
                                            // Data-owner arguments reuse the owner locator format;
                                            // Deserialize reads its leading boolean before calling
                                            // DeserializeDataOwner.
                                            zipStream.WriteByte(DataOwnerType);
                                            SerializeDataOwner(zipStream, (IDataOwner)oArg);
                                        }
                                        else if (oArg is IList)
                                        {
                                            zipStream.WriteByte(ListType);
                                            // Lists are stored by their position in the list
                                            // manager, found by matching the name. An unmatched
                                            // name gives -1, which Deserialize turns back into a
                                            // null argument.
                                            var nIndexLocal = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager")).IndexOf(l => l.Name == ((IList)oArg).Name);
                                            zipStream.Write(nIndexLocal);
                                        }
                                        else
                                        {
                                            // Any other argument is serialized whole by the binary
                                            // formatter, so its type must be serializable.
                                            zipStream.WriteByte(MiscType);
                                            // The value is first written into its own buffer with
                                            // a presence flag, so the reader can take exactly that
                                            // many bytes before handing them to the formatter.
                                            using (var oTempStream = new MemoryStream())
                                            {
                                                WriteValue(oTempStream, oArg, formatter);
                                                // Position is a long and equals the buffer length
                                                // after the sequential write; Deserialize reads it
                                                // back with ReadInt64.
                                                zipStream.Write(oTempStream.Position);
                                                zipStream.Write(oTempStream.ToArray());
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A false flag keeps a null slot in the array, so later
                                        // arguments keep their positions.
                                        zipStream.Write(false);
                                    }
                                }
                            }
                            else
                            {
                                // A zero count tells Deserialize that no argument array follows.
                                zipStream.WriteByte(0);
                            }
                        }
                    }

                    // The compressed block is prefixed with its length as an int so Deserialize
                    // can cut it out of the main stream before decompressing.
                    if (tempStream.Position > 0)
                    {
                        stream.Write((int)tempStream.Position);
                        stream.Write(tempStream.ToArray());
                    }
                }

                // ToArray copies the whole written buffer, regardless of the current position.
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Writes a presence flag and the owner's category, then a category-specific locator. The
        /// locator is a position in a manager list, an exercise id, or a pair of positions.
        /// Categories not listed write nothing after the category, and DeserializeDataOwner must
        /// read exactly the same fields for each category.
        /// </summary>
        private static void SerializeDataOwner(Stream stream, IDataOwner owner)
        {
            // The leading true matches the flag that DeserializeOwner and the DataOwnerType
            // argument reader check before locating the owner.
            stream.Write(true);
            stream.Write((int)owner.Category);
            switch (owner.Category)
            {
                case EDataCategory.Enum.CVA:
                case EDataCategory.Enum.SELECT:
                case EDataCategory.Enum.NUMERIC:
                case EDataCategory.Enum.OPEN_END:
                case EDataCategory.Enum.ACA_RATING:
                case EDataCategory.Enum.ACA_PAIR:
                case EDataCategory.Enum.ACA_CALIBRATION:
                case EDataCategory.Enum.ACA_UNACCEPTABLE:
                case EDataCategory.Enum.CBC_RANDOM_TASK:
                case EDataCategory.Enum.CBC_FIXED_TASK:
                case EDataCategory.Enum.GRID:
                case EDataCategory.Enum.RANKING:
                case EDataCategory.Enum.CONSTANT_SUM:
                case EDataCategory.Enum.MAXDIFF:
                case EDataCategory.Enum.QUOTA:
                case EDataCategory.Enum.ACBC_BYO:
                case EDataCategory.Enum.ACBC_SCREENING:
                case EDataCategory.Enum.ACBC_MUST_HAVE:
                case EDataCategory.Enum.ACBC_UNACCEPTABLE:
                case EDataCategory.Enum.ACBC_CHOICE_TASK:
                case EDataCategory.Enum.ACBC_CALIBRATION:
                case EDataCategory.Enum.SEMANTIC_DIFFERENTIAL:
                    // Question-backed owners are found by reference among the question manager's
                    // questions; the index is read back through the manager's indexer.
                    var nIndex = ((CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager")).IndexOf(q => q == owner);
                    stream.Write(nIndex);
                    break;
                case EDataCategory.Enum.ACA_IMPORTANCE:
                    // Importance items may belong to a question or to the exercise itself; which one is written first.
                    stream.Write(owner is CAcaQuestion);
                    // The boolean tells DeserializeDataOwner whether a question index follows or
                    // an exercise id looked up in the ACA manager.
                    if (owner is CAcaQuestion)
                    {
                        stream.Write(((CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager")).IndexOf(q => q == owner));
                    }
                    else
                    {
                        stream.Write(((IExercise)owner).ExerciseId);
                    }
                    break;
                case EDataCategory.Enum.ACA_SYSTEM:
                case EDataCategory.Enum.CVA_SYSTEM:
                case EDataCategory.Enum.CBC_SYSTEM:
                case EDataCategory.Enum.MAXDIFF_SYSTEM:
                case EDataCategory.Enum.ACBC_SYSTEM:
                    // Exercise-level system owners are stored by exercise id and resolved through
                    // the manager that matches their category.
                    stream.Write(((IExercise)owner).ExerciseId);
                    break;
                case EDataCategory.Enum.FREE_FORMAT:
                case EDataCategory.Enum.FREE_FORMAT_CHECK_BOX:
                case EDataCategory.Enum.FREE_FORMAT_COMBO_BOX:
                case EDataCategory.Enum.FREE_FORMAT_HIDDEN:
                case EDataCategory.Enum.FREE_FORMAT_NUMERIC:
                case EDataCategory.Enum.FREE_FORMAT_RADIO:
                case EDataCategory.Enum.FREE_FORMAT_TEXT:
                case EDataCategory.Enum.FREE_FORMAT_TEXTAREA:
                    var oFfqManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
                    // Walks the free-format questions in manager order until one of them contains
                    // the owner among its variables. It then writes that question's index and the
                    // variable's index inside it, which DeserializeDataOwner reads back with
                    // GetVariable.
                    var nIdx = oFfqManager.GetFirstIdxOfQuestType(EQuestionType.Enum.FREE_FORMAT);
                    while (nIdx != -1)
                    {
                        var nVarIdx = ((CFreeFormatQuestion)oFfqManager[nIdx]).IndexOf(f => f == owner);
                        if (nVarIdx != -1)
                        {
                            stream.Write(nIdx);
                            stream.Write(nVarIdx);
                            break;
                        }

                        // -1 from GetNextQuestionOfType ends the scan.
                        nIdx = oFfqManager.GetNextQuestionOfType(EQuestionType.Enum.FREE_FORMAT, nIdx);
                    }
                    break;
                case EDataCategory.Enum.PASSWORD_FIELD:
                    // Password, pass-in and merged fields are stored as their position in the
                    // owning manager's DataDefs, matched by reference.
                    stream.Write(((CPasswordManager)CGlobalVariables.Singleton.EventManager.GetListener("CPasswordManager")).DataDefs.IndexOf(d => d == owner));
                    break;
                case EDataCategory.Enum.PASS_IN_FIELD:
                    stream.Write(((CPassInFieldManager)CGlobalVariables.Singleton.EventManager.GetListener("CPassInFieldManager")).DataDefs.IndexOf(d => d == owner));
                    break;
                case EDataCategory.Enum.MERGED_FIELD:
                    stream.Write(((CMergedFieldManager)CGlobalVariables.Singleton.EventManager.GetListener("CMergedFieldManager")).DataDefs.IndexOf(d => d == owner));
                    break;
                case EDataCategory.Enum.MERGED_VARIABLE:
                    var oMergedVar = (CMergedVariable)owner;
                    // Merged variables are located by name in the active respondents table. When
                    // no table is active, the data table file is opened for the lookup and
                    // disposed right after.
                    var oMergedTable = RespondentsDataTable.ActiveRespondentsDataTable;
                    if (oMergedTable == null)
                    {
                        using (var dataTable = new RespondentsDataTable())
                        {
                            dataTable.Open(RespondentsDataTable.GetDataTableFileName(), true);
                            // The position is taken from MergedVariableNames, while
                            // DeserializeDataOwner reads it back through MergedVariables. Both
                            // sequences must therefore keep the same order.
                            stream.Write(dataTable.MergedVariableNames.IndexOf(m => m == oMergedVar.Name));
                        }
                    }
                    else
                    {
                        stream.Write(oMergedTable.MergedVariableNames.IndexOf(m => m == oMergedVar.Name));
                    }
                    break;
                case EDataCategory.Enum.SEGMENT_VARIABLE:
                    var oSegVar = (CSegmentVariable)owner;
                    var oSegTable = RespondentsDataTable.ActiveRespondentsDataTable;
                    if (oSegTable == null)
                    {
                        using (var dataTable = new RespondentsDataTable())
                        {
                            dataTable.Open(RespondentsDataTable.GetDataTableFileName(), true);
                            // Segment variables follow the same pattern as merged variables, with
                            // SegmentVariableNames on writing and SegmentVariables on reading.
                            stream.Write(dataTable.SegmentVariableNames.IndexOf(m => m == oSegVar.Name));
                        }
                    }
                    else
                    {
                        stream.Write(oSegTable.SegmentVariableNames.IndexOf(m => m == oSegVar.Name));
                    }
                    break;
                // These categories need no locator; the category alone lets DeserializeDataOwner
                // rebuild or fetch the owner.
                case EDataCategory.Enum.SYSTEM:
                case EDataCategory.Enum.CONSTRUCTED_LIST:
                    break;
            }
        }

        /// <summary>
        /// Populates the current instance from a given array of bytes.
        /// </summary>
        /// <param name="data">Array of bytes representing the binary serialization of an instance.</param>
        /// <returns>Number of bytes serialized, which should always be equal to the full length of the array.</returns>
        public override long Deserialize(byte[] data)
        {
            // Reads the fields in the order Serialize wrote them and resets every property that
            // the stored use does not carry. This leaves a reused instance with no values from an
            // earlier symbol.
            using (var stream = new MemoryStream(data))
            {
                var formatter = new BinaryFormatter();
                // The use decides which fields follow, so it is read first, as Serialize wrote it.
                SymbolUse = (ESymbolUse.Enum)stream.ReadInt32();
                switch (SymbolUse)
                {
                    case ESymbolUse.Enum.UPLOAD:
                    case ESymbolUse.Enum.ACCUMULATE:
                    case ESymbolUse.Enum.EXPORT:
                        // Maps the stored code back to its string. A code outside the four known
                        // values leaves UploadType at whatever it held before.
                        switch (stream.ReadByte())
                        {
                            case (byte)EPrimitiveType.String:
                                UploadType = "text";
                                break;

                            case (byte)EPrimitiveType.Int64:
                                UploadType = "int";
                                break;

                            case (byte)EPrimitiveType.Double:
                                UploadType = "double";
                                break;

                            case (byte)EPrimitiveType.Boolean:
                                UploadType = "bool";
                                break;
                        }
                        break;
                }

                // The name is read for every use.
                Name = stream.ReadString();
                if (SymbolUse == ESymbolUse.Enum.DATAGENERATOR)
                {
                    IsGeneratable = stream.ReadBoolean();
                }

                // Must run after the name and generatable flag, since SerializeOwner wrote the
                // owner at that point.
                DeserializeOwner(stream);

                // Only these two uses read the compressed block, matching what Serialize put into
                // it.
                if (SymbolUse == ESymbolUse.Enum.DATAGENERATOR || SymbolUse == ESymbolUse.Enum.EXPORT)
                {
                    // Read chunk of code and decompress.
                    var bytes = new byte[stream.ReadInt32()];
                    // The int read just before gives the compressed size, so only this symbol's
                    // block is taken from the stream.
                    stream.Read(bytes);
                    using (var tempStream = new MemoryStream())
                    {
                        using (var sourceStream = new MemoryStream(bytes))
                        {
                            using (var unZipStream = new DeflateStream(sourceStream, CompressionMode.Decompress))
                            {
                                // The whole block is inflated into memory before any value is read
                                // from it.
                                unZipStream.CopyTo(tempStream);
                            }
                        }

                        // CopyTo leaves the buffer positioned at its end, so the position is reset
                        // before reading.
                        tempStream.Position = 0;
                        // Inside the block, data generators hold only the verifier and exports
                        // hold only the delegates and arguments, so each use reads its own part.
                        Verifier = SymbolUse == ESymbolUse.Enum.DATAGENERATOR ? ReadValue<IFieldVerifier>(tempStream, formatter) : null;
                        if (SymbolUse == ESymbolUse.Enum.EXPORT)
                        {
                            // The two delegate wrappers are read in the order Serialize wrote
                            // them, export builder first and value-label builder second, and each
                            // is unwrapped to its delegate type.
                            var oResult = ReadValue<SerializeDelegate>(tempStream, formatter);
                            ToExportSymbol = oResult == null ? null : (UploadToExport)oResult.Delegate;
                            oResult = ReadValue<SerializeDelegate>(tempStream, formatter);
                            ValueLabels = oResult == null ? null : (ExportValueLabels)oResult.Delegate;
                            // The one-byte count written by Serialize; 0 means no arguments and
                            // yields a null array.
                            var nLength = tempStream.ReadByte();
                            if (nLength > 0)
                            {
                                ToExportSymbolArgs = new object[nLength];
                                for (var i = 0; i < nLength; i++)
                                {
                                    if (tempStream.ReadBoolean())
                                    {
                                        // The type tag chooses the rebuild path: a primitive read,
                                        // an owner locator, a list index, or a formatter payload.
                                        switch (tempStream.ReadByte())
                                        {
                                            case PrimitiveType:
                                                switch (tempStream.ReadByte())
                                                {
                                                    case (byte)EPrimitiveType.Boolean:
                                                        ToExportSymbolArgs[i] = tempStream.ReadBoolean();
                                                        break;
                                                    case (byte)EPrimitiveType.Byte:
                                                        // The byte value is narrowed from the int that
                                                        // ReadByte returns, which is 0 to 255 for a read
                                                        // byte.
                                                        ToExportSymbolArgs[i] = (byte)tempStream.ReadByte();
                                                        break;
                                                    case (byte)EPrimitiveType.SByte:
                                                        // The unchecked narrowing restores negative values,
                                                        // so a stored 255 comes back as -1.
                                                        ToExportSymbolArgs[i] = (sbyte)tempStream.ReadByte();
                                                        break;
                                                    case (byte)EPrimitiveType.Int16:
                                                        ToExportSymbolArgs[i] = tempStream.ReadInt16();
                                                        break;
                                                    case (byte)EPrimitiveType.UInt16:
                                                        ToExportSymbolArgs[i] = tempStream.ReadUInt16();
                                                        break;
                                                    case (byte)EPrimitiveType.Int32:
                                                        ToExportSymbolArgs[i] = tempStream.ReadInt32();
                                                        break;
                                                    case (byte)EPrimitiveType.UInt32:
                                                        ToExportSymbolArgs[i] = tempStream.ReadUInt32();
                                                        break;
                                                    case (byte)EPrimitiveType.Int64:
                                                        ToExportSymbolArgs[i] = tempStream.ReadInt64();
                                                        break;
                                                    case (byte)EPrimitiveType.UInt64:
                                                        ToExportSymbolArgs[i] = tempStream.ReadUInt64();
                                                        break;
                                                    case (byte)EPrimitiveType.Char:
                                                        ToExportSymbolArgs[i] = tempStream.ReadChar();
                                                        break;
                                                    case (byte)EPrimitiveType.Single:
                                                        ToExportSymbolArgs[i] = tempStream.ReadSingle();
                                                        break;
                                                    case (byte)EPrimitiveType.Double:
                                                        ToExportSymbolArgs[i] = tempStream.ReadDouble();
                                                        break;
                                                    case (byte)EPrimitiveType.Decimal:
                                                        ToExportSymbolArgs[i] = tempStream.ReadDecimal();
                                                        break;
                                                    case (byte)EPrimitiveType.String:
                                                        ToExportSymbolArgs[i] = tempStream.ReadString();
                                                        break;
                                                }
                                                break;
                                            case DataOwnerType:
                                                // Consumes the presence flag written by
                                                // SerializeDataOwner before the category-based
                                                // lookup.
                                                if (tempStream.ReadBoolean())
                                                {
                                                    ToExportSymbolArgs[i] = DeserializeDataOwner(tempStream);
                                                }
                                                break;
                                            case ListType:
                                                var oListManager = ((CListManager)CGlobalVariables.Singleton.EventManager.GetListener("CListManager"));
                                                var nIndex = tempStream.ReadInt32();
                                                // A stored -1 means the list was not found on
                                                // writing and restores a null argument; any other
                                                // value indexes the list manager.
                                                ToExportSymbolArgs[i] = nIndex == -1 ? null : oListManager[nIndex];
                                                break;
                                            case MiscType:
                                                // The long length written by Serialize tells how
                                                // many bytes belong to this argument's formatter
                                                // payload.
                                                var bytes2 = new byte[tempStream.ReadInt64()];
                                                tempStream.Read(bytes2);
                                                using (var oTempStream = new MemoryStream(bytes2))
                                                {
                                                    // The first byte is WriteValue's presence flag; the
                                                    // formatter reads the rest.
                                                    if (oTempStream.ReadByte() != 0)
                                                    {
                                                        ToExportSymbolArgs[i] = formatter.Deserialize(oTempStream);
                                                    }
                                                }
                                                break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A zero count means no array, so an empty array written by
                                // Serialize also ends up null here.
                                ToExportSymbolArgs = null;
                            }
                        }
                        else
                        {
                            // Data generators carry no export recipe, so any leftover delegates
                            // and arguments are cleared.
                            ValueLabels = null;
                            ToExportSymbol = null;
                            ToExportSymbolArgs = null;
                        }
                    }
                }
                else
                {
                    // Uses without a compressed block carry neither a verifier nor an export
                    // recipe, so all four are cleared.
                    Verifier = null;
                    ValueLabels = null;
                    ToExportSymbol = null;
                    ToExportSymbolArgs = null;
                }
            }

            // Returns the full input length, not the number of bytes actually consumed.
            return data.Length;
        }

        /// <summary>
        /// Reverses SerializeDataOwner. It reads the category, then the locator that category uses,
        /// and resolves it against the current managers or respondents table. A category not in the
        /// switch returns null.
        /// </summary>
        private static IDataOwner DeserializeDataOwner(Stream stream)
        {
            var nVal = (EDataCategory.Enum)stream.ReadInt32();
            IDataOwner oResult = null;
            switch (nVal)
            {
            case EDataCategory.Enum.CVA:
            case EDataCategory.Enum.SELECT:
            case EDataCategory.Enum.NUMERIC:
            case EDataCategory.Enum.OPEN_END:
            case EDataCategory.Enum.ACA_RATING:
            case EDataCategory.Enum.ACA_PAIR:
            case EDataCategory.Enum.ACA_CALIBRATION:
            case EDataCategory.Enum.ACA_UNACCEPTABLE:
            case EDataCategory.Enum.CBC_RANDOM_TASK:
            case EDataCategory.Enum.CBC_FIXED_TASK:
            case EDataCategory.Enum.GRID:
            case EDataCategory.Enum.RANKING:
            case EDataCategory.Enum.CONSTANT_SUM:
            case EDataCategory.Enum.MAXDIFF:
            case EDataCategory.Enum.QUOTA:
            case EDataCategory.Enum.ACBC_BYO:
            case EDataCategory.Enum.ACBC_SCREENING:
            case EDataCategory.Enum.ACBC_MUST_HAVE:
            case EDataCategory.Enum.ACBC_UNACCEPTABLE:
            case EDataCategory.Enum.ACBC_CHOICE_TASK:
            case EDataCategory.Enum.ACBC_CALIBRATION:
            case EDataCategory.Enum.SEMANTIC_DIFFERENTIAL:
                // The stored index is looked up in the question manager, so questions must not
                // have been reordered since writing.
                oResult = (IDataOwner)((CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager"))[stream.ReadInt32()];
                break;
            case EDataCategory.Enum.ACA_IMPORTANCE:
                // The boolean decides between a question index and an ACA exercise id, matching
                // how SerializeDataOwner wrote it.
                oResult = stream.ReadBoolean()
                    ? (IDataOwner)((CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager"))[stream.ReadInt32()]
                    : ((CACAManager)CGlobalVariables.Singleton.EventManager.GetListener("CACAManager")).ExerciseById(stream.ReadInt32());
                break;
            case EDataCategory.Enum.CVA_SYSTEM:
                oResult = ((CCVAManager)CGlobalVariables.Singleton.EventManager.GetListener("CCVAManager")).ExerciseById(stream.ReadInt32());
                break;
            case EDataCategory.Enum.ACA_SYSTEM:
                oResult = ((CACAManager)CGlobalVariables.Singleton.EventManager.GetListener("CACAManager")).ExerciseById(stream.ReadInt32());
                break;
            case EDataCategory.Enum.CBC_SYSTEM:
                oResult = ((CCBCManager)CGlobalVariables.Singleton.EventManager.GetListener("CCBCManager")).ExerciseById(stream.ReadInt32());
                break;
            case EDataCategory.Enum.MAXDIFF_SYSTEM:
                oResult = ((CMaxDiffManager)CGlobalVariables.Singleton.EventManager.GetListener("CMaxDiffManager")).ExerciseById(stream.ReadInt32());
                break;
            case EDataCategory.Enum.ACBC_SYSTEM:
                oResult = ((CAcbcManager)CGlobalVariables.Singleton.EventManager.GetListener("CAcbcManager")).ExerciseById(stream.ReadInt32());
                break;
            case EDataCategory.Enum.FREE_FORMAT:
            case EDataCategory.Enum.FREE_FORMAT_CHECK_BOX:
            case EDataCategory.Enum.FREE_FORMAT_COMBO_BOX:
            case EDataCategory.Enum.FREE_FORMAT_HIDDEN:
            case EDataCategory.Enum.FREE_FORMAT_NUMERIC:
            case EDataCategory.Enum.FREE_FORMAT_RADIO:
            case EDataCategory.Enum.FREE_FORMAT_TEXT:
            case EDataCategory.Enum.FREE_FORMAT_TEXTAREA:
                var oFfqManager = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");
                var nIdx = stream.ReadInt32();
                // Reads the question index first and the variable index second, in the order they
                // were written, and takes the variable from that free-format question.
                oResult = (IDataOwner)((CFreeFormatQuestion)oFfqManager[nIdx]).GetVariable(stream.ReadInt32());
                break;
            case EDataCategory.Enum.PASSWORD_FIELD:
                var oPwManager = (CPasswordManager)CGlobalVariables.Singleton.EventManager.GetListener("CPasswordManager");
                var nDefIdx = stream.ReadInt32();
                oResult = oPwManager.DataDefs[nDefIdx];
                break;
            case EDataCategory.Enum.PASS_IN_FIELD:
                var oPifManager = (CPassInFieldManager)CGlobalVariables.Singleton.EventManager.GetListener("CPassInFieldManager");
                var nPifIdx = stream.ReadInt32();
                oResult = oPifManager.DataDefs[nPifIdx];
                break;
            case EDataCategory.Enum.MERGED_FIELD:
                var oMergedManager = (CMergedFieldManager)CGlobalVariables.Singleton.EventManager.GetListener("CMergedFieldManager");
                var nMdIdx = stream.ReadInt32();
                oResult = oMergedManager.DataDefs[nMdIdx];
                break;
            case EDataCategory.Enum.CONSTRUCTED_LIST:
                // No locator was written; the list manager listener itself is returned as the
                // owner.
                oResult = (IDataOwner)CGlobalVariables.Singleton.EventManager.GetListener("CListManager");
                break;
            case EDataCategory.Enum.MERGED_VARIABLE:
                var oMergedVarIdx = stream.ReadInt32();
                var oMergedTable = RespondentsDataTable.ActiveRespondentsDataTable;
                if (oMergedTable == null)
                {
                    using (var dataTable = new RespondentsDataTable())
                    {
                        dataTable.Open(RespondentsDataTable.GetDataTableFileName(), true);
                        // Resolves the stored position against MergedVariables, using a
                        // temporarily opened table when none is active; the table is disposed once
                        // the element has been taken.
                        oResult = dataTable.MergedVariables.ElementAt(oMergedVarIdx);
                    }
                }
                else
                {
                    oResult = oMergedTable.MergedVariables.ElementAt(oMergedVarIdx);
                }
                break;
            case EDataCategory.Enum.SEGMENT_VARIABLE:
                var oSegVarIdx = stream.ReadInt32();
                var oSegTable = RespondentsDataTable.ActiveRespondentsDataTable;
                if (oSegTable == null)
                {
                    using (var dataTable = new RespondentsDataTable())
                    {
                        dataTable.Open(RespondentsDataTable.GetDataTableFileName(), true);
                        oResult = dataTable.SegmentVariables.ElementAt(oSegVarIdx);
                    }
                }
                else
                {
                    // Segment variables use the same lookup as merged variables, against
                    // SegmentVariables.
                    oResult = oSegTable.SegmentVariables.ElementAt(oSegVarIdx);
                }
                break;
            case EDataCategory.Enum.SYSTEM:
                // System owners are not looked up; each read creates a new
                // CSystemExportSymbolManager.
                oResult = new CSystemExportSymbolManager();
                break;
            }
            // Null when the category matched no case.
            return oResult;
        }
    }
}
