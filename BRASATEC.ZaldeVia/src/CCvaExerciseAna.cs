using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Settings of one CVA analysis (OLS or monotone regression), held like CAcaExerciseAna: the respondent
    /// numbering, the respondent filter, the tasks left out, the recoding of the ratings, the utility
    /// constraints (from the study's a priori orders or the user's own) and the rating scale. They are written
    /// to the study file as versioned text lines and through ISerializable.
    /// </summary>
    [Serializable]
    public class CCvaExerciseAna : IExerciseAna, ICloneable<CCvaExerciseAna>, ICloneable, IPersistant, ISerializable
    {
        private const int CurrentVersion = 1;

        public int ExerciseId { get; set; }

        public ERespondentNumbering.Enum RespNumbering { get; set; }

        /// <summary>The field holding the respondent number when RespNumbering is OTHER.</summary>
        public string RespNumVar { get; set; }

        public List<string> RespFilter { get; set; }

        /// <summary>Zero-based indexes of the tasks the analysis leaves out.</summary>
        public CLongArray TasksNotIncluded { get; set; }

        public EResponseCoding.Enum ResponseCoding { get; set; }

        /// <summary>True: constrain the attributes that have an a priori order in the study; false: use Constraints.</summary>
        public bool ConstraintsFromStudy { get; set; }

        /// <summary>The user's constraints: (attribute) or (attribute, preferred level, other level), zero-based.</summary>
        public CTupleArray Constraints { get; set; }

        public double ScaleMin { get; set; }

        public double ScaleMax { get; set; }

        public bool ShowAdvanced { get; set; }

        /// <summary>
        /// New analyses use internal numbering, all tasks, no recoding and the study's constraints.
        /// </summary>
        public CCvaExerciseAna()
        {
            ExerciseId = 0;
            RespNumbering = ERespondentNumbering.Enum.INTERNAL;
            RespNumVar = "";
            RespFilter = new List<string>();
            TasksNotIncluded = new CLongArray();
            ResponseCoding = EResponseCoding.Enum.NONE;
            ConstraintsFromStudy = true;
            Constraints = new CTupleArray();
            ScaleMin = 0.0;
            ScaleMax = 0.0;
            ShowAdvanced = false;
        }

        public CCvaExerciseAna(SerializationInfo info, StreamingContext context)
        {
            ExerciseId = info.GetInt32("ExerciseId");
            RespNumbering = (ERespondentNumbering.Enum)info.GetValue("RespNumbering", typeof(ERespondentNumbering.Enum));
            RespNumVar = info.GetString("RespNumVar");
            RespFilter = (List<string>)info.GetValue("RespFilter", typeof(List<string>));
            TasksNotIncluded = (CLongArray)info.GetValue("TasksNotIncluded", typeof(CLongArray));
            ResponseCoding = (EResponseCoding.Enum)info.GetValue("ResponseCoding", typeof(EResponseCoding.Enum));
            ConstraintsFromStudy = info.GetBoolean("ConstraintsFromStudy");
            Constraints = (CTupleArray)info.GetValue("Constraints", typeof(CTupleArray));
            ScaleMin = info.GetDouble("ScaleMin");
            ScaleMax = info.GetDouble("ScaleMax");
            ShowAdvanced = info.GetBoolean("ShowAdvanced");
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("ExerciseId", ExerciseId);
            info.AddValue("RespNumbering", RespNumbering);
            info.AddValue("RespNumVar", RespNumVar);
            info.AddValue("RespFilter", RespFilter);
            info.AddValue("TasksNotIncluded", TasksNotIncluded);
            info.AddValue("ResponseCoding", ResponseCoding);
            info.AddValue("ConstraintsFromStudy", ConstraintsFromStudy);
            info.AddValue("Constraints", Constraints);
            info.AddValue("ScaleMin", ScaleMin);
            info.AddValue("ScaleMax", ScaleMax);
            info.AddValue("ShowAdvanced", ShowAdvanced);
        }

        /// <summary>
        /// The zero-based indexes, below lNumTasks, of the tasks the analysis uses.
        /// </summary>
        public CLongArray GetTasksIncluded(int lNumTasks)
        {
            var oIncluded = new CLongArray();
            for (int i = 0; i < lNumTasks; i++)
            {
                if (!TasksNotIncluded.Exists(i))
                {
                    oIncluded.Add(i);
                }
            }
            return oIncluded;
        }

        /// <summary>
        /// Replaces a user-name or password placeholder in RespNumVar with the field name the conversion found.
        /// </summary>
        public void ConvertPwdFieldNames(CStudyFile oStudyFile)
        {
            if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_USER_NAME_NAME) && RespNumVar == StudyConversionStrings.ASTERISK_USER_NAME)
            {
                RespNumVar = Convert.ToString(oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_USER_NAME_NAME));
            }

            if (oStudyFile.GetConversionCacheExists(StudyConversionStrings.STR_CCK_PASSWORD_NAME) && RespNumVar == StudyConversionStrings.ASTERISK_PASSWORD)
            {
                RespNumVar = Convert.ToString(oStudyFile.GetConversionCacheItem(StudyConversionStrings.STR_CCK_PASSWORD_NAME));
            }
        }

        public void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            if (lVersion != CurrentVersion)
            {
                throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            ExerciseId = oStudyFile.Stream.ReadLineInt32();
            RespNumbering = (ERespondentNumbering.Enum)oStudyFile.Stream.ReadLineInt32();
            RespNumVar = oStudyFile.Stream.ReadLine();
            RespFilter = oStudyFile.Stream.ReadLineList();
            TasksNotIncluded.Load(oStudyFile);
            ResponseCoding = (EResponseCoding.Enum)oStudyFile.Stream.ReadLineInt32();
            ConstraintsFromStudy = oStudyFile.Stream.ReadLineBoolean();
            Constraints.Load(oStudyFile);
            ScaleMin = oStudyFile.Stream.ReadLineDouble();
            ScaleMax = oStudyFile.Stream.ReadLineDouble();
            ShowAdvanced = oStudyFile.Stream.ReadLineBoolean();
        }

        /// <summary>
        /// Writes the lines in the order Load reads them.
        /// </summary>
        public void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(CurrentVersion);
            oStudyFile.Stream.WriteLine(ExerciseId);
            oStudyFile.Stream.WriteLine((int)RespNumbering);
            oStudyFile.Stream.WriteLine(RespNumVar);
            oStudyFile.Stream.WriteLineList(RespFilter);
            TasksNotIncluded.Save(oStudyFile);
            oStudyFile.Stream.WriteLine((int)ResponseCoding);
            oStudyFile.Stream.WriteLine(ConstraintsFromStudy);
            Constraints.Save(oStudyFile);
            oStudyFile.Stream.WriteLine(ScaleMin);
            oStudyFile.Stream.WriteLine(ScaleMax);
            oStudyFile.Stream.WriteLine(ShowAdvanced);
        }

        public CCvaExerciseAna Clone()
        {
            return new CCvaExerciseAna
            {
                ExerciseId = ExerciseId,
                RespNumbering = RespNumbering,
                RespNumVar = RespNumVar,
                RespFilter = new List<string>(RespFilter),
                TasksNotIncluded = TasksNotIncluded.Clone(),
                ResponseCoding = ResponseCoding,
                ConstraintsFromStudy = ConstraintsFromStudy,
                Constraints = Constraints.Clone(),
                ScaleMin = ScaleMin,
                ScaleMax = ScaleMax,
                ShowAdvanced = ShowAdvanced
            };
        }

        IExerciseAna IExerciseAna.Clone()
        {
            return Clone();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
