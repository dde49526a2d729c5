/*
 * Keeps a list of serializable items in one of two modes. While Items is empty, up to Overflow
 * items are held as objects in BaseList. When an add or insert finds BaseList full, DumpBaseList
 * serializes every held item into the mapped files, and from then on Items holds only a position
 * and size for each serialized entry. Nearly every member tests Items.Count == 0 to pick its mode.
 * Writes call EnsureCapacity, which may move the write view or open a new mapped file before bytes
 * go to WriteOffset. Reads set FilePosition so the read view covers the entry before it is
 * deserialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Linq;

namespace BRASATEC.ZaldeVia {
	/// <summary>
	/// Represents a strongly typed, memory backed list of objects that can be accessed by index.
	/// Provides methods to search, sort, and manipulate lists.
	/// </summary>
	/// <typeparam name="T"> The type of elements in the list</typeparam>
	public class CMemoryBackedList<T> : CMemoryBackedCollection<T>, IList<T> where T : IMemoryBackedSerializer, new() {
		/// <summary>
		/// Represents an index from a memory mapped file.
		/// </summary>
		protected List<CMemoryBackedIndex> Items;
		/// <summary>
		/// Holds items as objects in the in-memory mode; DumpBaseList empties it when the list
		/// switches to mapped storage.
		/// </summary>
		protected List<T> BaseList;
		/// <summary>
		/// 1024 &lt;&lt; 3 is 8192. With Items empty, the 8193rd AddToList call serializes all 8192
		/// held items and then the new one.
		/// </summary>
		protected const int Overflow = 1024 << 3;

		/// <summary>
		/// Initializes a new instance of the List class that is empty.
		/// </summary>
		public CMemoryBackedList() {
			MaxItemSize = 0;
			Size = 0;
			WriteOffset = 0;
			ReadViewOffset = 0;
			WriteViewOffset = 0;
			ViewSize = MinViewSize;

			Items = new List<CMemoryBackedIndex>();
			BaseList = new List<T>(Overflow);

			// Starts with the smallest view and one new mapped file. Reads and writes share a
			// single view at offset 0 until EnsureCapacity or FilePosition replaces one of them.
			MappedFile.Add(CreateNewFile());
			ReadViewAccessor = MappedFile[0].CreateViewAccessor(0, MinViewSize);
			WriteViewAccessor = ReadViewAccessor;
		}

		/// <summary>
		/// Initializes a new instance of the List class that contains elements copied from the specified collection and has sufficient capacity to accommodate the number of elements copied.
		/// </summary>
		/// <param name="collection">The collection whose elements are copied to the new list.</param>
		public CMemoryBackedList(IEnumerable<T> collection) : this() {
			AddRange(collection);
		}

		/// <summary>
		/// Shares the source's mapped files and view accessors instead of creating its own, while
		/// Items and BaseList become separate list copies; GetRange then replaces both lists.
		/// </summary>
		protected CMemoryBackedList(CMemoryBackedList<T> copy) {
			Mapname.AddRange(copy.Mapname);
			Size = copy.Size;
			WriteOffset = copy.WriteOffset;
			ReadViewOffset = copy.ReadViewOffset;
			WriteViewOffset = copy.WriteViewOffset;
			ViewSize = copy.ViewSize;

			Items = new List<CMemoryBackedIndex>(copy.Items);
			BaseList = new List<T>(copy.BaseList);
			MappedFile.AddRange(copy.MappedFile);
			ReadViewAccessor = copy.ReadViewAccessor;
			WriteViewAccessor = copy.WriteViewAccessor;
		}

		public override void Add(T item) {
			AddToList(item);
		}

		public override void Clear() {
			lock (SyncRoot) {
				base.Clear();
				Items.Clear();
				BaseList.Clear();
			}
		}

		public override bool Contains(T item) {
			return Exists(p => p.Equals(item));
		}

		public override void CopyTo(T[] array, int arrayIndex) {
			CopyTo(0, array, arrayIndex, Count);
		}

		public override int Count {
			get {
				// An empty list reports zero in either mode.
				return Items.Count != 0 ? Items.Count : BaseList.Count;
			}
		}

		public override bool IsReadOnly {
			get { return false; }
		}

		/// <summary>
		/// In mapped mode the item is found by deserializing and comparing each entry. When it is
		/// absent, IndexOf gives -1, RemoveAt returns at once for a negative index, and false is
		/// returned.
		/// </summary>
		public override bool Remove(T item) {
			if (Items.Count == 0) {
				return BaseList.Remove(item);
			}
			int i = IndexOf(item);
			RemoveAt(i);
			return i != -1;
		}

		public override IEnumerator<T> GetEnumerator() {
			if (Items.Count == 0) {
				return BaseList.GetEnumerator();
			}
			// Each entry is deserialized into a new object only when the enumeration reaches it.
			return (Items.Select(GetItem)).GetEnumerator();
		}

		public virtual int IndexOf(T item) {
			return FindIndex(p => p.Equals(item));
		}

		/// <summary>
		/// Once the list is spilled, the new item's bytes are appended after all existing data,
		/// while only its index entry goes to the requested position, so file order and list order
		/// can differ.
		/// </summary>
		public virtual void Insert(int index, T item) {
			if (Items.Count == 0 && BaseList.Count < Overflow) {
				BaseList.Insert(index, item);
				return;
			}

			DumpBaseList();
			byte[] data = item.Serialize();

			lock (SyncRoot) {
				// Grows ViewSize when this item is larger than any so far, so that one view can
				// hold it before EnsureCapacity checks for space.
				AdjustViewSizeWithNew(data.Length);
				EnsureCapacity(data.Length);
				// The stored position is absolute across all mapped files: WriteViewOffset is the
				// start of the current write view and WriteOffset is the offset inside it, so
				// EnsureCapacity must settle both first.
				Items.Insert(index, new CMemoryBackedIndex(WriteOffset + WriteViewOffset, data.Length));
				WriteViewAccessor.Write(WriteOffset, data);
				WriteOffset += data.Length;
				Size += data.Length;
			}
		}

		/// <summary>
		/// Serializes the in-memory items in list order, appends an index entry for each, then
		/// clears BaseList. With BaseList already empty it only clears, so mapped-mode writes can
		/// call it every time.
		/// </summary>
		private void DumpBaseList() {
			foreach (T item in BaseList) {
				byte[] data = item.Serialize();
				lock (SyncRoot) {
					EnsureCapacity(data.Length);
					Items.Add(new CMemoryBackedIndex(WriteOffset + WriteViewOffset, data.Length));
					WriteViewAccessor.Write(WriteOffset, data);
					WriteOffset += data.Length;
					Size += data.Length;
				}
			}
			BaseList.Clear();
		}

		/// <summary>
		/// A negative index is ignored. In mapped mode only the index entry is dropped and Size
		/// reduced; the serialized bytes stay in the file.
		/// </summary>
		public virtual void RemoveAt(int index) {
			if (index < 0) {
				return;
			}
			lock (SyncRoot) {
				if (Items.Count == 0) {
					BaseList.RemoveAt(index);
					return;
				}
				Size -= Items[index].Size;
				// Takes the parallel Max over Items as it stands before the RemoveAt below.
				MaxItemSize = Items.AsParallel().Max(i => i.Size);
				Items.RemoveAt(index);
			}
		}

		public virtual T this[int index] {
			get {
				return GetItem(index);
			}
			// In mapped mode, a value whose serialized length is unchanged is rewritten at its old
			// position. Any other length is appended as new data and the entry is repointed, and
			// the old bytes stay in the file.
			set {
				if (Items.Count == 0) {
					BaseList[index] = value;
					return;
				}
				long oldSize = Items[index].Size;
				byte[] data = value.Serialize();

				if (data.Length == oldSize) { // length is the same, just overwrite the data in place.
					lock (SyncRoot) {
						FilePosition = Items[index].Position;
						// FilePosition has moved the read view to the one holding this position,
						// so the position modulo ViewSize is the offset inside it. For example,
						// with ViewSize 16 MiB, position 40 MiB gives view start 32 MiB and offset
						// 8 MiB.
						long fileOffset = Items[index].Position % ViewSize;
						ReadViewAccessor.Write(fileOffset, data);
					}
				} else { // length is different, open a new ViewAccessor with a larger ViewSize if necessary.
					lock (SyncRoot) {
						AdjustViewSizeWithNew(data.Length);
						EnsureCapacity(data.Length);
						Size -= Items[index].Size;
						Size += data.Length;
						Items[index] = new CMemoryBackedIndex(WriteOffset + WriteViewOffset, data.Length);
						WriteViewAccessor.Write(WriteOffset, data);
						WriteOffset += data.Length;
					}
				}
			}
		}

		public void AddRange(IEnumerable<T> collection) {
			foreach (T item in collection) {
				AddToList(item);
			}
		}

		/// <summary>
		/// Goes through GetItem, so in mapped mode every copied element is a newly deserialized
		/// object; array must have room for count elements from arrayIndex.
		/// </summary>
		public virtual void CopyTo(int index, T[] array, int arrayIndex, int count) {
			// The loop copies count items, starting at index.
			int end = index + count;
			while (index < end) {
				array[arrayIndex++] = GetItem(index++);
			}
		}

		public bool Exists(Predicate<T> predicate) {
			if (Items.Count == 0) {
				return BaseList.Exists(predicate);
			}
			bool found = false;
			var item = new T();
			// One object is reused: each entry is deserialized into it, and the loop stops at the
			// first match.
			for (int i = 0; i < Items.Count && !found; i++) {
				GetItem(i, ref item);
				found = predicate(item);
			}
			return found;
		}

		public virtual T Find(Predicate<T> predicate) {
			if (Items.Count == 0) {
				return BaseList.Find(predicate);
			}
			bool found = false;
			var item = new T();
			for (int i = 0; i < Items.Count && !found; i++) {
				GetItem(i, ref item);
				found = predicate(item);
			}
			// The shared object holds the last entry deserialized, which is the match when found.
			return found ? item : default(T);
		}

		public int IndexOf(T item, int startIndex) {
			return FindIndex(startIndex, p => p.Equals(item));
		}

		public int IndexOf(T item, int startIndex, int count) {
			return FindIndex(startIndex, count, p => p.Equals(item));
		}

		public int FindIndex(Predicate<T> predicate) {
			return FindIndex(0, predicate);
		}

		public int FindIndex(int startIndex, Predicate<T> predicate) {
			return FindIndex(startIndex, Count - startIndex, predicate);
		}

		public int FindIndex(int startIndex, int count, Predicate<T> predicate) {
			if (Items.Count == 0) {
				return BaseList.FindIndex(startIndex, count, predicate);
			}
			bool found = false;
			var item = new T();
			int end = startIndex + count;
			// startIndex is incremented once more after the matching entry, hence startIndex - 1.
			// For example, starting at 3 with a match on entry 5, the loop ends at 6 and 5 is
			// returned.
			for (; startIndex < end && !found; startIndex++) {
				GetItem(startIndex, ref item);
				found = predicate(item);
			}
			return found ? startIndex - 1 : -1;
		}

		public int FindLastIndex(Predicate<T> predicate) {
			// Searches backwards from the last entry over all Count entries.
			return FindLastIndex(Count - 1, Count, predicate);
		}

		public int FindLastIndex(int startIndex, Predicate<T> predicate) {
			return FindLastIndex(startIndex, startIndex + 1, predicate);
		}

		public int FindLastIndex(int startIndex, int count, Predicate<T> predicate) {
			if (Items.Count == 0) {
				return BaseList.FindLastIndex(startIndex, count, predicate);
			}
			bool found = false;
			var item = new T();
			// Walks down from startIndex, decrementing after each test, so on a match it ends one
			// below the hit and startIndex + 1 is returned.
			for (int i = 0; i < count && !found; i++) {
				GetItem(startIndex, ref item);
				found = predicate(item);
				startIndex--;
			}
			return found ? startIndex + 1 : -1;
		}

		public void ForEach(Action<T> action) {
			if (Items.Count == 0) {
				BaseList.ForEach(action);
				return;
			}
			var item = new T();
			// In mapped mode each item is written back through the indexer after the action runs,
			// so changes are stored. A changed serialized length appends new data.
			for (int i = 0; i < Items.Count; i++) {
				GetItem(i, ref item);
				action(item);
				this[i] = item;
			}
		}

		/// <summary>
		/// The result shares this list's mapped files and accessors through the copy constructor
		/// and receives only the selected entries or in-memory items.
		/// </summary>
		public CMemoryBackedList<T> GetRange(int index, int count) {
			var newListRange = new CMemoryBackedList<T>(this) {
				BaseList = Items.Count == 0 ? BaseList.GetRange(index, count) : new List<T>(),
				Items = Items.Count == 0 ? new List<CMemoryBackedIndex>() : Items.GetRange(index, count)
			};
			return newListRange;
		}

		public void InsertRange(int index, IEnumerable<T> collection) {
			foreach (T item in collection) {
				Insert(index++, item);
			}
		}

		public void RemoveRange(int index, int count) {
			// Removes from the highest index down, so each removal leaves the indices still to be
			// removed unshifted.
			for (int i = index + count - 1; i >= index; i--) {
				RemoveAt(i);
			}
		}

		/// <summary>
		/// Reversing both lists is enough, because in either mode only one of them holds entries.
		/// </summary>
		public void Reverse() {
			BaseList.Reverse();
			Items.Reverse();
		}

		public void Sort() {
			Sort(Comparer<T>.Default.Compare);
		}

		public void Sort(Comparison<T> comparison) {
			if (Items.Count == 0) {
				BaseList.Sort(comparison);
				return;
			}
			// Only index entries move. Both items are deserialized on every comparison, and the
			// file data stays in place.
			Items.Sort((a, b) => {
				T item1 = GetItem(a);
				T item2 = GetItem(b);
				return comparison(item1, item2);
			});
		}

		public void Sort(IComparer<T> comparer) {
			Sort(comparer.Compare);
		}

		public void Sort(int index, int count, IComparer<T> comparer) {
			Sort(index, count, comparer.Compare);
		}

		/// <summary>
		/// Sorts a copy of the range, then writes it back over the same positions.
		/// </summary>
		public void Sort(int index, int count, Comparison<T> comparison) {
			if (Items.Count == 0) {
				List<T> sortList = BaseList.GetRange(index, count);
				sortList.Sort(comparison);
				for (int i = 0; i < count; i++) {
					BaseList[index++] = sortList[i];
				}
				return;
			}
			List<CMemoryBackedIndex> itemRange = Items.GetRange(index, count);
			itemRange.Sort((a, b) => {
				T item1 = GetItem(a);
				T item2 = GetItem(b);
				return comparison(item1, item2);
			});
			for (int i = 0; i < count; i++) {
				Items[index++] = itemRange[i];
			}
		}

		public CMemoryBackedDictionary<TKey, T> AsDictionary<TKey>(Func<T, TKey> keySelector) {
			return AsDictionary(keySelector, EqualityComparer<TKey>.Default);
		}

		public CMemoryBackedDictionary<TKey, T> AsDictionary<TKey>(Func<T, TKey> keySelector, IEqualityComparer<TKey> comparer) {
			return CMemoryBackedDictionary<TKey, T>.FromList(this, keySelector, comparer);
		}

		public System.Collections.ObjectModel.ReadOnlyCollection<T> AsReadOnly() {
			return new System.Collections.ObjectModel.ReadOnlyCollection<T>(this);
		}

		/// <summary>
		/// Builds a list with its own mapped file. In-memory items are added to the new BaseList as
		/// they are; mapped entries are copied as raw bytes in source order, with no deserializing.
		/// </summary>
		public static CMemoryBackedList<T> FromList(CMemoryBackedList<T> list) {
			var newList = new CMemoryBackedList<T>();

			if (list.Items.Count == 0) {
				newList.BaseList.AddRange(list.BaseList);
			} else {
				for (int i = 0; i < list.Items.Count; i++) {
					byte[] data = list.GetRawData(i);
					newList.EnsureCapacity(data.Length);
					newList.Items.Add(new CMemoryBackedIndex(newList.WriteOffset + newList.WriteViewOffset, data.Length));
					newList.WriteViewAccessor.Write(newList.WriteOffset, data);
					newList.WriteOffset += data.Length;
					newList.Size += data.Length;
				}
			}
			return newList;
		}

		/// <summary>
		/// Below Overflow entries the values go to BaseList; otherwise each value's raw bytes are
		/// copied into mapped storage in the order Keys enumerates.
		/// </summary>
		protected internal static CMemoryBackedList<T> FromDictionary<TKey>(CMemoryBackedDictionary<TKey, T> dictionary) {
			var newList = new CMemoryBackedList<T>();
			if (dictionary.Count < Overflow) {
				newList.BaseList.AddRange(dictionary.Values);
			} else {
				foreach (TKey key in dictionary.Keys) {
					byte[] data = dictionary.GetRawData(key);
					newList.EnsureCapacity(data.Length);
					newList.Items.Add(new CMemoryBackedIndex(newList.WriteOffset + newList.WriteViewOffset, data.Length));
					newList.WriteViewAccessor.Write(newList.WriteOffset, data);
					newList.WriteOffset += data.Length;
					newList.Size += data.Length;
				}
			}
			GC.Collect();
			return newList;
		}

		/// <summary>
		/// Reads Items directly, so it only works in mapped mode; FromList uses it to copy bytes
		/// without deserializing.
		/// </summary>
		protected internal byte[] GetRawData(int index) {
			var item = Items[index];
			var data = new byte[item.Size];
			lock (SyncRoot) {
				FilePosition = item.Position;
				ReadViewAccessor.ReadArray(item.Position % ViewSize, data, 0, data.Length);
			}
			return data;
		}

		protected internal CMemoryBackedIndex GetRawItem(int index) {
			return Items[index];
		}

		protected T GetItem(int index) {
			return Items.Count == 0 ? BaseList[index] : GetItem(Items[index]);
		}

		/// <summary>
		/// Deserializes into a new T, so each call returns a separate object.
		/// </summary>
		protected T GetItem(CMemoryBackedIndex mbIndex) {
			var item = new T();
			lock (SyncRoot) {
				FilePosition = mbIndex.Position;
				var data = new byte[mbIndex.Size];
				ReadViewAccessor.ReadArray(mbIndex.Position % ViewSize, data, 0, data.Length);
				item.Deserialize(data);
			}
			return item;
		}

		/// <summary>
		/// Refills the caller's object instead of allocating one. In the in-memory mode the
		/// variable is set to the stored item instead.
		/// </summary>
		protected void GetItem(int index, ref T item) {
			if (Items.Count == 0) {
				item = BaseList[index];
				return;
			}
			CMemoryBackedIndex mbIndex = Items[index];
			lock (SyncRoot) {
				FilePosition = mbIndex.Position;
				var data = new byte[mbIndex.Size];
				ReadViewAccessor.ReadArray(mbIndex.Position % ViewSize, data, 0, data.Length);
				item.Deserialize(data);
			}
		}

		/// <summary>
		/// Stays in memory while fewer than Overflow items are held and nothing has been written.
		/// After the first spill, every add serializes straight to the files.
		/// </summary>
		protected virtual void AddToList(T item) {
			if (BaseList.Count < Overflow && Items.Count == 0) {
				BaseList.Add(item);
				return;
			}

			DumpBaseList();
			byte[] data = item.Serialize();

			lock (SyncRoot) {
				EnsureCapacity(data.Length);
				Items.Add(new CMemoryBackedIndex(WriteOffset + WriteViewOffset, data.Length));
				WriteViewAccessor.Write(WriteOffset, data);
				WriteOffset += data.Length;
				Size += data.Length;
			}
		}

		public override void Dispose() {
			// Drops both lists before the base disposes the views and, when ShouldDispose is set,
			// the mapped files.
			Items = null;
			BaseList = null;
			base.Dispose();
		}
	}
}
