/*
 * Ordered collection that holds at most one element per key. The key selector maps each element to
 * a key, m_hash records the keys and m_list keeps the elements in insertion order. Add and Insert
 * check the hash first and drop an element whose key is already present, so the set operations
 * compare keys while enumeration, indexing and CopyTo follow list order. Operations that remove
 * keys edit the hash first, then call SyncToHash to drop list elements whose key is gone.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia {
	internal class SetList<TSource, TKey>: ISet<TSource>, IList<TSource> {
		private readonly Func<TSource, TKey> m_keyselector;
		private readonly HashSet<TKey> m_hash = new HashSet<TKey>();
		private readonly List<TSource> m_list = new List<TSource>();

		public SetList(Func<TSource, TKey> keySelector) {
			m_keyselector = keySelector;
		}

		/// <summary>
		/// Removes each list element whose key is no longer in m_hash. The index advances only when
		/// an element stays, because RemoveAt shifts the next element into position i.
		/// </summary>
		private void SyncToHash() {
			for (int i = 0; i < m_list.Count;) {
				if (m_hash.Contains(m_keyselector(m_list[i]))) {
					i++;
				} else {
					m_list.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// The getter returns default(TSource) for an unknown key. The setter replaces the element
		/// holding key in place; for an unknown key it adds value under value's own key.
		/// </summary>
		public TSource this[TKey key] {
			get {
				if (m_hash.Contains(key)) {
					return m_list.Find(f => m_keyselector(f).Equals(key));
				}
				return default(TSource);
			}
			set {
				if (m_hash.Contains(key)) {
					int idx = m_list.FindIndex(f => m_keyselector(f).Equals(key));
					m_list[idx] = value;
					return;
				}
				Add(value);
			}
		}

		public TSource Find(Predicate<TSource> match) {
			return m_list.Find(match);
		}

		public bool Contains(TKey key) {
			return m_hash.Contains(key);
		}

		/// <summary>
		/// Removes, by linear scan, the first list element whose key equals key, but only when the
		/// hash held that key.
		/// </summary>
		public bool RemoveByKey(TKey key) {
			if (m_hash.Remove(key)) {
				int idx = m_list.FindIndex(m => m_keyselector(m).Equals(key));
				m_list.RemoveAt(idx);
				return true;
			}
			return false;
		}

		#region IEnumerable implementation
		public IEnumerator<TSource> GetEnumerator() {
			return m_list.GetEnumerator();
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
		#endregion
		
		#region ICollection implementation
		void ICollection<TSource>.Add(TSource item) {
			Add(item);
		}
		#endregion

		#region ISet implementation
		public void UnionWith(IEnumerable<TSource> other) {
			foreach (var item in other) {
				Add(item);
			}
		}

		public void IntersectWith(IEnumerable<TSource> other) {
			m_hash.IntersectWith(other.Select(m_keyselector));
			SyncToHash();
		}

		public void ExceptWith(IEnumerable<TSource> other) {
			m_hash.ExceptWith(other.Select(m_keyselector));
			SyncToHash();
		}

		/// <summary>
		/// Example with elements a, b and other b, c: added is [c], and the hash becomes {a, c}.
		/// SyncToHash drops b. The key of c is taken back out of the hash because c has no list
		/// element yet, then UnionWith adds c, giving list order a, c.
		/// </summary>
		public void SymmetricExceptWith(IEnumerable<TSource> other) {
			var items = other.ToList();
			var added = items.Where(i => !m_hash.Contains(m_keyselector(i))).ToList();
			m_hash.SymmetricExceptWith(items.Select(m_keyselector));
			SyncToHash();
			m_hash.ExceptWith(added.Select(m_keyselector));
			UnionWith(added);
		}

		public bool IsSubsetOf(IEnumerable<TSource> other) {
			return m_hash.IsSubsetOf(other.Select(m_keyselector));
		}

		public bool IsSupersetOf(IEnumerable<TSource> other) {
			return m_hash.IsSupersetOf(other.Select(m_keyselector));
		}

		public bool IsProperSupersetOf(IEnumerable<TSource> other) {
			return m_hash.IsProperSupersetOf(other.Select(m_keyselector));
		}

		public bool IsProperSubsetOf(IEnumerable<TSource> other) {
			return m_hash.IsProperSubsetOf(other.Select(m_keyselector));
		}

		public bool Overlaps(IEnumerable<TSource> other) {
			return m_hash.Overlaps(other.Select(m_keyselector));
		}

		public bool SetEquals(IEnumerable<TSource> other) {
			return m_hash.SetEquals(other.Select(m_keyselector));
		}

		/// <summary>
		/// Returns false and leaves the list unchanged when the key is already present, so the
		/// first element with a given key wins.
		/// </summary>
		public bool Add(TSource item) {
			TKey key = m_keyselector(item);
			if (m_hash.Add(key)) {
				m_list.Add(item);
				return true;
			}
			return false;
		}
		#endregion
		
		#region ICollection implementation
		public void Clear() {
			m_hash.Clear();
			m_list.Clear();
		}
		public bool Contains(TSource item) {
			return Contains(m_keyselector(item));
		}
		public void CopyTo(TSource[] array, int arrayIndex) {
			m_list.CopyTo(array, arrayIndex);
		}
		public bool Remove(TSource item) {
			TKey key = m_keyselector(item);
			if (m_hash.Remove(key)) {
				m_list.RemoveAt(m_list.FindIndex(m => m_keyselector(m).Equals(key)));
				return true;
			}
			return false;
		}
		public int Count {
			get {
				return m_list.Count;
			}
		}
		public bool IsReadOnly {
			get {
				return false;
			}
		}
		#endregion
		
		#region IList implementation
		/// <summary>
		/// Compares elements with their default equality, not by key.
		/// </summary>
		public int IndexOf(TSource item) {
			return m_list.IndexOf(item);
		}
		/// <summary>
		/// An item whose key is already present is ignored without error.
		/// </summary>
		public void Insert(int index, TSource item) {
			if (m_hash.Add(m_keyselector(item))) {
				m_list.Insert(index, item);
			}
		}
		public void RemoveAt(int index) {
			var item = m_list[index];
			m_list.RemoveAt(index);
			m_hash.Remove(m_keyselector(item));
		}
		public TSource this[int index] {
			get {
				return m_list[index];
			}
			// Three cases. A new key replaces the element and swaps the old key out of the hash.
			// The same key as the element at index replaces it. A key held by a different element
			// leaves everything unchanged.
			set {
				var item = m_list[index];
				if (m_hash.Add(m_keyselector(value))) {
					m_hash.Remove(m_keyselector(item));
					m_list[index] = value;
				} else if (m_hash.Comparer.Equals(m_keyselector(value), m_keyselector(item))) {
					m_list[index] = value;
				}
			}
		}
		#endregion
	}
}
