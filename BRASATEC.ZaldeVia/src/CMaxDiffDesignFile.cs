using System;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Reads a MaxDiff exercise's design file (_MXD{exercise}_{design}.cgi). The file is laid out
    /// like the CBC design file (CCBCDesignFile): format version, exercise id, design id, origin
    /// (generated, imported or demo preview), designer version byte, then the number of versions,
    /// sets per version and items per set, and the design itself, version by version and set by
    /// set, one zero-based item index (a short) per position.
    /// </summary>
    public class CMaxDiffDesignFile
    {
        private const int CurrentVersion = 1;

        private enum ENUM_DESIGN_ORIGIN : int
        {
            DO_UNDEFINED = 0,
            DO_GENERATED = 1,
            DO_IMPORTED = 2,
            DO_DEMOPREVIEW = 3
        }

        private int[][,] m_aalDesign = new int[0][,];
        private ENUM_DESIGN_ORIGIN m_enumDesignOrigin = ENUM_DESIGN_ORIGIN.DO_UNDEFINED;

        public int ExerciseId { get; private set; }
        public int DesignId { get; private set; }
        public int DesignerVersion { get; private set; }
        public int NumVersions { get; private set; }
        public int NumSets { get; private set; }
        public int NumItemsPerSet { get; private set; }

        public bool IsGenerated()
        {
            return m_enumDesignOrigin == ENUM_DESIGN_ORIGIN.DO_GENERATED;
        }

        public bool IsDemoPreviewDesignFile(string strDesignFile)
        {
            UTF8File.CoBinaryFile oBinaryFile = new UTF8File.CoBinaryFile();
            oBinaryFile.OpenForRead(strDesignFile);
            try
            {
                ReadHeader(oBinaryFile);
                return m_enumDesignOrigin == ENUM_DESIGN_ORIGIN.DO_DEMOPREVIEW;
            }
            finally
            {
                oBinaryFile.Close();
            }
        }

        public void ReadDesignFile(string strDesignFile)
        {
            UTF8File.CoBinaryFile oBinaryFile = new UTF8File.CoBinaryFile();
            oBinaryFile.OpenForRead(strDesignFile);
            try
            {
                ReadHeader(oBinaryFile);
                NumVersions = oBinaryFile.ReadShort();
                NumSets = oBinaryFile.ReadShort();
                NumItemsPerSet = oBinaryFile.ReadShort();

                m_aalDesign = new int[NumVersions][,];
                for (int lVersion = 0; lVersion < NumVersions; lVersion++)
                {
                    m_aalDesign[lVersion] = new int[NumSets, NumItemsPerSet];
                    for (int lSet = 0; lSet < NumSets; lSet++)
                    {
                        for (int lPosition = 0; lPosition < NumItemsPerSet; lPosition++)
                        {
                            m_aalDesign[lVersion][lSet, lPosition] = oBinaryFile.ReadShort();
                        }
                    }
                }
            }
            finally
            {
                oBinaryFile.Close();
            }
        }

        private void ReadHeader(UTF8File.CoBinaryFile oBinaryFile)
        {
            int lFileVersion = oBinaryFile.ReadInt();
            if (lFileVersion != CurrentVersion)
            {
                throw new Exception("Invalid MaxDiff design file version.");
            }
            ExerciseId = oBinaryFile.ReadInt();
            DesignId = oBinaryFile.ReadInt();
            m_enumDesignOrigin = (ENUM_DESIGN_ORIGIN)oBinaryFile.ReadInt();
            DesignerVersion = oBinaryFile.ReadByte();
        }

        /// <summary>
        /// One version (index from 0) as [set, position] of zero-based item indexes.
        /// </summary>
        public int[,] GetVersion(int lVersion)
        {
            if (lVersion < 0 || lVersion >= NumVersions)
            {
                throw new Exception("Version " + (lVersion + 1) + " does not exist in the MaxDiff design file (it has " + NumVersions + " versions).");
            }
            return m_aalDesign[lVersion];
        }
    }
}
