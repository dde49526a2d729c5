/*
 * Holds ten settings: four include flags and, for each of the Byo, MhUnacc and Tournament groups,
 * two EAcbcReportMissingCode choices, one for partially missing levels and one for entirely
 * missing attributes. The same ten values pass through four channels that must be kept in step
 * whenever a setting is added: the line-based study file (Save, Load and its versioned readers),
 * runtime serialization (GetObjectData and the SerializationInfo constructor), clipboard XML
 * (GetElement and SetElement), and Clone. Load reads a version number first and picks a matching
 * reader. For a version other than the current one, it asks the study file whether to convert
 * before reading anything more.
 */
namespace BRASATEC.ZaldeVia
{
  using System;
  using System.Xml.Linq;

  [Serializable]
  public class CAcbcCountsReportSettings : DataClipboardModel<CAcbcCountsReportSettings>
  {
    /// <summary>
    /// Study-file format number that Save writes as the first line and Load compares against; it is
    /// separate from the clipboard XML version below.
    /// </summary>
    private const int CurrentVersion = 2;
    /// <summary>
    /// Clipboard XML format number written as the version attribute; SetElement only accepts XML
    /// whose attribute equals this exact string.
    /// </summary>
    private const string ClipboardXmlCurrentVersion = "1";
    public const string ClipboardXmlElementName = "cacbccountsreportsettings";

    #region Model functions

    #region Prototype code (virtual functions) in this section.
    /// <summary>
    /// Reads the version line, chooses a reader, then reads the remaining lines. An unknown version
    /// throws before the user is asked anything; a known older version only proceeds if
    /// ShouldConvert returns true. For example, a file starting with 1 is read by
    /// ReadStudyFileVersion1 after a conversion prompt, while a file starting with 2 is read
    /// directly.
    /// </summary>
    public override void Load( CStudyFile oStudyFile )
    {
      int nVersion = oStudyFile.Stream.ReadLineInt32();

      Action<CStudyFile> ReadStudyFile;
      // Stays true for every older version, so that only those versions trigger the conversion
      // prompt below.
      bool shouldConvertInvoked = true;
      switch (nVersion)
      {
        case CurrentVersion:
          ReadStudyFile = ReadStudyFileCurrentVersion;
          shouldConvertInvoked = false;
          break;

        case 1:                
          ReadStudyFile = ReadStudyFileVersion1;
          break;

        default:
          // Reports the stream's current line, which comes just after the unrecognized version
          // number.
          throw new Exception( String.Format( "Invalid study file version on line {0}.", oStudyFile.Stream.Line ) );
      }

      // Cancelling the conversion aborts the whole study load through a dedicated exception type,
      // so that callers can tell it apart from a read error.
      if ( shouldConvertInvoked  &&  !oStudyFile.ShouldConvert() )
      {
        throw new StudyConversionCancelException( "The study load has been canceled." );
      }

      ReadStudyFile( oStudyFile );
    }

    /// <summary>
    /// Writes the version followed by one value per line; the order here is the contract that
    /// ReadStudyFileCurrentVersion reads back line by line.
    /// </summary>
    public override void Save( CStudyFile oStudyFile )
    {
      oStudyFile.Stream.WriteLine( CurrentVersion );
      oStudyFile.Stream.WriteLine( IncludeByo );
      oStudyFile.Stream.WriteLine( IncludeMhUnacc );
      oStudyFile.Stream.WriteLine( IncludeScreeners );
      oStudyFile.Stream.WriteLine( IncludeTournament );
      // Missing-code choices are stored as their integer values and cast back on load, so
      // renumbering EAcbcReportMissingCode would change the meaning of saved files.
      oStudyFile.Stream.WriteLine( (int)ByoPartiallyMissingLevs );
      oStudyFile.Stream.WriteLine( (int)ByoEntirelyMissingAtts );
      oStudyFile.Stream.WriteLine( (int)MhUnaccPartiallyMissingLevs );
      oStudyFile.Stream.WriteLine( (int)MhUnaccEntirelyMissingAtts );
      oStudyFile.Stream.WriteLine( (int)TournamentPartiallyMissingLevs );
      oStudyFile.Stream.WriteLine( (int)TournamentEntirelyMissingAtts );
    }

    /// <summary>
    /// Reads the ten values in exactly the order Save writes them; any change to Save needs the
    /// same change here.
    /// </summary>
    private void ReadStudyFileCurrentVersion( CStudyFile oStudyFile )
    {
      IncludeByo = oStudyFile.Stream.ReadLineBoolean();
      IncludeMhUnacc = oStudyFile.Stream.ReadLineBoolean();
      IncludeScreeners = oStudyFile.Stream.ReadLineBoolean();
      IncludeTournament = oStudyFile.Stream.ReadLineBoolean();
      ByoPartiallyMissingLevs = (EAcbcReportMissingCode.Enum)oStudyFile.Stream.ReadLineInt32();
      ByoEntirelyMissingAtts = (EAcbcReportMissingCode.Enum)oStudyFile.Stream.ReadLineInt32();
      MhUnaccPartiallyMissingLevs = (EAcbcReportMissingCode.Enum)oStudyFile.Stream.ReadLineInt32();
      MhUnaccEntirelyMissingAtts = (EAcbcReportMissingCode.Enum)oStudyFile.Stream.ReadLineInt32();
      TournamentPartiallyMissingLevs = (EAcbcReportMissingCode.Enum)oStudyFile.Stream.ReadLineInt32();
      TournamentEntirelyMissingAtts = (EAcbcReportMissingCode.Enum)oStudyFile.Stream.ReadLineInt32();
    }

    /// <summary>
    /// Uses the same layout as the current version for the first ten values, so only the trailing
    /// line differs between the two formats.
    /// </summary>
    private void ReadStudyFileVersion1( CStudyFile oStudyFile )
    {
      IncludeByo = oStudyFile.Stream.ReadLineBoolean();
      IncludeMhUnacc = oStudyFile.Stream.ReadLineBoolean();
      IncludeScreeners = oStudyFile.Stream.ReadLineBoolean();
      IncludeTournament = oStudyFile.Stream.ReadLineBoolean();
      ByoPartiallyMissingLevs = (EAcbcReportMissingCode.Enum)oStudyFile.Stream.ReadLineInt32();
      ByoEntirelyMissingAtts = (EAcbcReportMissingCode.Enum)oStudyFile.Stream.ReadLineInt32();
      MhUnaccPartiallyMissingLevs = (EAcbcReportMissingCode.Enum)oStudyFile.Stream.ReadLineInt32();
      MhUnaccEntirelyMissingAtts = (EAcbcReportMissingCode.Enum)oStudyFile.Stream.ReadLineInt32();
      TournamentPartiallyMissingLevs = (EAcbcReportMissingCode.Enum)oStudyFile.Stream.ReadLineInt32();
      TournamentEntirelyMissingAtts = (EAcbcReportMissingCode.Enum)oStudyFile.Stream.ReadLineInt32();

      // Version 1 saved one more line, which is skipped.
      oStudyFile.Stream.ReadLine();
    }
    #endregion

    #region Property accessors

    /// <summary>
    /// Flags for whether each group is included; the constructor sets all four to true.
    /// </summary>
    public bool IncludeByo { get; set; }
    public bool IncludeMhUnacc { get; set; }
    public bool IncludeScreeners { get; set; }
    public bool IncludeTournament { get; set; }

    /// <summary>
    /// Each group has a pair of codes: one applied to partially missing levels and one to entirely
    /// missing attributes.
    /// </summary>
    public EAcbcReportMissingCode.Enum ByoPartiallyMissingLevs { get; set; }
    public EAcbcReportMissingCode.Enum ByoEntirelyMissingAtts { get; set; }

    public EAcbcReportMissingCode.Enum MhUnaccPartiallyMissingLevs { get; set; }
    public EAcbcReportMissingCode.Enum MhUnaccEntirelyMissingAtts { get; set; }

    public EAcbcReportMissingCode.Enum TournamentPartiallyMissingLevs { get; set; }
    public EAcbcReportMissingCode.Enum TournamentEntirelyMissingAtts { get; set; }
    #endregion

    #region Miscellaneous functions

    /// <summary>
    /// Builds a new instance and copies all ten properties; because they are bools and enums, the
    /// copy shares no state with the original.
    /// </summary>
    public override CAcbcCountsReportSettings Clone()
    {
      CAcbcCountsReportSettings pReturn = new CAcbcCountsReportSettings();

      pReturn.IncludeByo = IncludeByo;
      pReturn.IncludeMhUnacc = IncludeMhUnacc;
      pReturn.IncludeScreeners = IncludeScreeners;
      pReturn.IncludeTournament= IncludeTournament;
      pReturn.ByoPartiallyMissingLevs = ByoPartiallyMissingLevs;
      pReturn.ByoEntirelyMissingAtts = ByoEntirelyMissingAtts;
      pReturn.MhUnaccPartiallyMissingLevs = MhUnaccPartiallyMissingLevs;
      pReturn.MhUnaccEntirelyMissingAtts = MhUnaccEntirelyMissingAtts;
      pReturn.TournamentPartiallyMissingLevs = TournamentPartiallyMissingLevs;
      pReturn.TournamentEntirelyMissingAtts = TournamentEntirelyMissingAtts;
      return pReturn;
    }

    /// <summary>
    /// Stores each property under a key that the SerializationInfo constructor reads back; a
    /// renamed key on one side only makes deserialization fail.
    /// </summary>
    public override void GetObjectData( System.Runtime.Serialization.SerializationInfo info,
                                        System.Runtime.Serialization.StreamingContext context )
    {
      info.AddValue( "IncludeByo", IncludeByo );
      info.AddValue( "IncludeMhUnacc", IncludeMhUnacc );
      info.AddValue( "IncludeScreeners", IncludeScreeners );
      info.AddValue( "IncludeTournament", IncludeTournament );

      info.AddValue( "ByoPartiallyMissingLevs", ByoPartiallyMissingLevs );
      info.AddValue( "ByoEntirelyMissingAtts", ByoEntirelyMissingAtts );
      
      info.AddValue( "MhUnaccPartiallyMissingLevs", MhUnaccPartiallyMissingLevs );
      info.AddValue( "MhUnaccEntirelyMissingAtts", MhUnaccEntirelyMissingAtts );

      info.AddValue( "TournamentPartiallyMissingLevs", TournamentPartiallyMissingLevs );
      info.AddValue( "TournamentEntirelyMissingAtts", TournamentEntirelyMissingAtts );
    }
    #endregion

    #region DataClipboardModel implementation
    public override string ElementName
    {
      get { return CAcbcCountsReportSettings.ClipboardXmlElementName; }
    }

    /// <summary>
    /// Enum values become element text through their names, while the bools become "true" or
    /// "false".
    /// </summary>
    public override XElement GetElement()
    {
      return new XElement(CAcbcCountsReportSettings.ClipboardXmlElementName,
        new XAttribute( "version", CAcbcCountsReportSettings.ClipboardXmlCurrentVersion ),
        new XElement( "includebyo", IncludeByo ),
        new XElement( "includemhunacc", IncludeMhUnacc ),
        new XElement( "includescreeners", IncludeScreeners ),
        new XElement( "includetournament", IncludeTournament ),
        new XElement( "byopartiallymissinglevs", ByoPartiallyMissingLevs ),
        new XElement( "byoentirelymissingatts", ByoEntirelyMissingAtts ),
        new XElement( "mhunaccpartiallymissinglevs", MhUnaccPartiallyMissingLevs ),
        new XElement( "mhunaccentirelymissingatts", MhUnaccEntirelyMissingAtts ),
        new XElement( "tournamentpartiallymissinglevs", TournamentPartiallyMissingLevs ),
        new XElement( "tournamententirelymissingatts", TournamentEntirelyMissingAtts ));
    }

    /// <summary>
    /// Overwrites the properties only when the element name and version match; otherwise the object
    /// is left unchanged without any error.
    /// </summary>
    public override void SetElement( XElement xml )
    {
      // A missing version attribute makes Attribute return null, and reading Value from it then
      // throws instead of skipping.
      if ( xml.Name == CAcbcCountsReportSettings.ClipboardXmlElementName &&
           xml.Attribute( "version" ).Value == CAcbcCountsReportSettings.ClipboardXmlCurrentVersion )
      {
        // The explicit bool conversion throws if the named child element is absent or does not
        // hold a valid boolean.
        IncludeByo = (bool)xml.Element( "includebyo" );
        IncludeMhUnacc = (bool)xml.Element( "includemhunacc" );
        IncludeScreeners = (bool)xml.Element( "includescreeners" );
        IncludeTournament = (bool)xml.Element( "includetournament" );

        // Enum.Parse accepts an element holding an enum name, as GetElement writes it, or an
        // integer value.
        ByoPartiallyMissingLevs = (EAcbcReportMissingCode.Enum)Enum.Parse( typeof( EAcbcReportMissingCode.Enum ), (string)xml.Element( "byopartiallymissinglevs" ) );
        ByoEntirelyMissingAtts = (EAcbcReportMissingCode.Enum)Enum.Parse( typeof( EAcbcReportMissingCode.Enum ), (string)xml.Element( "byoentirelymissingatts" ) );

        MhUnaccPartiallyMissingLevs = (EAcbcReportMissingCode.Enum)Enum.Parse( typeof( EAcbcReportMissingCode.Enum ), (string)xml.Element( "mhunaccpartiallymissinglevs" ) );
        MhUnaccEntirelyMissingAtts = (EAcbcReportMissingCode.Enum)Enum.Parse( typeof( EAcbcReportMissingCode.Enum ), (string)xml.Element( "mhunaccentirelymissingatts" ) );

        TournamentPartiallyMissingLevs = (EAcbcReportMissingCode.Enum)Enum.Parse( typeof( EAcbcReportMissingCode.Enum ), (string)xml.Element( "tournamentpartiallymissinglevs" ) );
        TournamentEntirelyMissingAtts = (EAcbcReportMissingCode.Enum)Enum.Parse( typeof( EAcbcReportMissingCode.Enum ), (string)xml.Element( "tournamententirelymissingatts" ) );
      }
    }
    #endregion
    #endregion

    #region Constructor, Destructor, Uninitializer
    /// <summary>
    /// Default settings used for new objects and as the starting values before any Load or
    /// SetElement.
    /// </summary>
    public CAcbcCountsReportSettings()
    {
      IncludeByo = true;
      IncludeMhUnacc = true;
      IncludeScreeners = true;
      IncludeTournament = true;

      ByoPartiallyMissingLevs = EAcbcReportMissingCode.Enum.ZERO;
      ByoEntirelyMissingAtts = EAcbcReportMissingCode.Enum.MISSING;

      // MhUnacc is the only group whose partially missing levels default to UNACCEPTABLE; the Byo
      // and Tournament groups default to ZERO.
      MhUnaccPartiallyMissingLevs = EAcbcReportMissingCode.Enum.UNACCEPTABLE;
      MhUnaccEntirelyMissingAtts = EAcbcReportMissingCode.Enum.MISSING;

      TournamentPartiallyMissingLevs = EAcbcReportMissingCode.Enum.ZERO;
      TournamentEntirelyMissingAtts = EAcbcReportMissingCode.Enum.MISSING;
    }

    /// <summary>
    /// Deserialization constructor paired with GetObjectData; it reads each key by the same name
    /// and casts the enum values back to their type.
    /// </summary>
    public CAcbcCountsReportSettings( System.Runtime.Serialization.SerializationInfo info,
                                      System.Runtime.Serialization.StreamingContext context )
    {
      IncludeByo = info.GetBoolean( "IncludeByo" );
      IncludeMhUnacc = info.GetBoolean( "IncludeMhUnacc" );
      IncludeScreeners = info.GetBoolean( "IncludeScreeners" );
      IncludeTournament = info.GetBoolean( "IncludeTournament" );

      ByoPartiallyMissingLevs = (EAcbcReportMissingCode.Enum)info.GetValue( "ByoPartiallyMissingLevs", typeof( EAcbcReportMissingCode.Enum ) );
      ByoEntirelyMissingAtts = (EAcbcReportMissingCode.Enum)info.GetValue( "ByoEntirelyMissingAtts", typeof( EAcbcReportMissingCode.Enum ) );

      MhUnaccPartiallyMissingLevs = (EAcbcReportMissingCode.Enum)info.GetValue( "MhUnaccPartiallyMissingLevs", typeof( EAcbcReportMissingCode.Enum ) );
      MhUnaccEntirelyMissingAtts = (EAcbcReportMissingCode.Enum)info.GetValue( "MhUnaccEntirelyMissingAtts", typeof( EAcbcReportMissingCode.Enum ) );

      TournamentPartiallyMissingLevs = (EAcbcReportMissingCode.Enum)info.GetValue( "TournamentPartiallyMissingLevs", typeof( EAcbcReportMissingCode.Enum ) );
      TournamentEntirelyMissingAtts = (EAcbcReportMissingCode.Enum)info.GetValue( "TournamentEntirelyMissingAtts", typeof( EAcbcReportMissingCode.Enum ) );
    }
    #endregion
  }
}
