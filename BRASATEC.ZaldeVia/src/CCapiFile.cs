using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Writes and reads a single package file holding a study folder tree, raising progress as each
    /// file or folder is processed.
    /// </summary>
    public class CCapiFile : IDisposable
    {
        public event ProgressUpdateHandler ProgressUpdate;
        public delegate void ProgressUpdateHandler(int iPercentComplete);

        private string strFirstRespNum = "";
        public string FirstRespNum
        {
            get { return strFirstRespNum; }
        }
        private string strFriendlyName = "";
        public string FriendlyName
        {
            get { return strFriendlyName; }
        }
        private string strStudyName = "";
        public string StudyName
        {
            get { return strStudyName; }
        }

        /// <summary>
        /// Item flags written before each entry; UnPackageItem compares against the literals 0 and
        /// 1, so these values must not change.
        /// </summary>
        private const byte CAPI_ITEM_FILE = 0;
        private const byte CAPI_ITEM_FOLDER = 1;
        private const int CAPI_FILE_VERSION = 2;

        // Reads and Writes
        BinaryReader filReader = null;
        BinaryWriter filWriter = null;

        // Package File Info
        int iCurrentItem = 0;
        int iFileVersion = 0;
        int iTotalNumItems = 0;

        /// <summary>
        /// Writes the header only; PackageStudyFiles must follow on the same instance to write the
        /// item count and tree. Any failure closes the writer before rethrowing.
        /// </summary>
        public void CreateFile(string strCapiFileName, string strFriendlyName, string strFirstRespNum, string strStudyName)
        {
            try
            {
                // The respondent number occupies a fixed four-byte field, padded with spaces, so
                // longer values cannot be stored.
                if (strFirstRespNum.Length > 4)
                {
                    throw new Exception("Cannot create CAPI Package File:  beginning internal respondent number must be four characters or less.");
                }

                // Check if the file already exists
                if (File.Exists(strCapiFileName))
                {
                    // Ask the user if they want to overwrite the file
                    if (MessageBox.Show(string.Format("The following file already exists:\n\n{0}\n\nWould you like to overwrite the existing file?", strCapiFileName), "BRASATEC Web", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        FileInfo oFileInfo = new FileInfo(strCapiFileName);

                        // Check that it is not read-only
                        if ((oFileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            throw new Exception(string.Format("The following file is read-only:\n\n{0}\n\nPlease change the file so it is not read-only.", strCapiFileName));
                        }

                        File.Delete(strCapiFileName);
                    }
                    else
                    {
                        throw new Exception("Cannot create CAPI file in the specified directory because another file with the same name already exists.");
                    }
                }

                // Open the file for writing
                filWriter = new BinaryWriter(File.Create(strCapiFileName));

                // Write the file version to the file
                iFileVersion = CAPI_FILE_VERSION;
                WriteInt32(iFileVersion);

                // Write the total number of items placeholder
                WriteInt32(5);

                // Write the friendly name to the file
                this.strFriendlyName = strFriendlyName;
                WriteString(this.strFriendlyName);

                // Write the first respondent number to file
                this.strFirstRespNum = strFirstRespNum;
                // ASCII encoding turns non-ASCII characters into single replacement bytes, so the
                // field stays exactly four bytes.
                foreach (byte byt in System.Text.Encoding.ASCII.GetBytes(this.strFirstRespNum.PadRight(4)))
                {
                    WriteByte(byt);
                }

                // Write the study name to file
                this.strStudyName = strStudyName;
                WriteString(this.strStudyName);
            }
            catch (Exception)
            {
                CloseFile();
                throw;
            }
        }
        /// <summary>
        /// Version 2 headers carry an extra Int32 right after the version that version 1 headers
        /// lack; otherwise both layouts match. After this, UnPackageStudyFiles reads the tree.
        /// </summary>
        public void OpenFile(string strCapiFileName)
        {
            try
            {
                // Open the file for reading
                filReader = new BinaryReader(File.OpenRead(strCapiFileName));

                // Read the file version
                iFileVersion = ReadInt32();

                // Read the data from the file
                if (iFileVersion == CAPI_FILE_VERSION)
                {
                    ReadInt32(); // This is the total number of items
                    
                    strFriendlyName = ReadString();

                    // Trim removes the padding added by CreateFile.
                    strFirstRespNum = Encoding.ASCII.GetString(filReader.ReadBytes(4)).Trim();

                    strStudyName = ReadString();

                    iTotalNumItems = ReadInt32();
                    iCurrentItem = 0;
                }
                else if (iFileVersion == 1)
                {
                    // Read the friendly study name
                    strFriendlyName = ReadString();

                    // Read first respondent number
                    strFirstRespNum = Encoding.ASCII.GetString(filReader.ReadBytes(4)).Trim();

                    // Read the BRASATEC Web study name
                    strStudyName = ReadString();

                    // Read the total number of items
                    iTotalNumItems = ReadInt32();
                    iCurrentItem = 0;
                }
                else
                {
                    throw new Exception("Invalid CAPI file version.  You may need to install a newer version of BRASATEC Web CAPI Module.");
                }
            }
            catch (Exception)
            {
                CloseFile();
                throw;
            }
        }
        public void CloseFile()
        {
            if (filWriter != null)
            {
                filWriter.Close();
                filWriter = null;
            }

            if (filReader != null)
            {
                filReader.Close();
                filReader = null;
            }
        }

        /// <summary>
        /// The count includes the root folder itself, hence +1. Example: a root with 2 files and 1
        /// subfolder holding 3 files gives 2 + 1 + 3 + 1 = 7, one per UpdateProgress call.
        /// </summary>
        public void PackageStudyFiles(string strStudyFolderName)
        {
            // Get the study folder
            DirectoryInfo oStudyFolder = new DirectoryInfo(strStudyFolderName);

            // Write the total number of items
            iTotalNumItems = GetNumSubItems(oStudyFolder) + 1;
            iCurrentItem = 0;
            WriteInt32(iTotalNumItems);

            // Write the package
            PackageFolder(oStudyFolder);
        }
        /// <summary>
        /// The first item must be the study folder; it is recreated as a subfolder of the
        /// destination using its stored name.
        /// </summary>
        public void UnPackageStudyFiles(string strDestinationFolder)
        {
            // Make sure the last character in strDestinationFolder is "\\"
            if (strDestinationFolder.Substring(strDestinationFolder.Length - 1) != "\\")
            {
                strDestinationFolder += "\\";
            }

            // The first thing in the package should be the Study folder
            if (ReadByte() == CAPI_ITEM_FOLDER)
            {
                // Now write the whole study folder including all files/folders within
                UnPackageFolder(strDestinationFolder);
            }
            else
            {
                throw new Exception("Corrupt CAPI Package File:  Expected Folder Flag for Study Folder.");
            }
        }

        public void Dispose()
        {
            CloseFile();
        }

        // Wrappers for binary writing functions
        private void WriteByte(byte byt)
        {
            filWriter.Write(byt);
        }
        private void WriteInt32(int i)
        {
            filWriter.Write(i);
        }
        /// <summary>
        /// Strings are stored as a UTF-8 byte count followed by the bytes, not with BinaryWriter's
        /// own length prefix; ReadString must mirror this.
        /// </summary>
        private void WriteString(string str)
        {
            byte[] abytBytes = System.Text.Encoding.UTF8.GetBytes(str);
            filWriter.Write(abytBytes.Length);
            filWriter.Write(abytBytes);
        }

        // Wrappers for binary reading functions
        private byte ReadByte()
        {
            return filReader.ReadByte();
        }
        private int ReadInt32()
        {
            return filReader.ReadInt32();
        }
        private string ReadString()
        {
            int iLength = filReader.ReadInt32();

            return System.Text.Encoding.UTF8.GetString(filReader.ReadBytes(iLength));
        }

        // For Packaging
        private int GetNumSubItems(DirectoryInfo oFolder)
        {
            // Counts every file and folder below this one, recursively, but not the folder itself.
            return oFolder.GetFiles().Length + oFolder.GetDirectories().Length + oFolder.GetDirectories().Sum(oSubFolder => GetNumSubItems(oSubFolder));
        }
        private void PackageFile(FileInfo oFile)
        {
            UpdateProgress();

            // Write the flag to signify a file
            WriteByte(CAPI_ITEM_FILE);

            // Write the file name without the path
            WriteString(oFile.Name);

            // Write the size of the file
            byte[] abytContents = File.ReadAllBytes(oFile.FullName);
            // Sizes are stored as Int32 and the whole file is read into memory, so each file is
            // limited to what a byte array and Int32 can hold.
            WriteInt32(abytContents.Length);

            // Now write the file
            filWriter.Write(abytContents);
        }
        /// <summary>
        /// Layout: flag, name, direct child count, then all subfolders followed by all files. The
        /// child count lets the reader know when the folder ends.
        /// </summary>
        private void PackageFolder(DirectoryInfo oFolder)
        {
            UpdateProgress();

            // Write the flag to signify a folder
            WriteByte(CAPI_ITEM_FOLDER);

            // Write the name of the folder without the path
            WriteString(oFolder.Name);  // Only folder name, no path

            // Write the number of items in this folder
            WriteInt32(oFolder.GetDirectories().Length + oFolder.GetFiles().Length);

            // Write the folders
            foreach (DirectoryInfo oSubFolder in oFolder.GetDirectories())
            {
                PackageFolder(oSubFolder);
            }

            // Write the files
            foreach (FileInfo oFile in oFolder.GetFiles())
            {
                PackageFile(oFile);
            }
        }

        // For UnPackaging
        private void UnPackageFile(string strDestinationFolder)
        {
            UpdateProgress();

            // Read file name
            string strFileName = Path.Combine(strDestinationFolder, CheckItemName(ReadString()));

            // Read file size
            int iFileSize = ReadInt32();

            // Read file contents
            byte[] abytFileContents = filReader.ReadBytes(iFileSize);

            // Write file
            File.WriteAllBytes(strFileName, abytFileContents);
        }
        private void UnPackageFolder(string strDestinationFolder)
        {
            UpdateProgress();

            // Check that the destination folder exists
            if (!Directory.Exists(strDestinationFolder))
            {
                throw new Exception("Cannot UnPackage Folder:  Specified destination folder does not exist.");
            }

            // Create the folder
            string strFolderName = strDestinationFolder + CheckItemName(ReadString()) + "\\";
            Directory.CreateDirectory(strFolderName);

            // Read the total number of items within this folder
            int iTotalNumItems = ReadInt32();

            // Loop for all items
            for (int iCurrentItem = 0; iCurrentItem < iTotalNumItems; iCurrentItem++)
            {
                UnPackageItem(strFolderName);
            }
        }
        /// <summary>
        /// Rejects names that are empty or only dots and spaces (such as "..") and names containing
        /// a path, keeping each item inside its parent folder.
        /// </summary>
        private static string CheckItemName(string strName)
        {
            // Items are stored by name only, without any path
            if (strName.Trim('.', ' ').Length == 0 || strName != Path.GetFileName(strName))
            {
                throw new Exception("Corrupt CAPI Package File:  invalid item name.");
            }
            return strName;
        }
        private void UnPackageItem(string strDestinationFolder)
        {
            // Read the item type
            byte byt = ReadByte();
            if (byt == 0)
            {
                // Unpackage the file
                UnPackageFile(strDestinationFolder);
            }
            else if (byt == 1)
            {
                // Unpackage the folder
                UnPackageFolder(strDestinationFolder);
            }
            else
            {
                throw new Exception("Corrupt Package File (invalid item type flag)");
            }
        }

        /// <summary>
        /// Percent is rounded; with 7 total items the third call reports 43. DoEvents keeps the
        /// form responsive during long packing, which also lets other UI events run mid-operation.
        /// </summary>
        private void UpdateProgress()
        {
            iCurrentItem++;
            // iTotalNumItems is only known on write after PackageStudyFiles and on read after
            // OpenFile.
            if (ProgressUpdate != null) ProgressUpdate(Convert.ToInt32(iCurrentItem * 100d / iTotalNumItems));
            System.Windows.Forms.Application.DoEvents();
        }

    }
}
