using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.IO;
using BRASATEC.ZaldeVia.Data;
using System.Linq;
using System.IO.Compression;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Describes a calculated symbol that is used for export
    /// sufficient to render into SPSS and DAT files.
    /// </summary>
    [Serializable]
    public class CExportSymbol : CMemoryBackedSerializer, ISerializable
    {
        /// <summary>
        /// Dictionary from a unique id to delegate that allows us to serialize calculated symbols
        /// without losing the connection to an arbitrary delegate.
        /// 
        /// Basically we key off all instances of calculated symbols that are of the same type by
        /// a unique id which can be serialized.  On deserialization, we just use the id to retrieve
        /// the delegate directly, which properly restores the closure of the method.  Uses static members
        /// to retain cross-study support.
        /// </summary>
        private static readonly Dictionary<int, Func<RespondentRecord, Tuple<string, bool>>> CallbackDelegates = new Dictionary<int, Func<RespondentRecord, Tuple<string, bool>>>(); 

        /// <summary>
        /// A simple class for storing a value and a label.
        /// </summary>
        [Serializable]
        public class SValueLabel
        {
            #region Properties

            /// <summary>
            /// Gets or sets the value
            /// </summary>
            public ValueType Value { get; set; }

            /// <summary>
            /// Gets or sets the label
            /// </summary>
            public string Label { get; set; }

            #endregion

            /// <summary>
            /// Returns a string representation of the current SValueLabel object.
            /// </summary>
            /// <returns>
            /// A string representation of the current SValueLabel object.
            /// </returns>
            public override string ToString()
            {
                return string.Format("SValueLabel(Value = {0}, Label = {1})", Value, Label);
            }
        }

        #region Properties

        /// <summary>
        /// The value labels.
        /// </summary>
        public List<SValueLabel> ValueLabels { get; set; }

        /// <summary>
        /// The data for this calculated symbol. E.g. "0134"
        /// </summary>
        public string Data { get; set; }

        /// <summary>
        /// The export type for this calculated symbol.
        /// </summary>
        public EExportType.Enum ExportType { get; set; }

        /// <summary>
        /// Returns true if value labels are specified.
        /// </summary>
        public bool HasValueLabels { get { return ValueLabels.Count > 0; } }

        /// <summary>
        /// Set to true if the data is missing, e.g. the source question was not
        /// asked of the respondent.
        /// </summary>
        public bool MissingData { get; set; }

        /// <summary>
        /// The name of the electronic control.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Number of decimal places for a numeric export.
        /// </summary>
        public int NumDecimalPlaces { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public CExportSymbol()
        {
            ValueLabels = new List<SValueLabel>();
            DataTags = new List<string>();
            Name = "";
            Width = 1;
        }

        /// <summary>
        /// A function that returns a tuple of the data value and a boolean specifying if the data is missing (e.g. question was never asked).
        ///
        /// Enables Symbols to actually be a calculated symbol.
        /// </summary>
        public Func<RespondentRecord, Tuple<string, bool>> DataCallback { get; set; }

        /// <summary>
        /// Gets or sets the variable label.
        /// </summary>
        public string VariableLabel
        {
            get { return m_strVariableLabel; }
            set 
            {
                m_strVariableLabel = value;
                // Line breaks are replaced with spaces so the label stays on one line. For
                // example, "Age\r\ngroup" becomes "Age group". Assigning null throws here.
                m_strVariableLabel = m_strVariableLabel.Replace("\r\n", " ");
                m_strVariableLabel = m_strVariableLabel.Replace("\r", " ");
                m_strVariableLabel = m_strVariableLabel.Replace("\n", " ");
            }
        }

        /// <summary>
        /// The width of the data.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// This field plus the name is unique (for toggle buttons).
        /// This field can also store regular answer tags (which are only unique via the name).
        /// </summary>
        public List<string> DataTags { get; set; }

        /// <summary>
        /// The transform to use when exporting.
        /// </summary>
        public EExportSymbolTransform.Enum Transform { get; set; }

        /// <summary>
        /// The underlying variable label value.
        /// </summary>
        private string m_strVariableLabel = "";

        /// <summary>
        /// The delegate's runtime unique ID.
        /// </summary>
        private int m_uid;
        #endregion

        #region Methods

        /// <summary>
        /// Returns a string representation of the current CExportSymbol object.
        /// </summary>
        /// <returns>
        /// A string representation of the current CExportSymbol object.
        /// </returns>
        public override string ToString()
        {
            return string.Format("CExportSymbol(Name = {0}, Data = {1}, ExportType = {2}, MissingData = {3}, NumDecimalPlaces = {4}, Width = {5}, Transform = {6}, DataTags = {7}, ValuesLabels = {8})",
                Name, Data, EExportType.EnumToString(ExportType), MissingData, NumDecimalPlaces, Width, EExportSymbolTransform.EnumToString(Transform), String.Join(", ", DataTags), String.Join(", ", ValueLabels));
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Constructor for deserializing the object from memory.
        /// </summary>
        /// <param name="info">The serialization information.</param>
        /// <param name="context">Serialization context.</param>
        public CExportSymbol(SerializationInfo info, StreamingContext context)
        {
            Data = info.GetString("Data");
            ExportType = (EExportType.Enum)info.GetValue("ExportType", typeof(EExportType.Enum));
            Transform = (EExportSymbolTransform.Enum)info.GetValue("Transform", typeof(EExportSymbolTransform.Enum));
            // This assigns the backing field directly and skips the line-break replacement, which
            // is fine because the stored label was already normalized.
            m_strVariableLabel = info.GetString("VariableLabel");
            MissingData = info.GetBoolean("MissingData");
            ValueLabels = (List<SValueLabel>)info.GetValue("ValueLabels", typeof(List<SValueLabel>));
            DataTags = (List<string>)info.GetValue("DataTags", typeof(List<string>));
            Name = info.GetString("Name");
            NumDecimalPlaces = info.GetInt32("NumDecimalPlaces");
            Width = info.GetInt32("Width");
            m_uid = info.GetInt32("uid");
            // Id 0 means there is no callback. Any other id must already be in CallbackDelegates
            // in this process; otherwise the lookup throws KeyNotFoundException.
            if (m_uid == 0)
            {
                DataCallback = null;
            }
            else
            {
                DataCallback = CallbackDelegates[m_uid];
            }
        }

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo"/> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info"><see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data.</param>
        /// <param name="context">serialization context.</param>
        /// <exception cref="T:System.Security.SecurityException">The caller does not have the required permission. </exception>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Data", Data);
            info.AddValue("ExportType", ExportType);
            info.AddValue("Transform", Transform);
            info.AddValue("VariableLabel", VariableLabel);
            info.AddValue("MissingData", MissingData);
            info.AddValue("ValueLabels", ValueLabels);
            info.AddValue("DataTags", DataTags);
            info.AddValue("Name", Name);
            info.AddValue("NumDecimalPlaces", NumDecimalPlaces);
            info.AddValue("Width", Width);
            // The delegate itself is not serialized. Only an id is written, and it is used to find
            // the same delegate again when the object is read back.
            if (DataCallback == null)
            {
                info.AddValue("uid", 0);
                return;
            }
            // The first time an instance with a callback is written, it takes the next id and
            // registers its delegate. Later writes reuse the same id, so the dictionary never gets
            // a duplicate key from this instance.
            if (m_uid == 0)
            {
                m_uid = _nextUid++;
                info.AddValue("uid", m_uid);
                CallbackDelegates.Add(m_uid, DataCallback);
            }
            else
            {
                info.AddValue("uid", m_uid);
            }
        }

        /// <summary>
        /// Ids start at 1 because 0 is reserved for "no callback".
        /// </summary>
        private static int _nextUid = 1;
        #endregion

        //==========================================================================================
        [System.Diagnostics.Conditional("DEBUG")]
        private void ObjectInvariant()
        {
            System.Diagnostics.Debug.Assert(m_strVariableLabel != null, "CExportSymbol.m_strVariableLabel != null");
        }
        //==========================================================================================

        public override byte[] Serialize()
        {
            using (var stream = new MemoryStream())
            {
                // The last argument leaves the MemoryStream open after the deflate stream is
                // disposed. The inner using block has to end before ToArray so that all compressed
                // data has been flushed.
                using (var deflateStream = new DeflateStream(stream, CompressionMode.Compress, true))
                {
                    // The field order here is the binary format. Deserialize reads it back in
                    // exactly this order, so both methods must change together.
                    deflateStream.WriteString(Data);
                    deflateStream.Write((int) ExportType);
                    deflateStream.Write((int) Transform);
                    deflateStream.WriteString(m_strVariableLabel);
                    deflateStream.Write(MissingData);
                    deflateStream.WriteString(Name);
                    deflateStream.Write(NumDecimalPlaces);
                    deflateStream.Write(Width);
                    // A boolean flag comes before each list so that null and empty can be told
                    // apart. Deserialize restores null as null.
                    if (ValueLabels == null)
                    {
                        deflateStream.Write(false);
                    }
                    else
                    {
                        deflateStream.Write(true);
                        deflateStream.Write(ValueLabels.Count);
                        foreach (SValueLabel label in ValueLabels)
                        {
                            deflateStream.WriteString(label.Label);
                            // Each value is written with a one-byte type code before it so the
                            // reader knows how many bytes follow. A value whose type is not in
                            // TypeNumber.Value throws here.
                            deflateStream.WriteByte(TypeNumber.Value[label.Value.GetType()]);
                            switch (TypeNumber.Value[label.Value.GetType()])
                            {
                                case TypeSbyte:
                                    deflateStream.Write((sbyte) label.Value);
                                    break;
                                case TypeByte:
                                    deflateStream.Write((byte) label.Value);
                                    break;
                                case TypeInt16:
                                    deflateStream.Write((Int16) label.Value);
                                    break;
                                case TypeUInt16:
                                    deflateStream.Write((UInt16) label.Value);
                                    break;
                                case TypeInt32:
                                    deflateStream.Write((Int32) label.Value);
                                    break;
                                case TypeUInt32:
                                    deflateStream.Write((UInt32) label.Value);
                                    break;
                                case TypeInt64:
                                    deflateStream.Write((Int64) label.Value);
                                    break;
                                case TypeUInt64:
                                    deflateStream.Write((UInt64) label.Value);
                                    break;
                                case TypeChar:
                                    deflateStream.Write((Char) label.Value);
                                    break;
                                case TypeFloat:
                                    deflateStream.Write((Single) label.Value);
                                    break;
                                case TypeDouble:
                                    deflateStream.Write((Double) label.Value);
                                    break;
                                case TypeDecimal:
                                    deflateStream.Write((Decimal) label.Value);
                                    break;
                                case TypeBoolean:
                                    deflateStream.Write((Boolean) label.Value);
                                    break;
                            }
                        }
                    }
                    if (DataTags == null)
                    {
                        deflateStream.Write(false);
                    }
                    else
                    {
                        deflateStream.Write(true);
                        deflateStream.Write(DataTags.Count);
                        foreach (string tag in DataTags)
                        {
                            deflateStream.WriteString(tag);
                        }
                    }
                    // The callback is written as an id: 0 for none, otherwise the same id that
                    // GetObjectData uses. This method and GetObjectData share one registry and one
                    // counter.
                    if (DataCallback == null)
                    {
                        deflateStream.Write(0);
                    }
                    else
                    {
                        if (m_uid == 0)
                        {
                            m_uid = _nextUid++;
                            deflateStream.Write(m_uid);
                            CallbackDelegates.Add(m_uid, DataCallback);
                        }
                        else
                        {
                            deflateStream.Write(m_uid);
                        }
                    }
                }

                return stream.ToArray();
            }
        }

        public override long Deserialize(byte[] data)
        {
            using (var uncompressed = new MemoryStream())
            using (var inMemory = new MemoryStream(data))
            using (var deflateStream = new DeflateStream(inMemory, CompressionMode.Decompress, true))
            {
                // The whole payload is inflated into memory first, so the reads below come from a
                // seekable stream.
                deflateStream.CopyTo(uncompressed);
                uncompressed.Position = 0;

                Data = uncompressed.ReadString();
                ExportType = (EExportType.Enum) uncompressed.ReadInt32();
                Transform = (EExportSymbolTransform.Enum) uncompressed.ReadInt32();
                m_strVariableLabel = uncompressed.ReadString();
                MissingData = uncompressed.ReadBoolean();
                Name = uncompressed.ReadString();
                NumDecimalPlaces = uncompressed.ReadInt32();
                Width = uncompressed.ReadInt32();

                if (uncompressed.ReadBoolean())
                {
                    var numValues = uncompressed.ReadInt32();
                    ValueLabels = new List<SValueLabel>(numValues);
                    for (var i = 0; i < numValues; i++)
                    {
                        var label = new SValueLabel();
                        label.Label = uncompressed.ReadString();
                        // An unknown type code leaves the value as the boxed int 0 without reading
                        // any bytes, so every field after it would be read out of position.
                        ValueType value = 0;
                        var type = (byte)uncompressed.ReadByte();
                        switch (type)
                        {
                            case TypeSbyte:
                                value = (sbyte)uncompressed.ReadByte();
                                break;

                            case TypeByte:
                                value = (byte)uncompressed.ReadByte();
                                break;

                            case TypeInt16:
                                value = uncompressed.ReadInt16();
                                break;

                            case TypeUInt16:
                                value = uncompressed.ReadUInt16();
                                break;

                            case TypeInt32:
                                value = uncompressed.ReadInt32();
                                break;

                            case TypeUInt32:
                                value = uncompressed.ReadUInt32();
                                break;

                            case TypeInt64:
                                value = uncompressed.ReadInt64();
                                break;

                            case TypeUInt64:
                                value = uncompressed.ReadUInt64();
                                break;

                            case TypeChar:
                                value = uncompressed.ReadChar();
                                break;

                            case TypeFloat:
                                value = uncompressed.ReadSingle();
                                break;

                            case TypeDouble:
                                value = uncompressed.ReadDouble();
                                break;

                            case TypeDecimal:
                                value = uncompressed.ReadDecimal();
                                break;

                            case TypeBoolean:
                                value = uncompressed.ReadBoolean();
                                break;
                        }
                        label.Value = value;
                        ValueLabels.Add(label);
                    }
                }
                else
                {
                    // If the flag was false, ValueLabels becomes null. HasValueLabels and ToString
                    // then throw for this instance.
                    ValueLabels = null;
                }
                if (uncompressed.ReadBoolean())
                {
                    var numTags = uncompressed.ReadInt32();
                    DataTags = new List<string>(numTags);
                    for (var i = 0; i < numTags; i++)
                    {
                        DataTags.Add(uncompressed.ReadString());
                    }
                }
                else
                {
                    DataTags = null;
                }

                m_uid = uncompressed.ReadInt32();
                if (m_uid == 0)
                {
                    DataCallback = null;
                }
                else
                {
                    DataCallback = CallbackDelegates[m_uid];
                }

                // Returns how many bytes were read from the decompressed data, not from the
                // compressed input.
                return uncompressed.Position;
            }
        }
    }
}
