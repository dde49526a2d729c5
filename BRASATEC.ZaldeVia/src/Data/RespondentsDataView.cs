/*
 * Holds an ordered, filtered list of respondents drawn from a respondents table and hands them out
 * as RespondentRecord objects numbered by position. SetView must run first: it stores the table,
 * compiles the filters, walks every respondent and keeps the internal numbers of those that pass.
 * It also checks each kept respondent's numbering value with CSmrtRespNumValidator until one
 * fails. The indexer and enumerator then fetch respondents by internal number and stamp them with
 * Numbering, NumberingField and a 1-based sequential number.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace BRASATEC.ZaldeVia.Data
{
    public class RespondentsDataView : IEnumerable<RespondentRecord>
    {
        /// <summary>
        /// The set backs Count and the list keeps filter order for indexing and enumeration;
        /// SetView and RemoveAt update both together.
        /// </summary>
        private readonly HashSet<long> m_includedRespondents;
        private readonly List<long> m_respondentNumbers;

        private RespondentsDataTable m_dataTable;

        public RespondentsDataView()
        {
            m_includedRespondents = new HashSet<long>();
            m_respondentNumbers = new List<long>();
        }

        public int Count
        {
            get { return m_includedRespondents.Count; }
        }

        public IReportProgress Reporter { get; set; }

        public int ColumnCount
        {
            get { return m_dataTable.ColumnCount; }
        }

        public DataColumnCollection Columns
        {
            get { return m_dataTable.Schema.Columns; }
        }

        public ERespondentNumbering.Enum Numbering { get; set; }

        public string NumberingField { get; set; }

        public bool HasUniqueNumbering { get; private set; }

        public string UniqueNumberingError { get; private set; }

        public RespondentRecord this[int index]
        {
            get
            {
                // The sequential number is index + 1, so index 0 is respondent 1. After
                // RemoveAt(0), the former index 1 becomes index 0 and is reported as 1.
                var record = m_dataTable.SelectRespondent(m_respondentNumbers[index]);
                record.SequentialRespondentNumber = index + 1;
                record.Numbering = Numbering;
                record.NumberingField = NumberingField;
                return record;
            }
        }

        public void RemoveAt(int index)
        {
            var internalRespondentNumber = m_respondentNumbers[index];
            m_respondentNumbers.RemoveAt(index);
            m_includedRespondents.Remove(internalRespondentNumber);
        }

        public void SetView(List<string> filters, RespondentsDataTable oDataTable)
        {
            CSmrtRespNumValidator oRespValidator = new CSmrtRespNumValidator();
            UniqueNumberingError = null;
            HasUniqueNumbering = true;
            m_includedRespondents.Clear();
            m_respondentNumbers.Clear();
            m_dataTable = oDataTable;

            Func<RespondentRecord, bool> filter = oDataTable.CompileFilter(filters);
            // A filter that fails to compile leaves the view empty, with Count 0 and
            // HasUniqueNumbering still true.
            if (oDataTable.HasError)
            {
                return;
            }

            var rowIndex = 0;
            string error = null;
            foreach (var respondent in m_dataTable.Respondents)
            {
                // rowIndex advances only when a Reporter is set, and it counts every table row,
                // not just those that pass the filter.
                if (Reporter != null)
                {
                    rowIndex++;
                    Reporter.SendProgress(GlobalMethods.ToPercentage(rowIndex, m_dataTable.RowCount, 100d));
                }

                if (filter(respondent))
                {
                    // The numbering mode must be set on the respondent before
                    // RespondentNumberingValueString is read below.
                    respondent.Numbering = Numbering;
                    respondent.NumberingField = NumberingField;

                    // Validation stops after the first failure, so UniqueNumberingError keeps that
                    // call's error. A new validator is created on each SetView call, so earlier
                    // views do not affect this one.
                    if (HasUniqueNumbering)
                    {
                        HasUniqueNumbering &= oRespValidator.Validate(respondent.RespondentNumberingValueString, ref error);
                        UniqueNumberingError = error;
                    }

                    m_includedRespondents.Add(respondent.InternalRespondentNumber);
                    m_respondentNumbers.Add(respondent.InternalRespondentNumber);
                }
            }
        }

        public IEnumerator<RespondentRecord> GetEnumerator()
        {
            // The same record object is yielded on every step, so callers must copy any values
            // they need before the loop advances.
            var record = new RespondentRecord(m_dataTable)
                             {
                                 Data = new string[m_dataTable.ColumnCount],
                                 Numbering = Numbering,
                                 NumberingField = NumberingField
                             };

            var sequentialRespondentNumber = 0L;
            foreach (var internalRespondentNumber in m_respondentNumbers)
            {
                m_dataTable.SelectRespondent(internalRespondentNumber, record);
                // Pre-increment makes the first yielded respondent number 1, matching the
                // indexer's index + 1.
                record.SequentialRespondentNumber = ++sequentialRespondentNumber;
                yield return record;
            }

        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
