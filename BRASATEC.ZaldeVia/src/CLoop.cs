/*
 * A named loop over a list, with a sequence of anchor questions. It is copied three ways: by .NET
 * serialization for the project clipboard, by XML for the clipboard, and by line-based study-file
 * Load and Save. It reacts to list rename and delete messages by updating or clearing ListName,
 * and passes every message on to its anchor questions. Name, ListName and AnchorQuestions are kept
 * non-null: constructors and SetElement create a fresh sequence and replace missing text with "".
 */
using System;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Linq;
using BRASATEC.ZaldeVia;

namespace BRASATEC.ZaldeVia
{
  [Serializable]
  public class CLoop : DataClipboardModel<CLoop>, IEquatable<CLoop>
  {
    #region Public Constants

	  public const string ClipboardXmlElementName = "loop";

    #endregion

    #region Constants

    private const int CurrentVersion = 1; 

    #endregion
    
    #region Private Constants

    /// <summary>
    /// Clipboard XML version that GetElement writes and SetElement requires.
    /// </summary>
    private const string m_strClipboardXmlCurrentVersion = "1"; 

    #endregion

    #region Public Fields

    public string Name { get; set; }
    public string ListName { get; set; }
    public CRandomSequence AnchorQuestions { get; set; }
    #endregion

    public CLoop()
    {
      Name = "";
      ListName = "";
      AnchorQuestions = new CRandomSequence();
    }

    /// <summary>
    /// Key names must match those written by GetObjectData.
    /// </summary>
    public CLoop(SerializationInfo info, StreamingContext context)
    {
      ListName = info.GetString("ListName");
      Name = info.GetString("Name");
      AnchorQuestions = new CRandomSequence();
      AnchorQuestions.Question1 = info.GetString("AnchorQuestions.Question1");
      AnchorQuestions.Question2 = info.GetString("AnchorQuestions.Question2");
      AnchorQuestions.PreviousQuestion1 = info.GetString("AnchorQuestions.PreviousQuestion1");
      AnchorQuestions.PreviousQuestion2 = info.GetString("AnchorQuestions.PreviousQuestion2");
    }

    public override string ToString()
    {
      return String.Format("CLoop(Name = {0}, ListName = {1}, Anchor Question 1 = {2}, Anchor Question 2 = {3}, Previous Question 1 = {4}, Previous Question 2 = {5})", Name, ListName, AnchorQuestions.Question1, AnchorQuestions.Question2, AnchorQuestions.PreviousQuestion1, AnchorQuestions.PreviousQuestion2 );
    }

    /// <summary>
    /// Equal when ListName, Name and all four anchor-question strings match with ordinal,
    /// case-sensitive comparison.
    /// </summary>
    public bool Equals(CLoop oLoop)
    {
      return oLoop.ListName == ListName && oLoop.Name == Name && oLoop.AnchorQuestions.Question1 == AnchorQuestions.Question1 && oLoop.AnchorQuestions.Question2 == AnchorQuestions.Question2 && oLoop.AnchorQuestions.PreviousQuestion1 == AnchorQuestions.PreviousQuestion1 && oLoop.AnchorQuestions.PreviousQuestion2 == AnchorQuestions.PreviousQuestion2;
    }

    public override bool Equals(object obj)
    {
      var oLoop = obj as CLoop;
      if (oLoop == null)
        return false;
      return Equals(oLoop);
    }

    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    // used for project clipboard only
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("ListName", ListName );
      info.AddValue("Name", Name);
      info.AddValue("AnchorQuestions.Question1", AnchorQuestions.Question1);
      info.AddValue("AnchorQuestions.Question2", AnchorQuestions.Question2);
      info.AddValue("AnchorQuestions.PreviousQuestion1", AnchorQuestions.PreviousQuestion1);
      info.AddValue("AnchorQuestions.PreviousQuestion2", AnchorQuestions.PreviousQuestion2);
    }

    public override CLoop Clone()
    {
      return new CLoop
      {
        AnchorQuestions = AnchorQuestions.Clone(),
        ListName = ListName,
        Name = Name
      };
    }

    /// <summary>
    /// The anchor questions get the message first, and then the loop handles the list messages.
    /// </summary>
    public void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs)
    {
      AnchorQuestions.HandleActionMessage(enumMsg, varArgs);
      switch (enumMsg)
      {
        case EEventMessage.Enum.RENAME_LIST:
          HandleRenameList(Convert.ToString(varArgs[0]), Convert.ToString(varArgs[1]));
          break;
        case EEventMessage.Enum.DELETE_LISTS:
          // The DELETE_LISTS argument must be an IList<string>, or the cast throws.
          HandleDeleteLists((System.Collections.Generic.IList<string>)varArgs[0]);
          break;
      }
    }

    private void HandleDeleteLists(System.Collections.Generic.IEnumerable<string> oListNames )
    {
      // The list name is cleared to "" rather than null, which keeps the non-null invariant.
      if (oListNames.Any(strName => ListName.Equals(strName, StringComparison.OrdinalIgnoreCase)))
      {
        ListName = "";
      }
    }

    private void HandleRenameList(string strOldListName, string strNewListName)
    {
      // The match ignores case. For example, a loop on "Brands" that receives a rename from
      // "BRANDS" to "Makes" ends up with ListName "Makes".
      if (ListName.Equals(strOldListName, StringComparison.OrdinalIgnoreCase))
      {
        ListName = strNewListName;
      }
    }

    [ContractInvariantMethod]
    private void ObjectInvariant()
    {
      Contract.Invariant(Name != null);
      Contract.Invariant(ListName != null);
      Contract.Invariant(AnchorQuestions != null);
    }

    /// <summary>
    /// Only version 1 is accepted, and bV1Load is always false here, so ShouldConvert is never
    /// asked. Any other version throws and reports the stream's line.
    /// </summary>
    public override void Load(CStudyFile oStudyFile)
    {
      int lVersion = oStudyFile.Stream.ReadLineInt32();
      Action<CStudyFile> oLoader;
      bool bV1Load;
      if (lVersion == 1)
      {
        oLoader = ReadStudyFileCurrentVersion;
        bV1Load = false;
      }
      else
      {
        throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
      }
      if (bV1Load && !oStudyFile.ShouldConvert())
      {
        throw new StudyConversionCancelException("The study load has been canceled.");
      }
      oLoader(oStudyFile);
    }

    public override void Save(CStudyFile oStudyFile)
    {
      // Writes Name, ListName and then the anchor block, the same order
      // ReadStudyFileCurrentVersion reads them.
      oStudyFile.Stream.WriteLine(CurrentVersion);
      oStudyFile.Stream.WriteLine(Name);
      oStudyFile.Stream.WriteLine(ListName);
      AnchorQuestions.Save(oStudyFile);
    }

    private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
    {
      Name = oStudyFile.Stream.ReadLine();
      ListName = oStudyFile.Stream.ReadLine();
      // A new sequence is created before loading, so no anchor data from an earlier state remains.
      AnchorQuestions = new CRandomSequence();
      AnchorQuestions.Load(oStudyFile);
    }

    public override string ElementName { get { return ClipboardXmlElementName; } }

    /// <summary>
    /// Produces a "loop" element with a version attribute, name and listname children, and an
    /// anchorquestions child that holds four question elements.
    /// </summary>
    public override XElement GetElement()
    {
      return new XElement(ClipboardXmlElementName,
        new XAttribute("version", m_strClipboardXmlCurrentVersion),
        new XElement("name", Name),
        new XElement("listname", ListName),
        new XElement("anchorquestions",
          new XElement("previousquestion1", AnchorQuestions.PreviousQuestion1),
          new XElement("previousquestion2", AnchorQuestions.PreviousQuestion2),
          new XElement("question1", AnchorQuestions.Question1),
          new XElement("question2", AnchorQuestions.Question2)));
    }

    public override void SetElement(XElement xml)
    {
      // An element with another name or version is ignored, and the loop keeps its current values.
      if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == m_strClipboardXmlCurrentVersion)
      {
        Name = XElementHelper.Text(xml.Element("name")) ?? "";
        ListName = XElementHelper.Text(xml.Element("listname")) ?? "";

        // Without an anchorquestions element, the loop ends up with an empty sequence. Each
        // missing child text becomes "".
        AnchorQuestions = new CRandomSequence();
        XElement oQuestions = xml.Element("anchorquestions");
        if (oQuestions != null)
        {
          AnchorQuestions.PreviousQuestion1 = XElementHelper.Text(oQuestions.Element("previousquestion1")) ?? "";
          AnchorQuestions.PreviousQuestion2 = XElementHelper.Text(oQuestions.Element("previousquestion2")) ?? "";
          AnchorQuestions.Question1 = XElementHelper.Text(oQuestions.Element("question1")) ?? "";
          AnchorQuestions.Question2 = XElementHelper.Text(oQuestions.Element("question2")) ?? "";
        }
      }
    }
  }
}
