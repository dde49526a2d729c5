/*
 * Holds a pair of question names plus, for each slot, the name it held before its question was
 * deleted, and keeps them current when questions are renamed or deleted. Load and Save use a
 * version line followed by the four strings in a fixed order, so the two must change together.
 * HandleActionMessage dispatches rename and delete events to the private handlers and ignores
 * every other message.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace BRASATEC.ZaldeVia
{
	public class CRandomSequence
	{
		#region -- Persistence --

		const int m_lCurrentVersion = 1;

		/// <summary>
		/// Only version 1 is accepted; any other value throws with the stream's current line before
		/// any field is read.
		/// </summary>
		public void Load(CStudyFile oStudyFile) {
			int lVersion = oStudyFile.Stream.ReadLineInt32();
			Action<CStudyFile> oReadStudyFileVersion = null;
			bool bConvert = true;
			if(lVersion == m_lCurrentVersion) {
				oReadStudyFileVersion = new Action<CStudyFile>(ReadStudyFileCurrentVersion);
				bConvert = false;
			}
			else {
				throw new Exception(String.Format("Invalid study file version on line {0}.",oStudyFile.Stream.Line));
			}
			if(bConvert == true && !oStudyFile.ShouldConvert()) {
				throw new StudyConversionCancelException("The study load has been canceled.");
			}
			oReadStudyFileVersion(oStudyFile);
		}

		/// <summary>
		/// The order here (Question1, Question2, PreviousQuestion1, PreviousQuestion2) must stay
		/// identical to ReadStudyFileCurrentVersion.
		/// </summary>
		public void Save(CStudyFile oStudyFile) {
			oStudyFile.Stream.WriteLine(m_lCurrentVersion);
			oStudyFile.Stream.WriteLine(Question1);
			oStudyFile.Stream.WriteLine(Question2);
			oStudyFile.Stream.WriteLine(PreviousQuestion1);
			oStudyFile.Stream.WriteLine(PreviousQuestion2);
		}

		void ReadStudyFileCurrentVersion(CStudyFile oStudyFile) {
			Question1=oStudyFile.Stream.ReadLine();
			Question2=oStudyFile.Stream.ReadLine();
			PreviousQuestion1=oStudyFile.Stream.ReadLine();
			PreviousQuestion2=oStudyFile.Stream.ReadLine();
		}

		#endregion -- Persistence --

		#region -- Properties --
		public string PreviousQuestion1 {
			get; set;
		}
		public string PreviousQuestion2 {
			get; set;
		}
		public string Question1 {
			get; set;
		}
		public string Question2 {
			get; set;
		}
		#endregion -- Properties --

		public CRandomSequence Clone() {
			return new CRandomSequence {
				PreviousQuestion1 = PreviousQuestion1,
				PreviousQuestion2 = PreviousQuestion2,
				Question1 = Question1,
				Question2 = Question2
			};
		}

		public void HandleActionMessage(EEventMessage.Enum enumMsg,object[] varArgs) {
			switch(enumMsg) {
				case EEventMessage.Enum.RENAME_QUESTION:
					HandleRenameQuestion(Convert.ToString(varArgs[0]),Convert.ToString(varArgs[1]));
					break;
				case EEventMessage.Enum.DELETE_QUESTIONS:
					HandleDeleteQuestions((ArrayList)varArgs[0]);
					break;
			}
		}

		/// <summary>
		/// Only the two current slots count and previous names are ignored; a null slot does not
		/// count as empty.
		/// </summary>
		public bool IsEmpty() {
			return Question1 == "" && Question2 == "";
		}

		/// <summary>
		/// Previous names move with their slots, so each stays paired with the question that slot
		/// once held.
		/// </summary>
		public void Swap() {
			string s;

			s = Question1;
			Question1 = Question2;
			Question2 = s;

			s = PreviousQuestion1;
			PreviousQuestion1 = PreviousQuestion2;
			PreviousQuestion2 = s;
		}

		/// <summary>
		/// The list is read as pairs, taking only odd positions as question names; e.g. [a, "Q7",
		/// b, "Q9"] checks "Q7" and "Q9". A match keeps the name in the slot's previous field and
		/// blanks the slot. Matching here is exact and case-sensitive.
		/// </summary>
		void HandleDeleteQuestions(ArrayList colQuestTypeName) {
			for(int i = 0; i < colQuestTypeName.Count; i += 2) {
				string strQuestion=Convert.ToString(colQuestTypeName[(i + 1)]);
				if(strQuestion == Question1) {
					PreviousQuestion1 = Question1;
					Question1 = "";
				}
				if(strQuestion == Question2) {
					PreviousQuestion2 = Question2;
					Question2 = "";
				}
			}
		}

		/// <summary>
		/// Matching ignores case, so renaming "q1" also updates a slot holding "Q1"; previous names
		/// are left as they are.
		/// </summary>
		void HandleRenameQuestion(string strOldQuestionName,string strNewQuestionName) {
			if(String.Compare(strOldQuestionName,Question1,StringComparison.OrdinalIgnoreCase) == 0) {
				Question1 = strNewQuestionName;
			}
			if(String.Compare(strOldQuestionName,Question2,StringComparison.OrdinalIgnoreCase) == 0) {
				Question2 = strNewQuestionName;
			}
		}

		/// <summary>
		/// Empty strings rather than null, so a new sequence passes IsEmpty and Save writes blank
		/// lines.
		/// </summary>
		public CRandomSequence() {
			PreviousQuestion1 = "";
			PreviousQuestion2 = "";
			Question1 = "";
			Question2 = "";
		}
	}
}
