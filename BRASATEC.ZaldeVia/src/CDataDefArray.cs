/*
 * Holds an ordered list of data field definitions and acts on them as one owner. It builds a
 * questionnaire list, loads every field's upload symbols with cancel support, and finds a field's
 * export symbol or value labels by name. In the study file the list is a version line, a count,
 * and for each field a def-type code followed by that field's own record. Load reads the code to
 * pick CDataDef or CPasswordDef and set the def type before the field reads its record. Clone
 * copies every element.
 */
namespace BRASATEC.ZaldeVia
{
    using BRASATEC;
    using BRASATEC.Application;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    [Serializable]
    public class CDataDefArray : StorableModel<CDataDefArray>, IEnumerable<IDataDef>, IEnumerable, IDataOwner, ISerializable, IDisposable
    {
        /// <summary>
        /// The only version Load accepts; the literal 1 that Save writes equals this value.
        /// </summary>
        private const int CurrentVersion = 1;
        /// <summary>
        /// Field definitions in the order they are saved, exported and listed.
        /// </summary>
        private List<IDataDef> m_aoDataDefs;

        /// <summary>
        /// Returns null for an empty collection, otherwise a list holding each field's
        /// questionnaire object in order.
        /// </summary>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {
            if (m_aoDataDefs.Count == 0)
                return null;

            CQstItemList oItems = new CQstItemList();

            foreach (var v in m_aoDataDefs)
                oItems.AddItem(v.GetQstObject(oSymbolTables));

            return oItems;
        }

        /// <summary>
        /// The callback must also be an IProgressMeter. Cancellation is checked before each field,
        /// so on cancel the table keeps the symbols of the fields already processed and the rest
        /// are skipped.
        /// </summary>
        public void LoadUploadSymbols(IList<CUploadSymbol> oSymbolTable, IReportProgress oCallback, ESymbolUse.Enum enumType)
        {
            IProgressMeter oProgress = (IProgressMeter)oCallback;
            foreach (IDataDef iData in m_aoDataDefs)
            {
                if (oProgress.CheckForCancel()) return;
                oCallback.SendMessage("Loading upload symbol " + iData.Name);                
                iData.LoadUploadSymbols(oSymbolTable, oCallback, enumType);
            }
        }

        /// <summary>
        /// Only the current version is accepted and any other throws with the line number, so the
        /// conversion prompt is never reached.
        /// </summary>
        public override void Load(CStudyFile oStudyFile)
        {
            int lVersion = oStudyFile.Stream.ReadLineInt32();
            Action<CStudyFile> oReadFunction;
            bool boTestForConvert = true;
            switch (lVersion)
            {
                case CurrentVersion:
                    oReadFunction = ReadStudyFileCurrentVersion;
                    boTestForConvert = false;
                    break;
                default:
                    throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }
            if (boTestForConvert && (!oStudyFile.ShouldConvert()))
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }
            oReadFunction(oStudyFile);
        }

        public override void Save(CStudyFile oStudyFile)
        {
            oStudyFile.Stream.WriteLine(1.ToString());  //current version
            oStudyFile.Stream.WriteLine(m_aoDataDefs.Count.ToString());
            foreach (IDataDef v in m_aoDataDefs)
            {                
                oStudyFile.Stream.WriteLine((int)v.DataDefType);
                v.Save(oStudyFile);
            }
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("m_aoDataDefs", m_aoDataDefs);
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            int lCount = oStudyFile.Stream.ReadLineInt32();
            // The list is filled with nulls up front so each slot can be assigned by index; a
            // count of zero or less gives an empty list and the loop does not run.
            m_aoDataDefs = lCount > 0 ? new List<IDataDef>(new IDataDef[lCount]) : new List<IDataDef>();
            for (int lIndex = 0; lIndex < lCount; lIndex++)
            {
                // The type code picks the class and, for CDataDef, sets DataDefType, since its own
                // record does not hold it; an unknown code throws with the line number.
                switch ((EDataDefType.Enum)oStudyFile.Stream.ReadLineInt32())
                {
                    case EDataDefType.Enum.PASS_IN:
                        m_aoDataDefs[lIndex] = new CDataDef { DataDefType = EDataDefType.Enum.PASS_IN };
                        break;
                    case EDataDefType.Enum.PASSWORD:
                        m_aoDataDefs[lIndex] = new CPasswordDef();
                        break;
                    case EDataDefType.Enum.MERGED:
                        m_aoDataDefs[lIndex] = new CDataDef { DataDefType = EDataDefType.Enum.MERGED };
                        break;
                    default:
                        throw new Exception(String.Format("Invalid study data on line {0}.", oStudyFile.Stream.Line));
                }
                // The chosen field then reads its own versioned record from the stream.
                m_aoDataDefs[lIndex].Load(oStudyFile);
            }
        }

        public int Count
        {
            get { return m_aoDataDefs.Count; }
        }

        public IDataDef this[int lIndex]
        {
            get { return m_aoDataDefs[lIndex]; }
            set { m_aoDataDefs[lIndex] = value; }
        }

        public void Add(IDataDef oDataDef)
        {
            m_aoDataDefs.Add(oDataDef);
        }

        /// <summary>
        /// Each element is cloned through IDataDef.Clone, so the copy shares no definitions with
        /// this collection.
        /// </summary>
        public override CDataDefArray Clone()
        {
            CDataDefArray oCopy = new CDataDefArray();
            foreach (IDataDef v in m_aoDataDefs)
                oCopy.Add(v.Clone());
            return oCopy;
        }

        public List<string> GetNames()
        {
            return m_aoDataDefs.Select(d => d.Name).ToList();
        }

        public List<int> GetDataTypes()
        {
            return m_aoDataDefs.Select(d => (int)d.DataType).ToList();
        }

        public void Insert(IDataDef oDataDef, int lIndex)
        {
            m_aoDataDefs.Insert(lIndex, oDataDef);
        }

        public void MoveUp(int lIndex)
        {
            m_aoDataDefs.MoveUp(lIndex);
        }

        public void MoveDown(int lIndex)
        {
            m_aoDataDefs.MoveDown(lIndex);
        }

        public void Remove(int lIndex)
        {
            m_aoDataDefs.RemoveAt(lIndex);
        }

        /// <summary>
        /// Replaces the list instead of clearing it, so an enumeration already running over the old
        /// list is not disturbed.
        /// </summary>
        public void RemoveAll()
        {
            m_aoDataDefs = new List<IDataDef>();
        }

        #region IEnumerable Members

        public IEnumerator<IDataDef> GetEnumerator()
        {
            return m_aoDataDefs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        public CDataDefArray()
        {
            m_aoDataDefs = new List<IDataDef>();
        }

        public CDataDefArray(SerializationInfo info, StreamingContext context)
        {
            m_aoDataDefs = (List<IDataDef>)info.GetValue("m_aoDataDefs", typeof(List<IDataDef>));
        }

        /// <summary>
        /// Only empties the collection; the definitions themselves are not disposed.
        /// </summary>
        public void Dispose()
        {
            RemoveAll();
        }

        #region IDataOwner Members

        /// <summary>
        /// The definitions of one array are all of one kind (pass-in, merged or password fields),
        /// so the first one gives the category; an empty array has none.
        /// </summary>
        public EDataCategory.Enum Category
        {
            get { return m_aoDataDefs.Count > 0 ? m_aoDataDefs[0].Category : EDataCategory.Enum.UNDEFINED; }
        }

        /// <summary>
        /// Uses the value labels of the first field whose name matches exactly, or null when none
        /// matches.
        /// </summary>
        public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
        {
            return m_aoDataDefs
                .Where(dd => dd.Name.Equals(strExportName))
                .Select(dd => dd.GetValueLabels(strExportName))
                .FirstOrDefault();
        }

        /// <summary>
        /// Names match exactly and case-sensitively, and only the first matching field is asked,
        /// lazily. If that field returns null, the result is null even when a later field has the
        /// same name; no match also gives null.
        /// </summary>
        public CExportSymbol GetExportSymbol(string strExportName, ICreateExportSymbols oProfile, CRecodeMap oRecodeMap)
        {
            return m_aoDataDefs
                .Where(dd => dd.Name.Equals(strExportName))
                .Select(dd => dd.GetExportSymbol(strExportName, oProfile, oRecodeMap))
                .FirstOrDefault();
        }
        
        #endregion
    }
}
