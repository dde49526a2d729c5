/*
 * Wraps caller-supplied delegates as one struct that can serve as both an ordering comparer and an
 * equality comparer for collections.
 */
namespace BRASATEC.ZaldeVia {
    using System;
    using System.Collections.Generic;

    // A somewhat hacky implement of IComparer<T> and IEqualityComparer<T>.
    internal struct GenericComparer<T> : System.Collections.Generic.IComparer<T>, System.Collections.Generic.IEqualityComparer<T> {

        readonly Comparison<T> m_comparison;
        readonly Func<T, T, bool> m_equals;
        readonly Func<T, int> m_hashcode;

        public GenericComparer(Comparison<T> c) {
            m_comparison = c;
            m_equals = null;
            m_hashcode = null;
        }

        public GenericComparer(Func<T, T, bool> equals, Func<T, int> hashcode) {
            m_comparison = null;
            m_equals = equals;
            m_hashcode = hashcode;
        }

        public GenericComparer(Comparison<T> c, Func<T, T, bool> equals, Func<T, int> hashcode) {
            m_comparison = c;
            m_equals = equals;
            m_hashcode = hashcode;
        }

        public int Compare(T x, T y) {
            // Requires the comparison delegate. The equality-only constructor leaves it null, so
            // calling Compare then throws NullReferenceException.
            return m_comparison(x, y);
        }

        public bool Equals(T x, T y) {
            // Requires the equals delegate, which the comparison-only constructor leaves null.
            return m_equals(x, y);
        }

        public int GetHashCode(T obj) {
            // Without a hash delegate, falls back to the object's own GetHashCode.
            return m_hashcode == null ? obj.GetHashCode() : m_hashcode(obj);
        }
    }
}
