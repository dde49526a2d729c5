/*
 * Owns the study's list of filters and saves and loads them as a counted block in the study file.
 * Each filter is read through CFilter.Load. Once all filters are read, each name is registered
 * with the global name manager, and any name it rejects stops the load. Other methods look filters
 * up by name without regard to case. They check the filters' logic against a symbol table and turn
 * a list of filter names into text shown to users.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;

namespace BRASATEC.ZaldeVia
{
  public class CFilterManager : IPersistant, ICloneable<CFilterManager>, ICloneable
  {
    #region Public Properties

    public List<CFilter> Filters { get; set; }

    #endregion

    #region Private Constants

    /// <summary>
    /// Version 2 is written on save. Version 1 files can still be read but need the user to accept
    /// conversion.
    /// </summary>
    private const int CurrentVersion = 2; 

    #endregion

    public CFilterManager()
    {
      Filters = new List<CFilter>();
    }

    [ContractInvariantMethod]
    private void ObjectInvariant()
    {
      Contract.Invariant(Filters != null);
    }

    /// <summary>
    /// Version 1 files are read only if ShouldConvert agrees; otherwise the load is cancelled with
    /// StudyConversionCancelException before any data is read.
    /// </summary>
    public void Load(CStudyFile oStudyFile)
    {
      var lVersion = oStudyFile.Stream.ReadLineInt32();
      Action<CStudyFile> oLoader;
      var bV1Load = true;
      switch (lVersion)
      {
        case 1:
          oLoader = ReadStudyFileVersion1;
          break;
        case 2:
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

    public void Save(CStudyFile oStudyFile)
    {
      oStudyFile.Stream.WriteLine(CurrentVersion.ToString());
      // After the version, the filter count comes first so the reader knows how many CFilter
      // blocks follow.
      oStudyFile.Stream.WriteLine(Filters.Count);
      foreach (var f in Filters)
      {
        f.Save(oStudyFile);
      }
    }

    private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
    {
      Filters.Clear();
      int iNumFilters = oStudyFile.Stream.ReadLineInt32();
      for (int i = 0; i < iNumFilters; i++)
      {
        var oFilter = new CFilter();
        oFilter.Load(oStudyFile);
        Filters.Add(oFilter);
      }
      // The name manager is looked up as a listener on the global event manager. The first name it
      // rejects throws, and the filters read so far stay in the list.
      var oManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
      foreach (var oFilter in Filters) // Make sure these are valid filter names.
      {
        string strErrorMsg = "";
        if (!oManager.AddNameNoVerify(oFilter.Name, ENameType.Enum.FILTER, ref strErrorMsg))
        {
          throw new Exception("The filter name '" + oFilter.Name + "' is invalid for the following reason: \n\n" + strErrorMsg);
        }
      }
    }

    private void ReadStudyFileVersion1(CStudyFile oStudyFile)
    {
      Filters.Clear();
      int iNumFilters = oStudyFile.Stream.ReadLineInt32();
      for (int i = 0; i < iNumFilters; i++)
      {
        var oFilter = new CFilter();
        oFilter.Load(oStudyFile);
        Filters.Add(oFilter);
      }
      // Version 1 has a second counted block after the filters. For each entry, two lines and a
      // list are read and thrown away, so the stream stays in step.
      int iNumRFilters = oStudyFile.Stream.ReadLineInt32();
      for (int i = 0; i < iNumRFilters; i++)
      {
        oStudyFile.Stream.ReadLine();
        oStudyFile.Stream.ReadLine();
        oStudyFile.Stream.ReadLineList();
      }
      var oManager = (CNameManager)CGlobalVariables.Singleton.EventManager.GetListener("CNameManager");
      foreach (var f in Filters) // Make sure these are valid filter names.
      {
        string strErrorMsg = "";
        if (!oManager.AddNameNoVerify(f.Name, ENameType.Enum.FILTER, ref strErrorMsg))
        {
          throw new Exception("The filter name '" + f.Name + "' is invalid for the following reason: \n\n" + strErrorMsg);
        }
      }
    }

    /// <summary>
    /// Each filter is cloned, so changes to the copy do not reach this manager.
    /// </summary>
    public CFilterManager Clone()
    {
      return new CFilterManager
      {
        Filters = Filters.Select(f => f.Clone()).ToList()
      };
    } 
    object ICloneable.Clone() { return this.Clone(); }

    /// <summary>
    /// The match ignores case, and the first match wins; null is returned when nothing matches.
    /// </summary>
    public CFilter FilterByName( string strFilterName )
    {
      return Filters.FirstOrDefault(oFilter => oFilter.Name.Equals(strFilterName, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// A missing filter is recorded at level 1, and failed logic at level 2 with the parser's
    /// message. The result is true only when the collection's ErrorCount is zero.
    /// </summary>
    public bool VerifyRespFilterLogic(List<string> oFilterNames, out CVerifyResultCollection oResults)
    {
      oResults = new CVerifyResultCollection();
      // Uses the active symbol table if there is one, and otherwise builds a new ANALYSIS table.
      var oSymTables = (CSymbolTables.ActiveSymbolTable != null) ? CSymbolTables.ActiveSymbolTable : new CSymbolTables(CSymbolTables.SymbolTypes.ANALYSIS);

      string strError = null;
      int iCol = -1;
      int iRow = -1;
      foreach (var strFilter in oFilterNames)
      {
        var oFilter = Filters.Find(x => x.Name.Equals(strFilter, StringComparison.OrdinalIgnoreCase));
        if (oFilter == null)
        {
          oResults.Add(new CVerifyResult { ErrorMessage = strFilter + " no longer exists and will not be applied to the respondent filter.", ErrorLevel = 1});
          continue;
        }
        if (ScriptMethods.VerifyBooleanLogic(oFilter.Logic, oSymTables, ref strError, ref iCol, ref iRow)) continue;
        oResults.Add(new CVerifyResult {ErrorMessage = "Filter: '" + strFilter + "' - " + strError, ErrorLevel = 2});
      }

      return oResults.ErrorCount == 0;
    }

    /// <summary>
    /// For the names A and B with logic "x&gt;1" and "y=2", the result is "A OR B", a blank line,
    /// then "Include respondent if (x&gt;1) OR (y=2)". A single name gets no parentheses, and an
    /// empty list gives the fixed all-respondents text.
    /// </summary>
    public string FilterLogicToUserFriendly(List<string> oFilterNames) 
    {
      if (oFilterNames.Count == 0)
      {
        return "All respondents included";
      }
      string strFilterNames = "";
      string strResult = "";
      foreach (var strName in oFilterNames)
      {
        if (strFilterNames == "") // First one, so just pop it in.
        {
          strResult = "Include respondent if ";
        }
        else
        {
          strFilterNames += " OR ";
          strResult += " OR ";
        }
        // Compares upper-invariant forms, so names match without regard to case. A name that is
        // not found shows the text "INVALID FILTER NAME" in place of its logic.
        var oFilter = Filters.Find(x => x.Name.ToUpperInvariant() == strName.ToUpperInvariant());
        string strLogic = "INVALID FILTER NAME";
        if (oFilter != null)
        {
          strLogic = oFilter.Logic;
        }
        strFilterNames += strName;
        if (oFilterNames.Count > 1)
        {
          strResult += "(";
        }
        strResult += strLogic;
        if (oFilterNames.Count > 1)
        {
          strResult += ")";
        }
      }
      return strFilterNames + "\r\n\r\n" + strResult;
    }

    /// <summary>
    /// Static, and lists only the names without looking up any logic.
    /// </summary>
    public static string GetRespFilterDescription(List<string> oFilterNames)
    {
      if (oFilterNames.Count > 0)
      {
        return "Include respondent if " + string.Join(" OR ", oFilterNames);
      }
      return "All respondents included";
    }
  }
}
