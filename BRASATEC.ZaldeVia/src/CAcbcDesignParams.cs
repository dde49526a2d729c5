/*
 * Holds the design settings: a design method, two boolean options and ten integer counts. Load
 * reads a leading version number (1, 2 or 3). Versions 1 and 2 need the ShouldConvert confirmation
 * before a reader is run, and each reader fills only the fields its format contains. Save always
 * writes version 3 in a fixed line order. Runtime serialization goes through GetObjectData and the
 * matching constructor, and Clone copies every property.
 */
namespace BRASATEC.ZaldeVia
{
  using System;
  using System.Diagnostics.Contracts;

  [Serializable]
  public class CAcbcDesignParams : StorableModel<CAcbcDesignParams>
  {
    /// <summary>
    /// Written by Save as the first line; Load's switch checks the literal 3 rather than this
    /// constant, so raising it also needs a matching case there.
    /// </summary>
    private const int CurrentVersion = 3;

    #region Prototype code (virtual functions) in this section.
    /// <summary>
    /// Works like the settings loaders: an unknown version throws with the stream line number, an
    /// older version asks ShouldConvert and throws StudyConversionCancelException on refusal, and
    /// otherwise the chosen reader consumes the rest.
    /// </summary>
    [ContractVerification( true )]
    public override void Load( CStudyFile oStudyFile )
    {
      int iVersion = oStudyFile.Stream.ReadLineInt32();

      Action<CStudyFile> ReadStudyFile;
      bool shouldConvertInvoked = true;
      switch ( iVersion )
      {
        // Only the current format skips the conversion prompt.
        case 3:
          ReadStudyFile = ReadStudyFileCurrentVersion;
          shouldConvertInvoked = false;
          break;

        case 2:
          ReadStudyFile = ReadStudyFileVersion2;
          break;

        case 1:
          ReadStudyFile = ReadStudyFileVersion1;
          break;

        default:
          throw new Exception( String.Format( "Invalid study file version on line {0}.", oStudyFile.Stream.Line ) );
      }

      // The prompt comes before any field is read, so a cancelled load leaves this object's
      // properties untouched.
      if ( shouldConvertInvoked  &&  !oStudyFile.ShouldConvert() )
      {
        throw new StudyConversionCancelException( "The study load has been canceled." );
      }

      ReadStudyFile( oStudyFile );
    }

    /// <summary>
    /// Line order is the two booleans, eight integer counts, the method as an integer, then
    /// NumConceptsPerChoiceTask. This differs from the order of the property declarations and must
    /// match ReadStudyFileCurrentVersion.
    /// </summary>
    public override void Save( CStudyFile oStudyFile )
    {
      oStudyFile.Stream.WriteLine( CurrentVersion );
      oStudyFile.Stream.WriteLine( AvoidDominatedConcepts );
      oStudyFile.Stream.WriteLine( IncludeBYOInTournament );
      oStudyFile.Stream.WriteLine( NumScreeners );
      oStudyFile.Stream.WriteLine( NumMustHaves );
      oStudyFile.Stream.WriteLine( NumUnacceptables );
      oStudyFile.Stream.WriteLine( MaxProdsIntoChoiceSets );
      oStudyFile.Stream.WriteLine( NumCalibs );
      oStudyFile.Stream.WriteLine( NumConceptsPerScreeningTask );
      oStudyFile.Stream.WriteLine( MinAttsToVary );
      oStudyFile.Stream.WriteLine( MaxAttsToVary );
      // The design method is stored as its integer value, so saved files depend on the numbering
      // of EAcbcDesignMethod.
      oStudyFile.Stream.WriteLine( (int)AcbcDesignMethod );
      oStudyFile.Stream.WriteLine( NumConceptsPerChoiceTask );
    }

    #endregion

    #region Miscellaneous functions

    /// <summary>
    /// Adds all twelve properties by name; the SerializationInfo constructor must use the same
    /// keys.
    /// </summary>
    public override void GetObjectData( System.Runtime.Serialization.SerializationInfo info,
                                        System.Runtime.Serialization.StreamingContext context )
    {
      info.AddValue( "AcbcDesignMethod", AcbcDesignMethod );
      info.AddValue( "AvoidDominatedConcepts", AvoidDominatedConcepts );
      info.AddValue( "IncludeBYOInTournament", IncludeBYOInTournament );
      info.AddValue( "NumScreeners", NumScreeners );
      info.AddValue( "NumMustHaves", NumMustHaves );
      info.AddValue( "NumUnacceptables", NumUnacceptables );
      info.AddValue( "MaxProdsIntoChoiceSets", MaxProdsIntoChoiceSets );
      info.AddValue( "NumCalibs", NumCalibs );
      info.AddValue( "NumConceptsPerScreeningTask", NumConceptsPerScreeningTask );
      info.AddValue( "MinAttsToVary", MinAttsToVary );
      info.AddValue( "MaxAttsToVary", MaxAttsToVary );
      info.AddValue( "NumConceptsPerChoiceTask", NumConceptsPerChoiceTask );
    }

    /// <summary>
    /// Mirrors Save's order exactly, including reading the design method before
    /// NumConceptsPerChoiceTask.
    /// </summary>
    private void ReadStudyFileCurrentVersion( CStudyFile oStudyFile )
    {
      AvoidDominatedConcepts = oStudyFile.Stream.ReadLineBoolean();
      IncludeBYOInTournament = oStudyFile.Stream.ReadLineBoolean();
      NumScreeners = oStudyFile.Stream.ReadLineInt32();
      NumMustHaves = oStudyFile.Stream.ReadLineInt32();
      NumUnacceptables = oStudyFile.Stream.ReadLineInt32();
      MaxProdsIntoChoiceSets = oStudyFile.Stream.ReadLineInt32();
      NumCalibs = oStudyFile.Stream.ReadLineInt32();
      NumConceptsPerScreeningTask = oStudyFile.Stream.ReadLineInt32();
      MinAttsToVary = oStudyFile.Stream.ReadLineInt32();
      MaxAttsToVary = oStudyFile.Stream.ReadLineInt32();
      AcbcDesignMethod = (EAcbcDesignMethod.Enum)oStudyFile.Stream.ReadLineInt32();
      NumConceptsPerChoiceTask = oStudyFile.Stream.ReadLineInt32();
    }

    /// <summary>
    /// Version 2 files have no leading boolean lines. AvoidDominatedConcepts and
    /// IncludeBYOInTournament keep their current values, true and true on a freshly constructed
    /// object.
    /// </summary>
    private void ReadStudyFileVersion2( CStudyFile oStudyFile )
    {
      NumScreeners = oStudyFile.Stream.ReadLineInt32();
      NumMustHaves = oStudyFile.Stream.ReadLineInt32();
      NumUnacceptables = oStudyFile.Stream.ReadLineInt32();
      MaxProdsIntoChoiceSets = oStudyFile.Stream.ReadLineInt32();
      NumCalibs = oStudyFile.Stream.ReadLineInt32();
      NumConceptsPerScreeningTask = oStudyFile.Stream.ReadLineInt32();
      MinAttsToVary = oStudyFile.Stream.ReadLineInt32();
      MaxAttsToVary = oStudyFile.Stream.ReadLineInt32();
      AcbcDesignMethod = (EAcbcDesignMethod.Enum)oStudyFile.Stream.ReadLineInt32();
      NumConceptsPerChoiceTask = oStudyFile.Stream.ReadLineInt32();
    }

    /// <summary>
    /// Version 1 files also lack NumConceptsPerChoiceTask, so after loading, a new object keeps the
    /// default of 3 along with both boolean defaults.
    /// </summary>
    private void ReadStudyFileVersion1( CStudyFile oStudyFile )
    {
      NumScreeners = oStudyFile.Stream.ReadLineInt32();
      NumMustHaves = oStudyFile.Stream.ReadLineInt32();
      NumUnacceptables = oStudyFile.Stream.ReadLineInt32();
      MaxProdsIntoChoiceSets = oStudyFile.Stream.ReadLineInt32();
      NumCalibs = oStudyFile.Stream.ReadLineInt32();
      NumConceptsPerScreeningTask = oStudyFile.Stream.ReadLineInt32();
      MinAttsToVary = oStudyFile.Stream.ReadLineInt32();
      MaxAttsToVary = oStudyFile.Stream.ReadLineInt32();
      AcbcDesignMethod = (EAcbcDesignMethod.Enum)oStudyFile.Stream.ReadLineInt32();
    }
    #endregion

    #region Property accessors

    /// <summary>
    /// Plain auto-properties; no setter checks ranges or relations between counts.
    /// </summary>
    public EAcbcDesignMethod.Enum AcbcDesignMethod { get; set; }
    public bool AvoidDominatedConcepts { get; set; }
    public bool IncludeBYOInTournament { get; set; }
    public int NumScreeners { get; set; }
    public int NumMustHaves { get; set; }
    public int NumUnacceptables { get; set; }
    public int MaxProdsIntoChoiceSets { get; set; }
    public int NumCalibs { get; set; }
    public int NumConceptsPerChoiceTask { get; set; }
    public int NumConceptsPerScreeningTask { get; set; }
    public int MinAttsToVary { get; set; }
    public int MaxAttsToVary { get; set; }
    #endregion

    #region Cloning code

    /// <summary>
    /// Copies every property into a new instance; a new property needs a line here or clones
    /// silently reset it to the constructor default.
    /// </summary>
    public override CAcbcDesignParams Clone()
    {
      CAcbcDesignParams cloned = new CAcbcDesignParams();

      cloned.AcbcDesignMethod             = AcbcDesignMethod;
      cloned.AvoidDominatedConcepts       = AvoidDominatedConcepts;
      cloned.IncludeBYOInTournament       = IncludeBYOInTournament;
      cloned.NumCalibs                    = NumCalibs;
      cloned.NumMustHaves                 = NumMustHaves;
      cloned.NumScreeners                 = NumScreeners;
      cloned.NumUnacceptables             = NumUnacceptables;
      cloned.MaxProdsIntoChoiceSets       = MaxProdsIntoChoiceSets;
      cloned.NumConceptsPerScreeningTask  = NumConceptsPerScreeningTask;
      cloned.MinAttsToVary                = MinAttsToVary;
      cloned.MaxAttsToVary                = MaxAttsToVary;
      cloned.NumConceptsPerChoiceTask     = NumConceptsPerChoiceTask;

      return cloned;
    }
    #endregion

    #region Constructor, Destructor, Uninitializer
    /// <summary>
    /// Defaults that apply to new objects and remain for any field an older-version reader does not
    /// read.
    /// </summary>
    public CAcbcDesignParams()
    {
      AcbcDesignMethod = EAcbcDesignMethod.Enum.MIXED;
      AvoidDominatedConcepts = true;
      IncludeBYOInTournament = true;
      NumScreeners = 8;
      NumMustHaves = 4;
      NumUnacceptables = 5;
      MaxProdsIntoChoiceSets = 20;
      NumCalibs = 0;
      NumConceptsPerScreeningTask = 4;
      // The defaults keep MinAttsToVary (2) at or below MaxAttsToVary (4), but nothing in this
      // class checks that relation.
      MinAttsToVary = 2;
      MaxAttsToVary = 4;
      NumConceptsPerChoiceTask = 3;
    }

    /// <summary>
    /// Deserialization constructor paired with GetObjectData; the design method is read back with
    /// GetValue and cast to the enum type.
    /// </summary>
    public CAcbcDesignParams( System.Runtime.Serialization.SerializationInfo info,
                              System.Runtime.Serialization.StreamingContext context )
    {
      AcbcDesignMethod = (EAcbcDesignMethod.Enum)info.GetValue( "AcbcDesignMethod", typeof( EAcbcDesignMethod.Enum ) );
      AvoidDominatedConcepts = info.GetBoolean( "AvoidDominatedConcepts" );
      IncludeBYOInTournament = info.GetBoolean( "IncludeBYOInTournament" );
      NumScreeners = info.GetInt32( "NumScreeners" );
      NumMustHaves = info.GetInt32( "NumMustHaves" );
      NumUnacceptables = info.GetInt32( "NumUnacceptables" );
      MaxProdsIntoChoiceSets = info.GetInt32( "MaxProdsIntoChoiceSets" );
      NumCalibs = info.GetInt32( "NumCalibs" );
      NumConceptsPerScreeningTask = info.GetInt32( "NumConceptsPerScreeningTask" );
      MinAttsToVary = info.GetInt32( "MinAttsToVary" );
      MaxAttsToVary = info.GetInt32( "MaxAttsToVary" );
      NumConceptsPerChoiceTask = info.GetInt32( "NumConceptsPerChoiceTask" );
    }
    #endregion
    #region Class invariant
    /// <summary>
    /// Marked as the Code Contracts invariant method, but it declares no conditions, so no class
    /// invariant is checked.
    /// </summary>
    [ContractInvariantMethod] private void ObjectInvariant()
    {
    }
    #endregion
  }
}
