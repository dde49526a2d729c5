using System;
using System.Collections;
using System.Collections.Generic;

namespace BRASATEC.Data.Conjoint
{
    /// <summary>
    /// The respondents one estimation pass reads, filled through a writer and then read by index.
    /// Disposing the list releases the respondents it holds.
    /// </summary>
    public class RespondentList<T> : IEnumerable<T>, IDisposable where T : class
    {
        private List<T> m_lstRespondents = new List<T>();

        /// <summary>
        /// Adds respondents to the list until it is disposed.
        /// </summary>
        public class Writer : IDisposable
        {
            private RespondentList<T> m_oList;

            internal Writer(RespondentList<T> list)
            {
                m_oList = list;
            }

            public void Add(T respondent)
            {
                if (m_oList == null)
                    throw new ObjectDisposedException("RespondentList.Writer");
                m_oList.m_lstRespondents.Add(respondent);
            }

            public void Dispose()
            {
                m_oList = null;
            }
        }

        public int Count
        {
            get { return m_lstRespondents.Count; }
        }

        public T this[int index]
        {
            get { return m_lstRespondents[index]; }
        }

        public Writer GetWriter()
        {
            if (m_lstRespondents == null)
                throw new ObjectDisposedException("RespondentList");
            return new Writer(this);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return m_lstRespondents.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            if (m_lstRespondents != null)
            {
                m_lstRespondents.Clear();
                m_lstRespondents = null;
            }
        }
    }
}
