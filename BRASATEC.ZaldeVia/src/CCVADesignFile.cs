using System;
using System.Linq;
using UTF8File;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Reads, writes, imports and exports binary design files. Every design cell lives in a flat
    /// row per version, indexed as task * conceptsPerTask * attributes + concept * attributes +
    /// attribute.
    /// </summary>
    public class CCVADesignFile
    {
        private const int m_lCurrentVersion = 1; // current version of the file's format
        /// <summary>
        /// In memory a hidden cell holds -1. On disk it becomes the byte 255, so a real level can
        /// never be 255, because that byte would read back as hidden.
        /// </summary>
        private const int m_lHiddenValue = -1; // hidden values are stored in the file as byte m_bytHiddenValueInFile (a value of 255)
        private const byte m_bytHiddenValueInFile = 255; // hidden values are stored in the file as byte m_bytHiddenValueInFile (a value of 255)
        /// <summary>
        /// Imported and demo/preview designs pass this value as the designer version, because no
        /// designer produced them.
        /// </summary>
        private const byte m_bytDesignerVersionNotApplicable = 0; // used when the design was not generated with the CVADesigner version

        // design info stored in file
        private int[,] m_aalDesign; // (version #, task and attribute pair or the single attribute)
        public int DesignId { get; private set; }
        public int DesignerVersion { get; private set; }
        public int ExerciseId { get; private set; }
        public int NumAttributes { get; private set; }
        /// <summary>
        /// This is derived from the concepts-per-task count read from the file. Any count other
        /// than 1 reports PAIRWISE, and that includes 0 before a file has been read.
        /// </summary>
        public ECvaWebTaskType.Enum TaskType
        {
            get
            {
                if (m_lNumConceptsPerTask == 1)
                {
                    return ECvaWebTaskType.Enum.SINGLE;
                }
                return ECvaWebTaskType.Enum.PAIRWISE;
            }
        }
        public int NumTasks { get; private set; }
        public int NumVersions { get; private set; }

        CCVADesignFile.ENUM_DESIGN_ORIGIN m_enumDesignOrigin;

        int m_lNumConceptsPerTask;

        private enum ENUM_DESIGN_ORIGIN
        {
            DO_UNDEFINED = 0,
            DO_GENERATED = 1,
            DO_IMPORTED = 2,
            DO_DEMOPREVIEW = 3
        }

        public CCVADesignFile()
        {
            m_enumDesignOrigin = CCVADesignFile.ENUM_DESIGN_ORIGIN.DO_UNDEFINED;
        }

        /// <summary>
        /// Reads only the header, up to the designer version byte. The field order here must match
        /// the order that WriteFile writes.
        /// </summary>
        public int DesignerVersionOfDesignFile(string strDesignFile)
        {
            int lFileVersion = 0;
            int lDesignerVersion = 0;

            UTF8File.CoBinaryFile oDesignFile = new UTF8File.CoBinaryFile();
            oDesignFile.OpenForRead(strDesignFile);

            try
            {
                lFileVersion = oDesignFile.ReadInt();
                if (lFileVersion == m_lCurrentVersion)
                {
                    oDesignFile.ReadInt();  // exercise number
                    oDesignFile.ReadInt();  // design id
                    oDesignFile.ReadInt();  // design origin
                    lDesignerVersion = oDesignFile.ReadByte();
                }
                else
                {
                    // This is thrown inside the try, so the catch still closes the file before
                    // rethrowing.
                    throw new Exception("Invalid CVA design file version.");
                }

                oDesignFile.Close();
                return lDesignerVersion;
            }
            catch (Exception oException)
            {
                oDesignFile.Close();
                // "throw oException" resets the stack trace to this line.
                throw oException;
            }
        }

        /// <summary>
        /// Writes a CSV with one row per version/task/concept and 1-based level numbers, so a file
        /// exported here can be imported again. This also loads strDesignFile into this instance,
        /// replacing whatever design it held.
        /// </summary>
        public void ExportDesignFile(string strDesignFile, string strExportFile, CAttributeManager oAttMgr)
        {
            int lAttLev = 0;
            int lNumAtts = oAttMgr.Count;
            CoUtf8File oNewFile = new CoUtf8File();

            oNewFile.Create(strExportFile, false);

            // write column headers for the header row and attirbute columns
            oNewFile.Write("Version");
            oNewFile.Write(",Task,Concept");
            for (int lAttIndex = 0; lAttIndex <= lNumAtts - 1; lAttIndex++)
            {
                // Labels are quoted and inner quotes are doubled, so a label containing a comma or
                // a quote still stays in one CSV column.
                oNewFile.Write(",\"Att " + (lAttIndex + 1).ToString() + " - " + oAttMgr[lAttIndex].Label.Replace("\"", "\"\"") + "\"");
            }
            // end the header line
            oNewFile.WriteLine("");

            // read the existing design file
            ReadDesignFile(strDesignFile);

            // write each design value
            for (int lVersion = 0; lVersion < NumVersions; lVersion++)
            {
                for (int lTask = 0; lTask < NumTasks; lTask++)
                {
                    for (int lConcept = 0; lConcept < m_lNumConceptsPerTask; lConcept++)
                    {
                        // first write out Version #, task #, concept #
                        oNewFile.Write((lVersion + 1).ToString() + "," + (lTask + 1).ToString() + "," + (lConcept + 1).ToString());

                        // then for each attribute, write out config level defined in design
                        for (int lAtt = 0; lAtt < NumAttributes; lAtt++)
                        {
                            // Example: with 2 concepts and 3 attributes, task 1, concept 1,
                            // attribute 2 sits at 1*2*3 + 1*3 + 2 = 11.
                            lAttLev = m_aalDesign[(lVersion), lTask * m_lNumConceptsPerTask * NumAttributes + lConcept * NumAttributes + lAtt];
                            // A hidden cell (-1) is exported as 0, which the import check rejects
                            // because levels must be at least 1.
                            oNewFile.Write("," + (lAttLev + 1).ToString());
                        }

                        // finish the line for the concept
                        oNewFile.WriteLine("");
                    }
                }
            }

            oNewFile.Close();
        }

        /// <summary>
        /// Copies one version's cells from the last design read into a new array. lVersion is
        /// 0-based, and ReadDesignFile must have run first.
        /// </summary>
        public void GetVersion(int lVersion, ref int[] alVersion)
        {
            int lNumberOfDesignCells = NumTasks * m_lNumConceptsPerTask * NumAttributes;

            alVersion = new int[lNumberOfDesignCells];
            for (int i = 0; i <= lNumberOfDesignCells - 1; i++)
            {
                alVersion[i] = m_aalDesign[lVersion, i];
            }
        }

        /// <summary>
        /// Reads a CSV design sized by the exercise's current settings, checks every row, and
        /// writes it as an imported binary design file.
        /// </summary>
        public void ImportDesignFile(string strImportFile, bool bIgnoreFirstRow, string strDesignFile, CCvaExercise oCvaExercise)
        {
            int[,] aalDesign = null;
            string strRow = "";
            int lDesignValue = 0;
            string[] astrValues = null;

            CAttributeManager oAttMgr = oCvaExercise.AttManager;
            _ = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");

            // get the design attribute settings
            int lNumVersions = oCvaExercise.DesignParams.NumVersions;
            int lNumTasks = oCvaExercise.DesignParams.NumTasks;
            int lNumAtts = oAttMgr.Count;
            // Despite the name, this holds the number of concepts per task, 1 or 2.
            int lTaskType = TaskTypeToNumConceptsPerTask(oCvaExercise.DesignParams.TaskType);

            // verify that there is the correct number of values on each line
            int lNumValuesPerLine = 3 + lNumAtts; // the value check goes up to the number of atts (plus 3 because the version number, task number and concept number are included as the first 3 values)

            // setup an array to load the design
            int lDesignCellLength = (lNumVersions) * lNumTasks * lTaskType; //total number of cells to read in the design
            // The extra version row and column are never written out, because WriteFile iterates
            // only up to the real counts.
            aalDesign = new int[lNumVersions + 1, lNumTasks * lTaskType * lNumAtts + 1];  //version number

            CoUtf8File fileInput = new CoUtf8File();
            fileInput.OpenForRead(strImportFile);
            try
            {

            // ignore the first row if required (in case it is a header row)
            if (bIgnoreFirstRow)
            {
                fileInput.ReadLine();
            }

            // read rows until reaching the end of the file
            int lVersion = 0;
            int lTask = 0;
            // This starts at -1 so that the first increment yields concept 0, task 0, version 0.
            // The counters then advance like an odometer, concept first, then task, then version.
            int lConcept = -1;
            // Each non-blank line is expected to be exactly the next version/task/concept in
            // order. Rows out of order fail validation instead of being reordered.
            for (int index = 0; index <= lDesignCellLength - 1; index++)
            {
                // read until finding a nonblank line
                if (!fileInput.AtEndOfFile())
                {
                    strRow = fileInput.ReadLine();
                }
                else
                {
                    throw new Exception("The end of the file was reached before reading a complete design.  The file should have " + lDesignCellLength + " rows.");
                }
                strRow = strRow.Trim();
                if (strRow == "") // blank line, so just loop again
                {
                    // A blank line does not use up a design row, so blank lines may appear
                    // anywhere, including at the end of the file.
                    index--;
                    continue;
                }

                // find the version number, task number and concept number for this row
                astrValues = strRow.Split(',');
                lConcept++;
                if (lConcept == lTaskType)
                {
                    lConcept = 0;
                    lTask++;
                    if (lTask == lNumTasks)
                    {
                        lTask = 0;
                        lVersion++;
                    }
                }

                // validate the row of data to verify that it has the correct number of values and that they are the correct data type (i.e. numeric, integer, etc.)
                // and that the data values are in the expected ranges
                ValidateImportRow(fileInput.LineNum, astrValues, lNumValuesPerLine, lVersion + 1, lTask + 1, lConcept + 1, oAttMgr);

                // load the design values from the file into the design file structure
                for (int lAtt = 0; lAtt <= lNumAtts - 1; lAtt++)
                {
                    // Parsing cannot fail here, because ValidateImportRow has already confirmed
                    // that every value is an integer within its level range.
                    lDesignValue = int.Parse(astrValues[lAtt + 3]) - 1; // the " - 1" part is needed because the config levels are assumed to be numbered starting at 1 in the CSV file, but need to be numbered at 0 in the file for the designer
                    aalDesign[lVersion, lTask * lTaskType * lNumAtts + lConcept * lNumAtts + lAtt] = lDesignValue;
                }
            }

            // check for too many rows in the file
            if (!fileInput.AtEndOfFile())
            {
                throw new Exception("The file has more rows than expected.  The file should have " + lDesignCellLength + " rows.");
            }

            }
            finally
            {
                fileInput.Close();
            }

            // write the file
            System.IO.FileInfo oFileInfo = new System.IO.FileInfo(strImportFile);
            string strImportInfo = "";
            strImportInfo = "Imported from the file " + strImportFile + System.Environment.NewLine;
            // LastWriteTime is formatted with the current culture.
            strImportInfo += "Imported file date (at time of import): " + oFileInfo.LastWriteTime + System.Environment.NewLine;
            strImportInfo += "Number of Tasks:  " + lNumTasks + System.Environment.NewLine;
            strImportInfo += "Task Type (1=Single, 2=Pairwise):  " + lTaskType + System.Environment.NewLine;
            strImportInfo += "Number of Versions:  " + lNumVersions + System.Environment.NewLine;
            strImportInfo += "Number of Attributes:  " + lNumAtts + System.Environment.NewLine;
            // Uses the exercise's current DesignId, so a design written under the same id replaces
            // the earlier one at the same path.
            WriteFile(strDesignFile, oCvaExercise.ExerciseId, (int)oCvaExercise.DesignParams.DesignId, CCVADesignFile.ENUM_DESIGN_ORIGIN.DO_IMPORTED, 0, lNumVersions, lNumTasks, lTaskType, lNumAtts, aalDesign, strImportInfo);
        }

        public bool IsDemoPreview()
        {
            if (m_enumDesignOrigin == CCVADesignFile.ENUM_DESIGN_ORIGIN.DO_DEMOPREVIEW)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Opens the file and reads just enough of the header to find the design origin. The
        /// instance's state is left untouched.
        /// </summary>
        public bool IsDemoPreviewDesignFile(string strDesignFile)
        {
            if (DesignOrigin(strDesignFile) == CCVADesignFile.ENUM_DESIGN_ORIGIN.DO_DEMOPREVIEW)
            {
                return true;
            }
            return false;
        }
        public bool IsGenerated()
        {
            if (m_enumDesignOrigin == CCVADesignFile.ENUM_DESIGN_ORIGIN.DO_GENERATED)
            {
                return true;
            }
            return false;
        }
        public bool IsImported()
        {
            if (m_enumDesignOrigin == CCVADesignFile.ENUM_DESIGN_ORIGIN.DO_IMPORTED)
            {
                return true;
            }
            return false;
        }
        public bool IsImportedDesignFile(string strDesignFile)
        {
            if (DesignOrigin(strDesignFile) == CCVADesignFile.ENUM_DESIGN_ORIGIN.DO_IMPORTED)
            {
                return true;
            }
            return false;
        }

        /// @brief      Reads a design for this exercise from a binary design file.
        /// 
        ///                 The format of the file is:
        ///                 - version number of file
        ///
        ///                 ... data ...
        public void ReadDesignFile(string strDesignFile)
        {
            int lFileVersion;
            int lPosition = 0;
            byte bytValue = 0;

            UTF8File.CoBinaryFile oDesignFile = new UTF8File.CoBinaryFile();
            oDesignFile.OpenForRead(strDesignFile);

            try
            {
                lFileVersion = oDesignFile.ReadInt();
                if (lFileVersion == m_lCurrentVersion)
                {
                    ExerciseId = oDesignFile.ReadInt();
                    DesignId = oDesignFile.ReadInt();
                    m_enumDesignOrigin = (CCVADesignFile.ENUM_DESIGN_ORIGIN)oDesignFile.ReadInt();
                    // The values that follow are shorts, so the counts must stay at or below 32767
                    // when written.
                    DesignerVersion = ((int)oDesignFile.ReadByte());
                    NumVersions = ((int)oDesignFile.ReadShort());
                    NumTasks = ((int)oDesignFile.ReadShort());
                    m_lNumConceptsPerTask = ((int)oDesignFile.ReadShort());
                    NumAttributes = ((int)oDesignFile.ReadShort());

                    if (NumVersions != 0 && NumTasks != 0 && m_lNumConceptsPerTask != 0 && NumAttributes != 0) // the design file will not have design length fields set to a value set to 0
                    {
                        // initialize the design array to the size of the file
                        m_aalDesign = new int[NumVersions, NumTasks * m_lNumConceptsPerTask * NumAttributes];

                        // read the design
                        for (int lVersion = 0; lVersion <= NumVersions - 1; lVersion++)
                        {
                            for (int lTask = 0; lTask <= NumTasks - 1; lTask++)
                            {
                                for (int lConcept = 0; lConcept <= m_lNumConceptsPerTask - 1; lConcept++)
                                {
                                    for (int lAtt = 0; lAtt <= NumAttributes - 1; lAtt++)
                                    {
                                        lPosition = lTask * m_lNumConceptsPerTask * NumAttributes + lConcept * NumAttributes + lAtt;
                                        // Bytes are read in the same version, task, concept,
                                        // attribute order that WriteFile uses. Any other order
                                        // would scramble the cells.
                                        bytValue = oDesignFile.ReadByte();
                                        if (bytValue == m_bytHiddenValueInFile)
                                        {
                                            m_aalDesign[(lVersion), lPosition] = m_lHiddenValue;
                                        }
                                        else
                                        {
                                            m_aalDesign[(lVersion), lPosition] = ((int)bytValue);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    throw new Exception("Invalid CVA design file version.");
                }
                oDesignFile.Close();
            }
            catch (Exception oException)
            {
                oDesignFile.Close();
                throw oException;
            }
        }

        /// <summary>
        /// Builds a throwaway one-version design for demo/preview. Each task comes from the preview
        /// designer, using the exercise's attributes and prohibitions.
        /// </summary>
        public void WritePreviewDesignFile(string strFile, CCvaExercise oCvaExercise, int lNumTasks)
        {
            int lPosition = 0;
            int[] alDesign = null;
            int[,] aalDesign = null;
            CProhibition oProhibition = null;

            CAttributeManager oAttMgr = oCvaExercise.AttManager;
       
            CCVADesignerPreview oDesigner = new CCVADesignerPreview();

            //Populate the Designer Attriubte array
            oAttMgr.PopulateAttInfoUser(oDesigner);

            //check to see if there are any prohibitions, if there ar add them to designer
            if (oAttMgr.ProhibitionManager.Count > 0)
            {
                // add prohibitions to the designer
                for (int lProhibition = 0; lProhibition <= oAttMgr.ProhibitionManager.Count - 1; lProhibition++)
                {
                    oProhibition = oAttMgr.ProhibitionManager[lProhibition];
                    int[] alConceptLevs = oProhibition.ToLongArray().ToArray();
                    oDesigner.AddProhibition(oProhibition.GetNumAtts(),
                                             oProhibition.GetNumConcepts(),
                                             ref alConceptLevs);
                }
            }

            //check to see if there are NullLevels (Copout levels) and their corresponding prohibitions
            //We need to setup the prohibitions explictylly to define the max and min null levels
            if (oAttMgr.ProhibitionManager.UseNullLevels)
            {
                // add null level prohibitions
                int[] alNull = oAttMgr.GetNullAttLevs().ToArray();
                // Null-level limits are passed as prohibitions so that the designer keeps each
                // concept's number of null levels between the minimum and the maximum.
                oDesigner.AddNullLevelProhibitions(oAttMgr.ProhibitionManager.MinNullLevels,
                                                   oAttMgr.ProhibitionManager.MaxNullLevels,
                                                   ref alNull);

            }

            int lNumVersions = 1; //ALWAYS 1 Version
            int lNumConceptsPerTask = TaskTypeToNumConceptsPerTask(oCvaExercise.DesignParams.TaskType);
            int lNumAtts = oAttMgr.Count;
            aalDesign = new int[lNumVersions, lNumTasks * lNumConceptsPerTask * lNumAtts + 1];



            //generate task, declare
            for (int task = 0; task <= lNumVersions - 1; task++)
            {
                // lPosition is not reset per task, so each task's cells are appended after the
                // previous task's. This assumes each CreateTask result is exactly one task's
                // cells.
                lPosition = 0;
                for (int lVersion = 0; lVersion <= lNumTasks - 1; lVersion++) // iterate through each task for a version
                {
                    int[] alDesignArray = alDesign;
                    // generate the task
                    oDesigner.CreateTask(oCvaExercise.DesignParams.TaskType,
                                         oCvaExercise.DesignParams.ThrowOutObviousTasks,
                                         ref alDesignArray);
                    alDesign = alDesignArray;

                    // copy the design to the design file structure
                    foreach (int lDesignValue in alDesign)
                    {
                        aalDesign[task, lPosition] = lDesignValue;
                        lPosition++;
                    }
                }
            }

            string strOrigin = "Demo/Preview design";
            WriteFile(strFile, oCvaExercise.ExerciseId, Convert.ToInt32(oCvaExercise.DesignParams.DesignId), ENUM_DESIGN_ORIGIN.DO_DEMOPREVIEW, 0, lNumVersions, lNumTasks, lNumConceptsPerTask, lNumAtts, aalDesign, strOrigin);
        }

        /// <summary>
        /// Copies every version out of the designer, then writes a generated design file along with
        /// a readable record of the parameters that produced it.
        /// </summary>
        public void WriteDesignFile(string strFile, CCVADesigner oDesigner, CCvaExercise oExercise)
        {
            int lPosition = 0;
            int lProhibitedAtt = 0;
            int[] alDesign = null;
            int[,] aalDesign = null;
            CProhibition oProhibition = null;
            int lPos = 0;

            //get required objects
            CAttributeManager oAttMgr = oExercise.AttManager;
            _ = (CQuestionManager)CGlobalVariables.Singleton.EventManager.GetListener("CQuestionManager");

            // get the design attribute settings
            int lNumVersions = oExercise.DesignParams.NumVersions;
            int lNumTasks = oExercise.DesignParams.NumTasks;
            int lNumConceptsPerTask = TaskTypeToNumConceptsPerTask(oExercise.DesignParams.TaskType);
            int lNumAtts = oAttMgr.Count;

            // setup a structure to store the design
            aalDesign = new int[lNumVersions, lNumTasks * lNumConceptsPerTask * lNumAtts + 1];

            for (int lVersion = 0; lVersion <= lNumVersions - 1; lVersion++)
            {
                int[] alArray = alDesign;
                // Each version's array is copied into aalDesign from position 0. It must fit in
                // the row, so it cannot be longer than tasks * concepts * attributes + 1.
                oDesigner.GetVersion(lVersion, ref alArray);
                alDesign = alArray;
                lPosition = 0;

                foreach (int lDesignValue in alDesign)
                {
                    aalDesign[lVersion, lPosition] = lDesignValue;
                    lPosition++;
                }
            }

            //write the design specifications in human readible form

            // write the design settings
            string strDescription = "Number of Tasks:  " + lNumTasks + System.Environment.NewLine;
            strDescription += "Task Type (1=Single, 2=Pairwise):  " + lNumConceptsPerTask + System.Environment.NewLine;
            strDescription += "Number of Versions:  " + lNumVersions + System.Environment.NewLine;
            strDescription += "Design Seed:  " + oExercise.DesignParams.DesignSeed + System.Environment.NewLine;
            strDescription += "Throw Out Obvious Tasks:  " + (oExercise.DesignParams.ThrowOutObviousTasks ? "Yes" : "No") + System.Environment.NewLine;
            strDescription += "Task Pool Multiplier:  " + oExercise.DesignParams.TaskPoolMultiplier + System.Environment.NewLine;
            strDescription += "Version Pool Multiplier:  " + oExercise.DesignParams.VersionPoolMultiplier + System.Environment.NewLine;
            strDescription += "Number of Attributes:  " + lNumAtts + System.Environment.NewLine;
            strDescription += "Number of Levels per Attribute:  ";
            for (int lAtt = 0; lAtt <= lNumAtts - 1; lAtt++)
            {
                strDescription += oAttMgr[lAtt].LevelCount + " ";
            }
            strDescription += System.Environment.NewLine;

            // write the prohibitions
            if (oAttMgr.ProhibitionManager.Count == 0) // none
            {
                strDescription += "Prohibitions:  None" + System.Environment.NewLine;
            }
            else
            {
                strDescription += System.Environment.NewLine + "Prohibitions:" + System.Environment.NewLine;
                for (int lProhibitionNum = 0; lProhibitionNum <= oAttMgr.ProhibitionManager.Count - 1; lProhibitionNum++)
                {
                    oProhibition = oAttMgr.ProhibitionManager[lProhibitionNum];
                    strDescription += "\t";
                    for (int lConceptNum = 0; lConceptNum <= oProhibition.Count - 1; lConceptNum++)
                    {
                        oProhibition.GetAttLev(lConceptNum, out lProhibitedAtt, out lPos);
                        // Prohibited attributes and levels are shown 1-based, for example "A2 L3".
                        strDescription += "A" + (lProhibitedAtt + 1).ToString() + " " + "L" + (lPos + 1).ToString() + " ";
                    }
                    strDescription += System.Environment.NewLine;
                }
            }

            // write the null levels and prohibitions
            if (oAttMgr.ProhibitionManager.UseNullLevels)
            {
                strDescription += System.Environment.NewLine;
                strDescription += "Minimum Null Levels Per Concept:  " + oAttMgr.ProhibitionManager.MinNullLevels + System.Environment.NewLine;
                strDescription += "Maximum Null Levels Per Concept:  " + oAttMgr.ProhibitionManager.MaxNullLevels + System.Environment.NewLine;
                strDescription += "Null Levels:" + System.Environment.NewLine;
                for (int lAtt = 0; lAtt <= lNumAtts - 1; lAtt++)
                {
                    if (oAttMgr[lAtt].HasNullLevel())
                    {
                        strDescription += "\t" + "A" + (lAtt + 1).ToString() + " " + "L" + (oAttMgr[lAtt].GetNullLevel() + 1).ToString() + System.Environment.NewLine;
                    }
                }
            }

            // The designer version is cast to a byte, so only 0 to 255 survive, and 0 means not
            // applicable.
            WriteFile(strFile, oExercise.ExerciseId, Convert.ToInt32(oExercise.DesignParams.DesignId), ENUM_DESIGN_ORIGIN.DO_GENERATED, ((byte)(oDesigner.GetDesignerVersion())), lNumVersions, lNumTasks, lNumConceptsPerTask, lNumAtts, aalDesign, strDescription);
        }

        /// <summary>
        /// Reads the origin field from the header of the file given, not from this instance.
        /// </summary>
        private ENUM_DESIGN_ORIGIN DesignOrigin(string strDesignFile)
        {
            CCVADesignFile.ENUM_DESIGN_ORIGIN enumType = CCVADesignFile.ENUM_DESIGN_ORIGIN.DO_UNDEFINED;
            UTF8File.CoBinaryFile oDesignFile = new UTF8File.CoBinaryFile();
            oDesignFile.OpenForRead(strDesignFile);

            try
            {
                if (oDesignFile.ReadInt() == m_lCurrentVersion)
                {
                    oDesignFile.ReadInt();  // exercise number
                    oDesignFile.ReadInt();  // design id
                    enumType = (CCVADesignFile.ENUM_DESIGN_ORIGIN)oDesignFile.ReadInt();
                }
                else
                {
                    throw new Exception("Invalid CVA design file version.");
                }

                oDesignFile.Close();
                return enumType;
            }
            catch (Exception oException)
            {
                oDesignFile.Close();
                throw oException;
            }
        }

        private int TaskTypeToNumConceptsPerTask(ECvaWebTaskType.Enum enumType)
        {
            if (enumType == ECvaWebTaskType.Enum.SINGLE)
            {
                return 1;
            }
            return 2;
        }

        /// <summary>
        /// Row checks run in this order: value count, all integers, version/task/concept matching
        /// the expected 1-based position, then each level falling between 1 and that attribute's
        /// level count. The first failure throws, naming the file line.
        /// </summary>
        private void ValidateImportRow(int lRowNum, string[] astrValues, int lNumValuesPerLine, int lVersionNum, int lTaskNum, int lConceptNum, CAttributeManager oAttMgr)
        {
            // ensure that there are the correct number of values per line
            if (astrValues.GetUpperBound(0) != lNumValuesPerLine - 1)
            {
                throw new Exception("There are an incorrect number of values on row " + lRowNum.ToString() + ".  The file should have " + lNumValuesPerLine.ToString() + " values on each row.");
            }

            // ensure that the values are all integers
            for (int lPost = 0; lPost <= astrValues.GetUpperBound(0); lPost++)
            {
                double dblVal = 0;
                // A value is rejected if it does not parse as a number or if it contains a '.', so
                // "2.0" fails while an integer string passes.
                if (!GlobalMethods.IsDouble(astrValues[lPost], out dblVal, false) || astrValues[lPost].IndexOf('.') >= 0)
                {
                    throw new Exception("The value on row " + lRowNum.ToString() + " position " + (lPost + 1).ToString() + " is not a numeric value.");
                }
            }

            // ensure that the version number matches the expected value
            if (Convert.ToInt32(astrValues[0]) != lVersionNum)
            {
                throw new Exception("The value on row " + lRowNum.ToString() + " position 1 (the version number) is " + astrValues[0] + ".  The expected value is " + lVersionNum.ToString() + ".");
            }

            // ensure that the task number matches the expected value
            if (Convert.ToInt32(astrValues[1]) != lTaskNum)
            {
                throw new Exception("The value on row " + lRowNum.ToString() + " position 2 (the task number) is " + astrValues[1] + ".  The expected value is " + lTaskNum.ToString() + ".");
            }

            // ensure that the concept number matches the expected value
            if (Convert.ToInt32(astrValues[2]) != lConceptNum)
            {
                throw new Exception("The value on row " + lRowNum.ToString() + " position 3 (the concept number) is " + astrValues[2] + ".  The expected value is " + lConceptNum.ToString() + ".");
            }

            // ensure that the configuration levels are in the expected range
            int lConfigLevForcedtoOne = 1; // because config levels must be numbered starting at zero in the file, a value of 1 corresponds to the first config level (which at this point is numbered 0)
            for (int lAtt = 0; lAtt < oAttMgr.Count; lAtt++)
            {
                int lConfigLev = int.Parse(astrValues[lAtt + 3]);
                if ((lConfigLev < lConfigLevForcedtoOne) || (lConfigLev > oAttMgr[lAtt].LevelCount))
                {
                    throw new Exception("The value on row " + lRowNum.ToString() + " position " + (lAtt + 4).ToString() + " (Att " + (lAtt + 1).ToString() + ") is " + lConfigLev.ToString() + ".  The value  must be between " + lConfigLevForcedtoOne.ToString() + " and  " + oAttMgr[lAtt].LevelCount.ToString() + ".");
                }
            }
        }

        /// <summary>
        /// The layout is: int format version, int exercise, int design id, int origin, byte
        /// designer version, four shorts for the counts, one byte per cell, then a text
        /// description. Readers depend on this exact order.
        /// </summary>
        private void WriteFile(string strFile, int lExerciseNum, int lDesignId, CCVADesignFile.ENUM_DESIGN_ORIGIN enumOrigin, byte bytDesignerVersion, int lNumVersions, int lNumTasks, int lNumConceptsPerTask, int lNumAtts, int[,] aalDesign, string strDescription)
        {

            int lValue = 0;

            UTF8File.CoBinaryFile oDesignFile = new UTF8File.CoBinaryFile();

            oDesignFile.Create(strFile);

            try
            {
                oDesignFile.WriteInt(m_lCurrentVersion);  // version
                oDesignFile.WriteInt(lExerciseNum);    // exercise number
                oDesignFile.WriteInt(lDesignId);     // design id
                oDesignFile.WriteInt((int)enumOrigin);     // design origin
                oDesignFile.WriteByte(bytDesignerVersion);   // version number of the CVA designer used to create the design
                oDesignFile.WriteShort((short)lNumVersions); // number of Versions
                oDesignFile.WriteShort((short)lNumTasks);    // number of Tasks
                oDesignFile.WriteShort((short)lNumConceptsPerTask);  // number of Concepts
                oDesignFile.WriteShort((short)lNumAtts);     // number of Attributes

                // write the design
                for (int lVersion = 0; lVersion <= lNumVersions - 1; lVersion++)
                {
                    for (int lTask = 0; lTask <= lNumTasks - 1; lTask++)
                    {
                        for (int lConcept = 0; lConcept <= lNumConceptsPerTask - 1; lConcept++)
                        {
                            for (int lAtt = 0; lAtt <= lNumAtts - 1; lAtt++)
                            {
                                lValue = aalDesign[lVersion, lTask * lNumConceptsPerTask * lNumAtts + lConcept * lNumAtts + lAtt];
                                if (lValue == m_lHiddenValue)
                                {
                                    oDesignFile.WriteByte(m_bytHiddenValueInFile);
                                }
                                else
                                {
                                    // Levels are cast to a byte, so any level above 254 either
                                    // wraps or collides with the hidden marker.
                                    oDesignFile.WriteByte((byte)(lValue));
                                }
                            }
                        }
                    }
                }

                // append a description of how the design was created
                oDesignFile.WriteString(System.Environment.NewLine + "\n\nThis CVA design file was created with the following parameters:\n\n" + strDescription);
                oDesignFile.Close();
            }
            catch (Exception oException)
            {
                oDesignFile.Close();
                throw oException;
            }
        }
    }
}
