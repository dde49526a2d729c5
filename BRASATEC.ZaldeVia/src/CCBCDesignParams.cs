using System;
using System.Runtime.Serialization;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
  /// <summary>
  /// This class represents the design parameters for a CBC experiment. Note that
  /// we have two design parameter classes, CCBCDesignParams and CDefCBC. The
  /// CCBCDesignParams class holds one version of the design parameters, the uses
  /// one the CDefCBC class to generate the actual CCBCDesigns.
  /// </summary>
  [Serializable]
  public class CCBCDesignParams : StorableModel<CCBCDesignParams>, IEquatable<CCBCDesignParams>
  {
    private const int CurrentVersion = 3;

    private bool m_bEnforceNoOverlap;
    private ECbcDesignType.Enum m_enumAdvancedDesignType;
    private ETaskGenerationMethod.Enum m_enumTaskGenerationMethod;
    private int m_lDesignSeed;
    private int m_lNumConceptsPerTask;
    private int m_lNumDesigns;

    //
    // Constructs a new CBC design parameter class as if created by the UI.
    //
    public CCBCDesignParams()
    {
      m_bEnforceNoOverlap = false;
      m_dtmDesignID = System.DateTime.Now;
      m_enumAdvancedDesignType = ECbcDesignType.Enum.TRADITIONAL;
      m_enumTaskGenerationMethod = ETaskGenerationMethod.Enum.BALANCED_OVERLAP;
      m_lDesignSeed = 1;
      m_lNumConceptsPerTask = 4;
      m_lNumDesigns = 300;
      m_lPartFirstAtt = 0;
      // The default range covers every attribute the license allows, zero based. With MaxCbcAtts
      // of 30, the last attribute is 29.
      m_lPartLastAtt = CGlobalVariables.Singleton.LicenseManager.MaxCbcAtts - 1;
      m_lPartNumAtts = 5;
    }

    //
    // Is the CSV format used for this design being used with "no overlap".
    //
    public bool EnforceNoOverlap
    {
      get { return m_bEnforceNoOverlap; }
      set
      {
        if (m_bEnforceNoOverlap != value)
        {
          // The ID is stamped only when the value actually changes. Assigning the same value
          // leaves the saved design ID untouched.
          NewDesignID();
          m_bEnforceNoOverlap = value;
        }
      }
    }

    //
    // Need the value so that we can add to the file so it can be
    // automatically loaded the next time.
    //
    private DateTime m_dtmDesignID = System.DateTime.Now;

    //
    // The design ID of this design for file saving. Returns the number of seconds
    // since CGlobalVariables.Singleton.Epoch.
    //
    public Int64 DesignId
    {
      get
      {
      Int64 time;

        // The fractional part of the seconds is truncated, so two IDs stamped within the same
        // second give the same value. For example, Epoch plus 90.7 s gives 90.
        time = (Int64)m_dtmDesignID.Subtract(CGlobalVariables.Singleton.Epoch).TotalSeconds;
        return (time);
      }
      set
      {
        // Setting the ID from seconds loses sub-second precision. A save and load round trip
        // therefore gives back the same DesignId but not the same DateTime.
        m_dtmDesignID = CGlobalVariables.Singleton.Epoch.AddSeconds(value);
      }
    }

    /// <summary>
    /// The number of profile descriptions shown to a respondent.
    /// </summary>
    public int ConceptsPerTask
    {
      get { return m_lNumConceptsPerTask; }
      set
      {
        if (m_lNumConceptsPerTask != value)
        {
          NewDesignID();
          m_lNumConceptsPerTask = value;
        }
      }
    }

    /// <summary>
    /// The seed to the random number generator used for generating the CSI.
    /// </summary>
    public int DesignSeed
    {
      get { return m_lDesignSeed; }
      set
      {
        if (m_lDesignSeed != value)
        {
          NewDesignID();
          m_lDesignSeed = value;
        }
      }
    }

    /// <summary>
    /// The type of design used for for allocating the CBC tasks to CSIs. The
    /// enumeration is defined in _common\code\ECbcDesignType.cs.
    /// </summary>
    public ECbcDesignType.Enum DesignType
    {
      get { return m_enumAdvancedDesignType; }
      set
      {
        if (m_enumAdvancedDesignType != value)
        {
          NewDesignID();
          m_enumAdvancedDesignType = value;
        }
      }
    }

    /// <summary>
    /// The number of CBC designs (CSIs). Each CSI is unique, so you can have as
    /// many respondents as you want and you'll never see the same CSI assigned
    /// to more than one respondent.
    /// </summary>
    public int NumDesigns
    {
      get { return m_lNumDesigns; }
      set
      {
        if (m_lNumDesigns != value)
        {
          NewDesignID();
          m_lNumDesigns = value;
        }
      }
    }
    private int m_lPartFirstAtt; // First attribute in a Partial Profile study.

    /// <summary>
    /// The first attribute in a Partial Profile study, zero based.
    /// </summary>
    public int PartialProfileFirstAtt
    {
      get { return m_lPartFirstAtt; }
      set
      {
        if (m_lPartFirstAtt != value)
        {
          // Changing the attribute range gives a new design ID only while the type is
          // PARTIAL_PROFILE. Under other types the value is stored silently, because it does not
          // affect the generated design.
          if (m_enumAdvancedDesignType == ECbcDesignType.Enum.PARTIAL_PROFILE)
          {
            NewDesignID();
          }
          m_lPartFirstAtt = value;
        }
      }
    }

    private int m_lPartLastAtt; // Last attribute in a Partial Profile study.

    /// <summary>
    /// The last attribute in a Partial Profile study, zero-based.
    /// </summary>
    public int PartialProfileLastAtt
    {
      get { return m_lPartLastAtt; }
      set
      {
        if (m_lPartLastAtt != value)
        {
          if (m_enumAdvancedDesignType == ECbcDesignType.Enum.PARTIAL_PROFILE)
          {
            NewDesignID();
          }
          m_lPartLastAtt = value;
        }
      }
    }

    private int m_lPartNumAtts; // Number of wildcard attributes in a Partial Profile study.

    /// <summary>
    /// The number of wildcard attributes in a Partial Profile study.
    /// </summary>
    public int PartialProfileNumAtts
    {
      get { return m_lPartNumAtts; }
      set
      {
        if (m_lPartNumAtts != value)
        {
          if (m_enumAdvancedDesignType == ECbcDesignType.Enum.PARTIAL_PROFILE)
          {
            NewDesignID();
          }
          m_lPartNumAtts = value;
        }
      }
    }

    /// <summary>
    /// The task generation method:
    ///   TRULY_RANDOM                 Use the C# Random() generation stream and order
    ///   USE_MS_COMBINATORICS_CLASS   Uses the MSCombinatorics class
    ///   BALANCED_OVERLAP             Uses the Balanced Overlap method
    /// </summary>
    public ETaskGenerationMethod.Enum TaskGenerationMethod
    {
      get { return m_enumTaskGenerationMethod; }
      set
      {
        if (m_enumTaskGenerationMethod != value)
        {
          NewDesignID();
          m_enumTaskGenerationMethod = value;
        }
      }
    }

    /// <summary>
    /// Creates a CCBCDesignParams object with the exact same design characteristics.
    /// </summary>
    /// <returns>The copy of the design parameters.</returns>
    public override CCBCDesignParams Clone()
    {
      // The object initializer writes the fields directly, which bypasses the property setters.
      // That way the copy keeps the source's design ID instead of getting a fresh timestamp. The
      // parameterless constructor still runs first, so it reads LicenseManager.MaxCbcAtts.
      return new CCBCDesignParams
        {
          m_lNumConceptsPerTask = m_lNumConceptsPerTask,
          m_lDesignSeed = m_lDesignSeed,
          m_enumAdvancedDesignType = m_enumAdvancedDesignType,
          m_bEnforceNoOverlap = m_bEnforceNoOverlap,
          m_lNumDesigns = m_lNumDesigns,
          m_lPartFirstAtt = m_lPartFirstAtt,
          m_lPartLastAtt = m_lPartLastAtt,
          m_lPartNumAtts = m_lPartNumAtts,
          m_enumTaskGenerationMethod = m_enumTaskGenerationMethod,
          m_dtmDesignID = m_dtmDesignID,
        };
    }

    /// <summary>
    /// Determines if the passed set of CBC parameters is equivalent to this instance of the CBC parameters.
    /// </summary> 
    /// <param name="oParams">The design parameter to check.</param>
    /// <returns>True if the passed parameters match this instance or false if they do not match.</returns>
    public bool Equals(CCBCDesignParams oParams)
    {
      bool bIsEqual;

      // This compares against the passed object's public properties, which read the same fields.
      // oParams must not be null.
      bIsEqual = (oParams.ConceptsPerTask == m_lNumConceptsPerTask) &&
                 (oParams.DesignSeed == m_lDesignSeed) &&
                 (oParams.DesignType == m_enumAdvancedDesignType) &&
                 (oParams.EnforceNoOverlap == m_bEnforceNoOverlap) &&
                 (oParams.NumDesigns == m_lNumDesigns) &&
                 (oParams.TaskGenerationMethod == m_enumTaskGenerationMethod);
      // The partial-profile attribute range is compared only when the design type is
      // PARTIAL_PROFILE. Two parameter sets of another type are equal even if their first, last or
      // wildcard counts differ. The design ID is never compared.
      if (bIsEqual && (oParams.DesignType == ECbcDesignType.Enum.PARTIAL_PROFILE))
      {
        bIsEqual &= (oParams.PartialProfileFirstAtt == m_lPartFirstAtt) &&
                    (oParams.PartialProfileLastAtt == m_lPartLastAtt) &&
                    (oParams.PartialProfileNumAtts == m_lPartNumAtts);
      }
      return (bIsEqual);
    }

    //
    // Create a new DesignID for this project. Use the date and time.
    //
    public void NewDesignID()
    {
      // The ID has a resolution of one second, so several changes within one second all produce
      // the same DesignId.
      m_dtmDesignID = System.DateTime.Now;
    }

    #region SerializationMethods

    /// <summary>
    /// Loads the class member variables from a CStudyFile object.
    /// </summary>
    /// <param name="oStudyFile">The CStudyFile to restore from.</param>
    public override void Load(CStudyFile oStudyFile)
    {
      int iFileVersion = oStudyFile.Stream.ReadLineInt32();

      Action<CStudyFile> action = null;
      bool throwForLegacyStudyFiles = true;
      switch (iFileVersion)
      {
        case CurrentVersion:
          action = ReadStudyFileCurrentVersion;
          throwForLegacyStudyFiles = false;
          // Fall-through chain: version 3 clears the legacy flag before reaching case 1, so only
          // versions 1 and 2 prompt the user to convert. Version 1 has no reader, so after the
          // user agrees, every field keeps its constructor default.
          goto case 1;
        case 2:
          action = ReadStudyFileVersion2;
          goto case 1;
        
        case 1:
          // Check if study file is legacy format and if the user WANTS to load it
          if (throwForLegacyStudyFiles && !oStudyFile.ShouldConvert())
          {
            throw new StudyConversionCancelException("The study load has been canceled.");
          }

          if (action != null) action.Invoke(oStudyFile);
          break;

        default:
          // Any version number other than 1, 2 or 3 is rejected here, and the stream's current
          // line goes into the message.
          throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
      }
    }

    #region v3
    private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
    {
      m_lNumConceptsPerTask = oStudyFile.Stream.ReadLineInt32();
      // The ID is parsed from its own line as Int64, because seconds since Epoch are written with
      // ToString in Save.
      DesignId = Int64.Parse(oStudyFile.Stream.ReadLine());
      m_enumAdvancedDesignType = (ECbcDesignType.Enum)oStudyFile.Stream.ReadLineInt32();
      m_enumTaskGenerationMethod = (ETaskGenerationMethod.Enum)oStudyFile.Stream.ReadLineInt32();
      // EnforceNoOverlap is the only field that version 3 adds over version 2. It sits between the
      // task generation method and the seed, so the two readers must keep that order.
      m_bEnforceNoOverlap = oStudyFile.Stream.ReadLineBoolean();
      m_lDesignSeed = oStudyFile.Stream.ReadLineInt32();
      m_lNumDesigns = oStudyFile.Stream.ReadLineInt32();
      m_lPartFirstAtt = oStudyFile.Stream.ReadLineInt32();
      m_lPartLastAtt = oStudyFile.Stream.ReadLineInt32();
      m_lPartNumAtts = oStudyFile.Stream.ReadLineInt32();
    }

    private void ReadStudyFileVersion2(CStudyFile oStudyFile)
    {
      m_lNumConceptsPerTask = oStudyFile.Stream.ReadLineInt32();
      DesignId = Int64.Parse(oStudyFile.Stream.ReadLine());
      m_enumAdvancedDesignType = (ECbcDesignType.Enum)oStudyFile.Stream.ReadLineInt32();
      m_enumTaskGenerationMethod = (ETaskGenerationMethod.Enum)oStudyFile.Stream.ReadLineInt32();
      // Version 2 files have no overlap flag, so m_bEnforceNoOverlap keeps its constructor value
      // of false.
      m_lDesignSeed = oStudyFile.Stream.ReadLineInt32();
      m_lNumDesigns = oStudyFile.Stream.ReadLineInt32();
      m_lPartFirstAtt = oStudyFile.Stream.ReadLineInt32();
      m_lPartLastAtt = oStudyFile.Stream.ReadLineInt32();
      m_lPartNumAtts = oStudyFile.Stream.ReadLineInt32();
    }
    #endregion
    #region v3
    /// <summary>
    /// Saves the class member variables to a CStudyFile object.
    /// </summary>
    /// <param name="oStudyFile">The CStudyFile to save to.</param>
    public override void Save(CStudyFile oStudyFile)
    {
      // The write order must match ReadStudyFileCurrentVersion line for line, and the version
      // number comes first. Adding a field means raising CurrentVersion and adding a reader for
      // the old layout.
      oStudyFile.Stream.WriteLine(CurrentVersion);
      oStudyFile.Stream.WriteLine(m_lNumConceptsPerTask);
      oStudyFile.Stream.WriteLine(DesignId.ToString());
      oStudyFile.Stream.WriteLine((Int32)m_enumAdvancedDesignType);
      oStudyFile.Stream.WriteLine((Int32)m_enumTaskGenerationMethod);
      oStudyFile.Stream.WriteLine(m_bEnforceNoOverlap);
      oStudyFile.Stream.WriteLine(m_lDesignSeed);
      oStudyFile.Stream.WriteLine(m_lNumDesigns);
      oStudyFile.Stream.WriteLine(m_lPartFirstAtt);
      oStudyFile.Stream.WriteLine(m_lPartLastAtt);
      oStudyFile.Stream.WriteLine(m_lPartNumAtts);
    }

    #endregion

    /// <summary>
    /// Binary serialization keeps the full DateTime, unlike the study file, which stores whole
    /// seconds. The keys must match the names read in the deserialization constructor.
    /// </summary>
    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("m_bEnforceNoOverlap", m_bEnforceNoOverlap);
      info.AddValue("m_dtmDesignID", m_dtmDesignID);
      info.AddValue("m_enumAdvancedDesignType", m_enumAdvancedDesignType);
      info.AddValue("m_enumTaskGenerationMethod", m_enumTaskGenerationMethod);
      info.AddValue("m_lDesignSeed", m_lDesignSeed);
      info.AddValue("m_lNumConceptsPerTask", m_lNumConceptsPerTask);
      info.AddValue("m_lNumDesigns", m_lNumDesigns);
      info.AddValue("m_lPartFirstAtt", m_lPartFirstAtt);
      info.AddValue("m_lPartLastAtt", m_lPartLastAtt);
      info.AddValue("m_lPartNumAtts", m_lPartNumAtts);
    }

    /// <summary>
    /// This constructor reads only the serialized values and never touches the license manager.
    /// Every field must be present in the info, or the Get calls throw.
    /// </summary>
    public CCBCDesignParams(SerializationInfo info, StreamingContext context)
    {
      m_bEnforceNoOverlap = info.GetBoolean("m_bEnforceNoOverlap");
      m_dtmDesignID = (DateTime)info.GetValue("m_dtmDesignID", typeof(DateTime));
      m_enumAdvancedDesignType = (ECbcDesignType.Enum)info.GetValue("m_enumAdvancedDesignType", typeof(ECbcDesignType.Enum));
      m_enumTaskGenerationMethod = (ETaskGenerationMethod.Enum)info.GetValue("m_enumTaskGenerationMethod", typeof(ETaskGenerationMethod.Enum));
      m_lDesignSeed = info.GetInt32("m_lDesignSeed");
      m_lNumConceptsPerTask = info.GetInt32("m_lNumConceptsPerTask");
      m_lNumDesigns = info.GetInt32("m_lNumDesigns");
      m_lPartFirstAtt = info.GetInt32("m_lPartFirstAtt");
      m_lPartLastAtt = info.GetInt32("m_lPartLastAtt");
      m_lPartNumAtts = info.GetInt32("m_lPartNumAtts");
    }
    #endregion
  }
}
