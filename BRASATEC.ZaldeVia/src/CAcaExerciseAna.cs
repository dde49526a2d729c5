/*
 * Holds the settings for one ACA/HB analysis and stores them in two ways: as a line-by-line record
 * in a study file through Save and Load, and through .NET ISerializable. Save writes the version
 * number first, then the fields in a fixed order, then lets AcaHbSettings write its own block.
 * Load reads that version line and picks a matching reader. For versions 1 and 2 it first asks the
 * study file whether conversion may go ahead. The version 1 reader can leave placeholders in
 * RespNumVar, which ConvertPwdFieldNames later swaps for names from the study file's conversion
 * cache.
 */
using System;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CAcaExerciseAna : IExerciseAna, ICloneable<CAcaExerciseAna>, System.ICloneable, IPersistant, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Save writes this number first, and Load reads the matching case without asking to
        /// convert, so raising it needs a new reader for the new layout.
        /// </summary>
        private const int CurrentVersion = 3;

        /// <summary>
        /// This explicit implementation uses the public ExerciseId as its storage.
        /// Save, Clone and serialization use only the public one.
        /// </summary>
        int IExerciseAna.ExerciseId { get { return ExerciseId; } set { ExerciseId = value; } }

        public CAcaHbSettings AcaHbSettings { get; set; } // ACA/HB settings

        public bool CalibrateUtilities { get; set; } // calibrate the utilities?
        public int ExerciseId { get; set; } // id of exercise associated with this analysis
        public List<string> RespFilter { get; set; } // designate respondent filter
        public ERespondentNumbering.Enum RespNumbering { get; set; } // uses INTERNAL if not specified

        public string RespNumVar { get; set; } // question name of variable containing user num or password of respondent

        public bool ShowAdvanced { get; set; } // show advanced settings?
        public bool UseImpsAsConstraints { get; set; } // use importances as constraints?

        IExerciseAna IExerciseAna.Clone()
        {
            return Clone();
        }
        /// <summary>
        /// Each check replaces RespNumVar only when the cache holds the matching entry and
        /// RespNumVar still equals that entry's placeholder; otherwise RespNumVar is left as it is.
        /// The placeholders come from the version 1 reader.
        /// </summary>
        public void ConvertPwdFieldNames(CStudyFile oStudyFile)
        {
            if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_USER_NAME_NAME))
                if (this.RespNumVar == StudyConversionStrings.ASTERISK_USER_NAME)
                    this.RespNumVar = Convert.ToString(oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_USER_NAME_NAME));

            if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_PASSWORD_NAME))
                if (this.RespNumVar == StudyConversionStrings.ASTERISK_PASSWORD)
                    this.RespNumVar = Convert.ToString(oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_PASSWORD_NAME));
        }

        void IExerciseAna.Load(CStudyFile oStudyFile)
        {
            this.Load(oStudyFile);
        }
        /// <summary>
        /// Each reader must consume exactly the lines Save wrote for its version, because
        /// AcaHbSettings.Load reads on from the same stream position.
        /// </summary>
        public void Load(CStudyFile oStudyFile) // read variables from study file
        {
            int version = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> readStudyFile;
            bool convert = true;
            switch (version)
            {
                case 3:
                    readStudyFile = this.ReadStudyFileCurrentVersion;
                    convert = false; // current version doesn't need conversion
                    break;
                case 2:
                    readStudyFile = this.ReadStudyFileVersion2;
                    break;
                case 1:
                    readStudyFile = this.ReadStudyFileVersion1;
                    break;
                default:
                    // Any other version, including one above CurrentVersion, throws and reports
                    // the stream's current line.
                    throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // For an older version, a refusal from ShouldConvert throws before any field is read,
            // so this object keeps its previous values.
            if (convert && !oStudyFile.ShouldConvert())
                throw new StudyConversionCancelException("The study load has been canceled.");

            readStudyFile(oStudyFile);
        }

        void IExerciseAna.Save(CStudyFile oStudyFile)
        {
            this.Save(oStudyFile);
        }
        /// <summary>
        /// The order of these writes is the file format, and ReadStudyFileCurrentVersion reads the
        /// fields back in the same order.
        /// </summary>
        public void Save(CStudyFile oStudyFile) // write variables to study file
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(ExerciseId);
            oStudyFile.Stream.WriteLine(CalibrateUtilities);
            oStudyFile.Stream.WriteLine(UseImpsAsConstraints);
            // The enum is written as its numeric text, and Enum.Parse accepts that numeric string
            // when the file is read back.
            oStudyFile.Stream.WriteLine((int)RespNumbering);
            oStudyFile.Stream.WriteLine(RespNumVar);
            oStudyFile.Stream.WriteLine(ShowAdvanced);
            oStudyFile.Stream.WriteLineList(RespFilter);

            // AcaHbSettings appends its own lines after the filter list, so it must not be null
            // here.
            AcaHbSettings.Save(oStudyFile);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            this.ExerciseId = oStudyFile.Stream.ReadLineInt32();
            this.CalibrateUtilities = oStudyFile.Stream.ReadLineBoolean();
            this.UseImpsAsConstraints = oStudyFile.Stream.ReadLineBoolean();
            this.RespNumbering = (ERespondentNumbering.Enum)Enum.Parse(typeof(ERespondentNumbering.Enum), oStudyFile.Stream.ReadLine());
            this.RespNumVar = oStudyFile.Stream.ReadLine();
            this.ShowAdvanced = oStudyFile.Stream.ReadLineBoolean();
            this.RespFilter = oStudyFile.Stream.ReadLineList();

            this.AcaHbSettings.Load(oStudyFile);
        }

        /// <summary>
        /// Version 2 has the current layout except that the filter is stored only as a count line.
        /// That count is read so the stream stays aligned, and RespFilter keeps its existing value,
        /// which is the constructor's empty list.
        /// </summary>
        private void ReadStudyFileVersion2(CStudyFile oStudyFile)
        {
            this.ExerciseId = oStudyFile.Stream.ReadLineInt32();
            this.CalibrateUtilities = oStudyFile.Stream.ReadLineBoolean();
            this.UseImpsAsConstraints = oStudyFile.Stream.ReadLineBoolean();
            this.RespNumbering = (ERespondentNumbering.Enum)Enum.Parse(typeof(ERespondentNumbering.Enum), oStudyFile.Stream.ReadLine());
            this.RespNumVar = oStudyFile.Stream.ReadLine();
            this.ShowAdvanced = oStudyFile.Stream.ReadLineBoolean();
            int respFilterCount = oStudyFile.Stream.ReadLineInt32(); // ignored since it's zero

            this.AcaHbSettings.Load(oStudyFile);
        }

        /// <summary>
        /// Version 1 can hold two retired numbering values. Both map to OTHER and put a placeholder
        /// into RespNumVar for ConvertPwdFieldNames to resolve.
        /// </summary>
        private void ReadStudyFileVersion1(CStudyFile oStudyFile)
        {
            this.ExerciseId = oStudyFile.Stream.ReadLineInt32();
            this.CalibrateUtilities = oStudyFile.Stream.ReadLineBoolean();
            this.UseImpsAsConstraints = oStudyFile.Stream.ReadLineBoolean();
            this.RespNumbering = (ERespondentNumbering.Enum)Enum.Parse(typeof(ERespondentNumbering.Enum), oStudyFile.Stream.ReadLine());
            switch (this.RespNumbering)
            {
                // Example: a stored NOT_USED1 becomes OTHER with the user-name placeholder. The
                // variable line that follows is still read so that ShowAdvanced gets the right
                // line.
                case ERespondentNumbering.Enum.NOT_USED1:
                    this.RespNumbering = ERespondentNumbering.Enum.OTHER;
                    oStudyFile.Stream.ReadLine(); // ignored since NOT_USED1
                    this.RespNumVar = StudyConversionStrings.ASTERISK_USER_NAME;
                    break;
                case ERespondentNumbering.Enum.NOT_USED2:
                    this.RespNumbering = ERespondentNumbering.Enum.OTHER;
                    oStudyFile.Stream.ReadLine(); // ignored since NOT_USED2
                    this.RespNumVar = StudyConversionStrings.ASTERISK_PASSWORD;
                    break;
                default: // passes valid RespNumbering values
                    this.RespNumVar = oStudyFile.Stream.ReadLine();
                    break;
            }
            this.ShowAdvanced = oStudyFile.Stream.ReadLineBoolean();
            int respFilterCount = oStudyFile.Stream.ReadLineInt32(); // ignored since it's zero

            this.AcaHbSettings.Load(oStudyFile);
        }

        /// <summary>
        /// AcaHbSettings and RespFilter go through their own Clone methods, and every other member
        /// is assigned directly. If either of those two is null, this throws.
        /// </summary>
        public CAcaExerciseAna Clone()
        {
            return new CAcaExerciseAna
            {
                AcaHbSettings = this.AcaHbSettings.Clone(),
                CalibrateUtilities = this.CalibrateUtilities,
                ExerciseId = this.ExerciseId,
                RespFilter = this.RespFilter.Clone(),
                RespNumbering = this.RespNumbering,
                RespNumVar = this.RespNumVar,
                ShowAdvanced = this.ShowAdvanced,
                UseImpsAsConstraints = this.UseImpsAsConstraints
            };
        }

        Object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// These defaults stay only where Load does not overwrite them; for example, RespFilter
        /// remains an empty list after loading a version 1 or version 2 file.
        /// </summary>
        public CAcaExerciseAna()
        {
            CalibrateUtilities = false;
            ShowAdvanced = false;
            UseImpsAsConstraints = true;
            RespFilter = new List<string>();
            RespNumbering = ERespondentNumbering.Enum.INTERNAL;
            ExerciseId = 0;
            AcaHbSettings = new CAcaHbSettings();
            RespNumVar = ""; // password
        }

        /// <summary>
        /// Reads the same eight keys that GetObjectData writes, so renaming a key on one side
        /// requires the same change on the other.
        /// </summary>
        public CAcaExerciseAna(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            CalibrateUtilities = info.GetBoolean("CalibrateUtilities");
            ShowAdvanced = info.GetBoolean("ShowAdvanced");
            UseImpsAsConstraints = info.GetBoolean("UseImpsAsConstraints");
            RespFilter = (List<string>)info.GetValue("RespFilter", typeof(List<string>));
            RespNumbering = (ERespondentNumbering.Enum)info.GetValue("RespNumbering", typeof(ERespondentNumbering.Enum));
            ExerciseId = info.GetInt32("ExerciseId");
            AcaHbSettings = (CAcaHbSettings)info.GetValue("AcaHbSettings", typeof(CAcaHbSettings));
            RespNumVar = info.GetString("RespNumVar");
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("CalibrateUtilities", CalibrateUtilities);
            info.AddValue("ShowAdvanced", ShowAdvanced);
            info.AddValue("UseImpsAsConstraints", UseImpsAsConstraints);
            info.AddValue("RespFilter", RespFilter);
            info.AddValue("RespNumbering", RespNumbering);
            info.AddValue("ExerciseId", ExerciseId);
            info.AddValue("AcaHbSettings", AcaHbSettings);
            info.AddValue("RespNumVar", RespNumVar);
        }
    }
}
