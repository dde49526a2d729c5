using System;
using System.Collections;
using System.Collections.Generic;

namespace BRASATEC.Analysis.Common
{
    /// <summary>
    /// A list of respondents filled through a writer and then read by index. Disposing it
    /// releases the respondents.
    /// </summary>
    public class RespondentList<T> : IEnumerable<T>, IDisposable
    {
        private List<T> lstItems = new List<T>();

        public int Count
        {
            get { return lstItems.Count; }
        }

        public T this[int idx]
        {
            get { return lstItems[idx]; }
        }

        /// <summary>
        /// A writer that appends to this list; respondents added through it follow those already
        /// in the list.
        /// </summary>
        public Writer GetWriter()
        {
            return new Writer(this);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return lstItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            lstItems.Clear();
        }

        public class Writer : IDisposable
        {
            private RespondentList<T> list;

            internal Writer(RespondentList<T> list)
            {
                this.list = list;
            }

            public void Add(T item)
            {
                if (list == null)
                    throw new ObjectDisposedException("RespondentList.Writer");
                list.lstItems.Add(item);
            }

            public void Dispose()
            {
                list = null;
            }
        }
    }
}
