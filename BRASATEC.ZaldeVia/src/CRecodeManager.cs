using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
/// <summary>
/// Implements simple management of recode objects
/// </summary>
[Serializable()]
public class CRecodeManager: StorableModel<CRecodeManager>
{
    /// <summary>
    /// Each manager has a version that is read/written to the study file. When there are changes to the manager's
    /// serialization format, the version is incremented.  Whenever a study is loaded, the manager can be checked
    /// to see if it requires a conversion. This version only pertains to the manager's serialization. When this
    /// version changes, the version of the main serializer should probably be updated too.
    /// </summary>
    private const int CurrentVersion = 1;

    public List<CRecodeMap> RecodeMaps { get; set; }

    public CRecodeManager()
    {
        RecodeMaps = new List<CRecodeMap>();
    }

    /// <summary>
    /// serialization constructor
    /// </summary>
    /// <param name="info"></param>
    /// <param name="context"></param>
    public CRecodeManager(SerializationInfo info, StreamingContext context)
    {
        // Maps are stored under the keys "0" to Count-1, matching the order written by
        // GetObjectData.
        var nCount = info.GetInt32("Count");

        RecodeMaps = new List<CRecodeMap>();

        for (var i = 0; i < nCount; i++)
        {
            RecodeMaps.Add((CRecodeMap)info.GetValue(i.ToString(), typeof(CRecodeMap)));
        }
    }

    /// <summary>
    /// Returns a CRecodeMap given its name
    /// </summary>
    /// <param name="strRecodeName">The name</param>
    /// <returns>CRecodeMap or null</returns>
    public CRecodeMap RecodeByName(string strRecodeName)
    {
        return RecodeMaps.Find (delegate(CRecodeMap x)
        {return x.Name.Equals(strRecodeName,StringComparison.OrdinalIgnoreCase);});
    }

    public override void Load(CStudyFile oStudyFile)
    {
        // The first line of the block is the format version. Save writes CurrentVersion, and only
        // version 1 can be read.
        var version = oStudyFile.Stream.ReadLineInt32();

        //  This is a bit convoluted. The "ShouldConvert" property can potentially block conversion
        //  by returning false. This check is only required if conversion is necessary. If, for example,
        //  nothing changed in converting from the last version to this version, you don't need to prompt 
        //  to convert.
        
        Action<CStudyFile> oLoadAction;
        bool bNeedsConversion = true;
        
        if (version == 1)
        {
            oLoadAction = ReadStudyFileCurrentVersion;
            bNeedsConversion = false;
        }
        else
        {
            throw new Exception (String.Format ("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
        }

        // ShouldConvert is asked only when an older format would need conversion; a refusal
        // cancels the whole study load.
        if (bNeedsConversion)
        {
            if (!oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }
        }

        oLoadAction(oStudyFile);
    }

    public override void Save(CStudyFile oStudyFile)
    {
        oStudyFile.Stream.WriteLine(CurrentVersion);

        // The count comes before the maps because ReadStudyFileCurrentVersion reads it to know how
        // many maps follow.
        oStudyFile.Stream.WriteLine(RecodeMaps.Count);

        foreach (var oMap in RecodeMaps)
        {
            oMap.Save(oStudyFile);
        }
    }


    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        info.AddValue("Count", RecodeMaps.Count);

        for (var i = 0; i < RecodeMaps.Count; i++)
        {
            info.AddValue(i.ToString(), RecodeMaps[i]);
        }
    }

    private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
    {
        // The list is replaced, not appended to, so loading into an existing manager discards its
        // maps.
        RecodeMaps = new List<CRecodeMap>();

        var nCount = oStudyFile.Stream.ReadLineInt32();

        for (var i = 0; i < nCount; ++i)
        {
            var oMap = new CRecodeMap();
            oMap.Load(oStudyFile);
            RecodeMaps.Add(oMap);
        }
    }

    public override CRecodeManager Clone()
    {
        var oNewManager = new CRecodeManager { RecodeMaps = new List<CRecodeMap>() };

        foreach (var recodeMap in RecodeMaps)
        {
            // Each map is cloned, so editing the copy does not change this manager's maps.
            oNewManager.RecodeMaps.Add(recodeMap.Clone());
        }

        return oNewManager;
    }
}
}
