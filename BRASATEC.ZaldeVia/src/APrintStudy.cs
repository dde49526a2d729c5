namespace BRASATEC.ZaldeVia
{
  using System;
  using System.Collections;
  using System.Web.UI.WebControls;

  abstract partial class APrintStudy : IPrintStudy
  {
    #region IPrintStudy members

    /// <summary>
    /// Empty body: no tree nodes are added to colTreeViewNodes, whatever the method.
    /// </summary>
    public void GetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
    {
    }

    /// <summary>
    /// GetTreeViewNodes adds no node, so there is none to take from colTreeViewNodes and no print
    /// setting changes: always false.
    /// </summary>
    public bool SetTreeViewNodes(ArrayList colTreeViewNodes, EPrintMethod.Enum enumMethod)
    {
      return false;
    }

    /// <summary>
    /// Empty body: nothing is written to oFile and dictSettings is ignored, even when bForce is
    /// true.
    /// </summary>
    public void PrintToFile(IPrintToFile oFile, System.Collections.Hashtable dictSettings, bool bForce)
    {
    }

    #endregion
  }
}
