using System;
using System.IO;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// File and folder helpers of the program: file names in the study folder or the user's current folder,
    /// folder creation and merging, and the user's special folders.
    /// </summary>
    public static class FileMethods
    {
        /// <summary>
        /// A file name in the folder enumPath names (the study folder, the folder the user last chose, or
        /// none): the study name when bIncludeStudyName is set, then strName, strSuffix and strExtension.
        /// BuildFilename(STUDY, true, "", "_CBC1_5.cgi", "") is the study's design file of that suffix.
        /// </summary>
        public static string BuildFilename(EPath.Enum enumPath, bool bIncludeStudyName, string strName, string strSuffix, string strExtension)
        {
            CStudy oStudy = CGlobalVariables.Singleton.Study;
            string strFile = (bIncludeStudyName && oStudy != null ? oStudy.Name : "") + strName + strSuffix + strExtension;

            switch (enumPath)
            {
                case EPath.Enum.STUDY:
                    return oStudy.Path + "\\" + strFile;
                case EPath.Enum.CUR_DIR:
                    string strDir = CGlobalVariables.Singleton.CurrentDirectory;
                    return String.IsNullOrEmpty(strDir) ? strFile : strDir.TrimEnd('\\', '/') + "\\" + strFile;
            }

            return strFile;
        }

        /// <summary>
        /// Creates the folder and any missing parent folders; false when it could not be created.
        /// </summary>
        public static bool CreateFolderAndParentFolders(string strFolder)
        {
            try
            {
                Directory.CreateDirectory(strFolder);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Copies the files and subfolders of strSource into strTarget (created when missing), replacing files
        /// of the same name and keeping the target's other files. A missing source copies nothing.
        /// </summary>
        public static void MergeFolders(string strSource, string strTarget)
        {
            GlobalMethods.CopyFolder(new DirectoryInfo(strSource), new DirectoryInfo(strTarget), true);
        }

        /// <summary>
        /// The path of a special folder of the user (application data, documents ...).
        /// </summary>
        public static string GetSpecialFolder(Environment.SpecialFolder enumFolder)
        {
            return Environment.GetFolderPath(enumFolder);
        }
    }
}
