/*
 * Base for export types: it holds the shared export name and field list and builds the per-job
 * output folder that derived exporters write into.
 */
using BRASATEC.ZaldeVia.Data;
using System;
using System.Collections.Generic;
using System.IO;

namespace BRASATEC.ZaldeVia
{
    public abstract class CExportType : DataClipboardModel<CExportType>
    {
        public List<string> ExportFields { get; set; }
        public string ExportName { get; set; }
        public IList<CUploadSymbol> UploadSymbols { get; set; }
        public Dictionary<string, CDataInfo> DataColumnInfo { get; set; }
        public abstract EExportJobType.Enum Type { get; }
        public abstract int ExportFileCount { get; }

        /// <summary>
        /// Types that export must override this, because the base version throws
        /// NotSupportedException.
        /// </summary>
        public virtual void DoExport(CExportJob oJob, RespondentsDataView oDataView, IReporter oCallback)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A derived default constructor calls this so the name starts empty and the field list
        /// starts empty rather than null.
        /// </summary>
        protected void Init()
        {
            ExportName = "";
            ExportFields = new List<string>();
        }

        private void ObjectInvariant() { }

        /// <summary>
        /// Appends the job name and export name to the given folder through ref, so the caller's
        /// path ends at the export's own folder; returns null on success and otherwise a failure
        /// message naming the parent folder.
        /// </summary>
        protected string CreateExportPathFolders(string strJobName, ref string strExportFolder)
        {
            strExportFolder = Path.Combine(strExportFolder, strJobName, ExportName);

            // Create the new subfolder for the export job (and also make sure that its parents exist before creating it).
            if (!FileMethods.CreateFolderAndParentFolders(strExportFolder))
            {
                return "Failed.  The folder (" + Path.GetDirectoryName(strExportFolder) + ") does not exist and could not be created.  Please contact Contoso Support for assistance.";
            }
            return null;
        }
    }
}
