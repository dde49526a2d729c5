/*
 * A named filter with a logic expression and a comment. It is saved to the study file as
 * line-based text and copied through the project clipboard by .NET serialization. Load accepts
 * only format version 1.
 */
using System;
using System.Data.SQLite;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
  public class CFilter : StorableModel<CFilter>
  {
    #region Private Constants

    private const int CurrentVersion = 1;

    #endregion

    #region Public Properties

    public string Name { get; set; }
    public string Logic { get; set; }
    public string Comment { get; set; }
   
    #endregion

    /// <summary>
    /// Only version 1 is known. It sets bV1Load to false, so the ShouldConvert prompt is never
    /// reached. Any other version throws and reports the stream's line.
    /// </summary>
    public override void Load(CStudyFile oStudyFile)
    {
      var lVersion = oStudyFile.Stream.ReadLineInt32();
      Action<CStudyFile> oLoader;
      var bV1Load = true;
      switch (lVersion)
      {
        case 1:
          oLoader = ReadStudyFileCurrentVersion;
          bV1Load = false;
          break;
        default:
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
      // Writes Name, then Comment, then Logic. ReadStudyFileCurrentVersion reads them back in this
      // same order, which is not the order the constructor takes them.
      oStudyFile.Stream.WriteLine(CurrentVersion);
      oStudyFile.Stream.WriteLine(Name);
      oStudyFile.Stream.WriteLine(Comment);
      oStudyFile.Stream.WriteLine(Logic);
    }

    // used for project clipboard only
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("Name", Name);
      info.AddValue("Comment", Comment);
      info.AddValue("Logic", Logic);
    }

    private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
    {
      Name = oStudyFile.Stream.ReadLine();
      Comment = oStudyFile.Stream.ReadLine();
      Logic = oStudyFile.Stream.ReadLine();
    }

    public CFilter()
    {
      Name = "";
      Logic = "";
      Comment = "";
    }

    public CFilter(string strName, string strLogic, string strComment)
    {
      Name = strName;
      Logic = strLogic;
      Comment = strComment;
    }

    /// <summary>
    /// Reads back the three keys that GetObjectData writes, so the key names must match in both
    /// places.
    /// </summary>
    public CFilter(SerializationInfo info, StreamingContext context)
    {
      Name = info.GetString("Name");
      Comment = info.GetString("Comment");
      Logic = info.GetString("Logic");
    }

    /// <summary>
    /// Because strings are immutable, copying the three properties is enough for an independent
    /// copy.
    /// </summary>
    public override CFilter Clone()
    {
      return new CFilter(Name, Logic, Comment);
    }
  }
}
