/*
 * Stores a panel's text, width and horizontal and vertical alignment, and turns them into an
 * "HTMLPanel" item keyed by name. It also persists them in two ways: a versioned, line-based study
 * file (Load/Save) and .NET serialization (the info constructor and GetObjectData). Load reads a
 * version number first and then picks a reader. Save always writes the current layout. Version 1
 * data is converted only if ShouldConvert agrees, and the conversion keeps only the text. Clone
 * and Equals both cover all four properties.
 */
using System;
using BRASATEC;

namespace BRASATEC.ZaldeVia
{
[Serializable]
public class CPanel : StorableModel<CPanel>, IEquatable<CPanel>
{
  #region Constructors

  private const Int32 CurrentVersion = 2;

  /// <summary>
  /// Empty strings and DEFAULT alignments act as "unset" markers; GetQstObject omits any property
  /// still holding one of these values.
  /// </summary>
  public CPanel()
  {
    Width = "";
    HAlignment = EAlign.Enum.DEFAULT;
    VAlignment = EAlign.Enum.DEFAULT;
    Text = "";
  }

  /// <summary>
  /// Constructor for deserializing a version of this object.
  /// </summary>
  public CPanel(System.Runtime.Serialization.SerializationInfo info,
    System.Runtime.Serialization.StreamingContext context)
  {
    // The keys must match the names GetObjectData writes, or GetString/GetValue will not find the
    // entries.
    Width = info.GetString("Width");
    HAlignment = (EAlign.Enum)info.GetValue("HAlignment", typeof(EAlign.Enum));
    VAlignment = (EAlign.Enum)info.GetValue("VAlignment", typeof(EAlign.Enum));
    Text = info.GetString("Text");
  }

  #endregion

  #region Instance Methods

  public IQstItem GetQstObject(CSymbolTables oSymbolTables)
  {
    string strText = "";
    CQstItemFactory factory = new CQstItemFactory();
    CQstObject oObject = new CQstObject { QstType = "HTMLPanel" };

    // strText starts empty, so it ends up equal to Text before being passed through
    // ScriptMethods.ESTEP with the symbol tables.
    strText += Text;

    // Whitespace-only text, such as "   ", adds no "text" entry at all, though the original Text
    // is kept on the panel.
    if (Text.Trim() != "")
    {
      oObject.AddItem("text", factory.GetNewString(ScriptMethods.ESTEP(strText, oSymbolTables)));
    }

    // Horizontal alignment is wrapped in a CFormattedText and emitted under "formatting". Vertical
    // alignment is emitted as a plain lowercase string under "valign".
    if (HAlignment != EAlign.Enum.DEFAULT)
    {
      CFormattedText oFormat = new CFormattedText();
      oFormat.Alignment = HAlignment;
      oObject.AddItem("formatting", oFormat.GetQstObjectFormat(oSymbolTables));
    }

    if (VAlignment != EAlign.Enum.DEFAULT)
    {
      oObject.AddItem("valign", factory.GetNewString(EAlign.EnumToString(VAlignment).ToLower()));
    }

    // Width is passed through verbatim as a string; no numeric parsing or unit check happens here.
    if (Width != "")
    {
      oObject.AddItem("width", factory.GetNewString(Width));
    }

    return oObject;
  }

  public override void Load(CStudyFile oStudyFile)
  {
    Int32 nVersion = oStudyFile.Stream.ReadLineInt32();

    switch (nVersion)
    {
      case 1:
        // Version 1 data is only loaded after ShouldConvert approves. A refusal aborts the whole
        // load with StudyConversionCancelException instead of returning partial data.
        if (!oStudyFile.ShouldConvert())
        {
          throw new StudyConversionCancelException("The study load has been canceled.");
        }

        ReadStudyFileVersion1(oStudyFile);
        break;

      case CurrentVersion:
        ReadStudyFileCurrentVersion(oStudyFile);
        break;

      default:
        throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
    }
  }

  public override void Save(CStudyFile oStudyFile)
  {
    // The write order must match ReadStudyFileCurrentVersion exactly: version, HAlignment as an
    // int, VAlignment as an int, Width as one line, then Text as a block.
    oStudyFile.Stream.WriteLine(CurrentVersion);
    oStudyFile.Stream.WriteLine((Int32)HAlignment);
    oStudyFile.Stream.WriteLine((Int32)VAlignment);
    oStudyFile.Stream.WriteLine(Width);
    oStudyFile.Stream.WriteTextBlock(Text);
  }

  /// <summary>
  /// Serializes a version of this object.
  /// </summary>
  public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, 
    System.Runtime.Serialization.StreamingContext context)
  {
    // Add a paremeter for each field you want to serialize.
    info.AddValue("Width", Width);
    info.AddValue("HAlignment", HAlignment);
    info.AddValue("VAlignment", VAlignment);
    info.AddValue("Text", Text);
  }

  private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
  {
    // The int is cast straight to the enum with no range check, so a stored number outside
    // EAlign.Enum is kept as is.
    HAlignment = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
    VAlignment = (EAlign.Enum)oStudyFile.Stream.ReadLineInt32();
    Width = oStudyFile.Stream.ReadLine();
    Text = oStudyFile.Stream.ReadTextBlock();
  }

  private void ReadStudyFileVersion1(CStudyFile oStudyFile)
  {
    // Version 1 uses the same line layout, but its two alignment values and its width are read
    // only to advance the stream. The panel keeps its constructor defaults, DEFAULT and "", for
    // those properties.
    oStudyFile.Stream.ReadLineInt32();
    oStudyFile.Stream.ReadLineInt32();
    oStudyFile.Stream.ReadLine();
    Text = oStudyFile.Stream.ReadTextBlock();
  }

  public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables,
    CVerifyResultCollection oResults, string strErrorPrefix)
  {
    // Only Text is checked for script errors; width and alignments are not verified.
    ScriptMethods.VerifyScriptInText(Text, oSymbolTables, oResults, strErrorPrefix);
  }

  #endregion

  #region Instance Properties

  public EAlign.Enum HAlignment { get; set; }

  public string Text { get; set; }

  public EAlign.Enum VAlignment { get; set; }

  public string Width { get; set; }

  #endregion

  #region IClone Members

  /// <summary>
  /// Every property is a value type or a string, so copying each one gives a fully independent
  /// panel.
  /// </summary>
  public override CPanel Clone()
  {
    CPanel oPanel = new CPanel();

    oPanel.HAlignment = HAlignment;
    oPanel.VAlignment = VAlignment;
    oPanel.Text = Text;
    oPanel.Width = Width;

    return oPanel;
  }

  #endregion

  #region IEquatable<CPanel> Members

  public bool Equals(CPanel oPanel)
  {
    return oPanel != null &&
      oPanel.HAlignment == HAlignment && oPanel.VAlignment == VAlignment &&
      oPanel.Text == Text && oPanel.Width == Width;
  }

  #endregion
}
}
