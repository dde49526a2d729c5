/*
 * Owns an ordered list of question-pair sequences. Save writes a version line, a count and then
 * each sequence's own record, and Load rebuilds the list in that same order. Action messages go to
 * every sequence, and after a question delete any sequence left with both slots empty is dropped
 * when RemoveEmptyOnDeleteQuestions is set. The other methods edit the list by index.
 */
using System;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
	public class CRandomSequenceArray : IPersistant
	{
		#region -- Persistence --

		const int CurrentVersion = 1;

		/// <summary>
		/// Only version 1 is read; any other value throws with the current line number.
		/// </summary>
		public void Load(CStudyFile oStudyFile) {
			int version = oStudyFile.Stream.ReadLineInt32();
			Action<CStudyFile> oReadStudyFileVersion = null;
			bool bConvert = true;
			if(version == CurrentVersion) {
				oReadStudyFileVersion = ReadStudyFileCurrentVersion;
				bConvert = false;
			}
			else {
				throw new Exception(String.Format("Invalid study file version on line {0}.",oStudyFile.Stream.Line));
			}
			if(bConvert && !oStudyFile.ShouldConvert()) {
				throw new StudyConversionCancelException("The study load has been canceled.");
			}
			oReadStudyFileVersion(oStudyFile);
		}

		public void Save(CStudyFile oStudyFile) {
			oStudyFile.Stream.WriteLine(CurrentVersion);
			oStudyFile.Stream.WriteLine(m_aoRandomSequences.Count);
			foreach(var oRandomSequence in m_aoRandomSequences) {
				oRandomSequence.Save(oStudyFile);
			}
		}

		/// <summary>
		/// Replaces the current list outright; RemoveEmptyOnDeleteQuestions keeps whatever value it
		/// had.
		/// </summary>
		void ReadStudyFileCurrentVersion(CStudyFile oStudyFile) {
			int lCount = oStudyFile.Stream.ReadLineInt32();
			m_aoRandomSequences = new List<CRandomSequence>();
			for(int i = 0; i < lCount; i++) {
				CRandomSequence oRandomSequence = new CRandomSequence();
				oRandomSequence.Load(oStudyFile);
				m_aoRandomSequences.Add(oRandomSequence);
			}
		}

		#endregion -- Persistence --


		#region -- Properties --

		/// <summary>
		/// Read only inside this class, by HandleActionMessage and Clone; the constructor defaults
		/// it to true.
		/// </summary>
		public bool RemoveEmptyOnDeleteQuestions { private get; set; }

		public int Count {
			get { return m_aoRandomSequences.Count; }
		}

		#endregion -- Properties --


		#region -- Methods --

		public void Add(CRandomSequence oRandomSequence) {
			m_aoRandomSequences.Add(oRandomSequence);
		}

		/// <summary>
		/// The added entries are the same objects held by oArray, so later edits through either
		/// array affect both.
		/// </summary>
		public void Append(CRandomSequenceArray oArray) {
			m_aoRandomSequences.AddRange(oArray.m_aoRandomSequences);
		}

		/// <summary>
		/// Each sequence is cloned, so the copy can be edited without touching this array.
		/// </summary>
		public CRandomSequenceArray Clone() {
			CRandomSequenceArray oArray=new CRandomSequenceArray();
			for(int i = 0; i < Count; i++) {
				oArray.Add(m_aoRandomSequences[i].Clone());
			}
			oArray.RemoveEmptyOnDeleteQuestions = RemoveEmptyOnDeleteQuestions;
			return oArray;
		}

		public void HandleActionMessage(EEventMessage.Enum enumMsg,object[] varArgs) {
			// Walks from last to first so Remove(i) shifts only entries already visited; e.g. with
			// three entries, removing index 1 moves only the former index 2.
			for(int i = Count-1; i >= 0; i--) {
				m_aoRandomSequences[i].HandleActionMessage(enumMsg,varArgs);
				if(enumMsg == EEventMessage.Enum.DELETE_QUESTIONS) {
					if(RemoveEmptyOnDeleteQuestions && m_aoRandomSequences[i].IsEmpty()) {
						Remove(i);
					}
				}
			}
		}

		public void Insert(CRandomSequence oRandomSequence,int lIndex) {
			m_aoRandomSequences.Insert(lIndex,oRandomSequence);
		}

		public void MoveDown(int lIndex) { m_aoRandomSequences.MoveDown(lIndex); }
		public void MoveUp(int lIndex) { m_aoRandomSequences.MoveUp(lIndex); }

		public void Remove(int lIndex) {
			m_aoRandomSequences.RemoveAt(lIndex);
		}

		public void RemoveAll() {
			m_aoRandomSequences = new List<CRandomSequence>();
		}

		/// <summary>
		/// Uses the same emptiness test as CRandomSequence.IsEmpty and walks backward for the same
		/// reason as HandleActionMessage.
		/// </summary>
		public void RemoveEmpty() {
			for(int i = Count-1; i >= 0; i--) {
				if(m_aoRandomSequences[i].Question1 == "" && m_aoRandomSequences[i].Question2 == "") {
					Remove(i);
				}
			}
		}

		/// <summary>
		/// A size of 0 clears the list. Otherwise, when bAllocate is set, empty sequences are
		/// appended up to lSize; e.g. Count 2 and lSize 5 adds three. A smaller nonzero lSize, or
		/// bAllocate false, leaves the list unchanged.
		/// </summary>
		public void SetSize(int lSize,bool bAllocate) {
			if(lSize == 0) {
				RemoveAll();
			}
			else {
				if(bAllocate) {
					for(int i = Count; i < lSize; i++) {
						m_aoRandomSequences.Add(new CRandomSequence());
					}
				}
			}
		}

		#endregion -- Methods --


		#region -- Indexer --

		public CRandomSequence this[int lIndex] {
			get { return m_aoRandomSequences[lIndex]; }
			set { m_aoRandomSequences[lIndex] = value; }
		}

		#endregion -- Indexer --


		#region -- CTOR --

		public CRandomSequenceArray() {
			RemoveEmptyOnDeleteQuestions = true;
			m_aoRandomSequences = new List<CRandomSequence>();
		}

		#endregion -- CTOR --


		#region -- Data --
		/// <summary>
		/// Assigned only by the constructor, the load path and RemoveAll, and always to a new list.
		/// </summary>
		List<CRandomSequence> m_aoRandomSequences;
		#endregion -- Data --
	}
}
