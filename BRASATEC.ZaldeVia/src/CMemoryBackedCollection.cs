/*
 * Provides collections whose values can live in memory-mapped files instead of the managed heap,
 * addressed by CMemoryBackedIndex records of absolute position and byte size.
 * CMemoryBackedCollection adds ICollection plumbing and a Clear that resets the write and view
 * counters inherited from CMemoryBackedObject and starts over with one new mapped file.
 * CMemoryBackedDictionary keeps up to 8192 entries in an ordinary dictionary. Once an entry
 * arrives beyond that, it serializes every value into the mapped file, keeps only key-to-index
 * records, and deserializes a fresh value on each read. Every member picks its tier by testing
 * whether Items is empty, and reads and writes lock on the instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.IO.MemoryMappedFiles;
using BRASATEC;


namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Locates one serialized value: Position is the absolute byte offset across the mapped storage
    /// and Size its length in bytes.
    /// </summary>
    public struct CMemoryBackedIndex : IEquatable<CMemoryBackedIndex>
    {
        public readonly long Position;
        public readonly long Size;
        public CMemoryBackedIndex(long position, long size)
        {
            this.Position = position;
            this.Size = size;
        }

        public override string ToString()
        {
            return "CMemoryBackedIndex(Position = " + Position + ", Size = " + Size + ")";
        }

        public override bool Equals(Object obj)
        {
            if (obj == null) return false;
            return obj is CMemoryBackedIndex && Equals((CMemoryBackedIndex)obj);
        }

        /// <summary>
        /// Example: Position 10 and Size 4 give (10 * 397) ^ 4 = 3970 ^ 4 = 3974; unchecked keeps
        /// the multiply from throwing when it overflows in a checked context.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                return (Position.GetHashCode() * 397) ^ Size.GetHashCode();
            }
        }

        public bool Equals(CMemoryBackedIndex other)
        {
            return Position == other.Position && Size == other.Size;
        }
        
        /// <summary>
        /// Object.Equals boxes both values and ends in the overridden Equals(object), so this is
        /// field-by-field value equality.
        /// </summary>
        public static bool operator ==(CMemoryBackedIndex i1, CMemoryBackedIndex i2)
        {
            return Object.Equals(i1, i2);
        }

        public static bool operator !=(CMemoryBackedIndex i1, CMemoryBackedIndex i2)
        {
            return !Object.Equals(i1, i2);
        }
    }

    public abstract class CMemoryBackedCollection<T> : CMemoryBackedObject, ICollection<T>
    {
        #region ICollection<T> Members

        public abstract void Add(T item);

        public abstract bool Contains(T item);

        public abstract void CopyTo(T[] array, int arrayIndex);

        public abstract int Count { get; }

        public abstract bool IsReadOnly { get; }

        public abstract bool Remove(T item);

        public abstract IEnumerator<T> GetEnumerator();

        #endregion ICollection<T> Members

        #region Public Methods
        /// <summary>
        /// Returns the collection itself, so lock(SyncRoot) in derived classes locks on the
        /// instance.
        /// </summary>
        public CMemoryBackedCollection<T> SyncRoot
        {
            get { return this; }
        }

        /// <summary>
        /// Counters are reset before the accessors and files are released. The write accessor is
        /// disposed separately only when it is a different object from the read accessor, so the
        /// shared one is not disposed twice. Afterwards there is one new mapped file with a single
        /// MinViewSize accessor used for both reading and writing, the same state the dictionary
        /// constructor creates.
        /// </summary>
        public virtual void Clear()
        {
            // clear the memoryMappedFile
            MaxItemSize = 0;
            Size = 0;
            WriteOffset = 0;
            ReadViewOffset = 0;
            WriteViewOffset = 0;
            ViewSize = MinViewSize;

            ReadViewAccessor.Dispose();
            if (WriteViewAccessor != ReadViewAccessor)
            {
                WriteViewAccessor.Dispose();
            }

            foreach (var x in MappedFile)
            {
                x.Dispose();
            }

            MappedFile.Clear();
            Mapname.Clear();
            MappedFile.Add(CreateNewFile());
            ReadViewAccessor = MappedFile[0].CreateViewAccessor(0, MinViewSize);
            WriteViewAccessor = ReadViewAccessor;
        }

        #endregion Public Methods

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }

    public class CMemoryBackedDictionary<TKey, TValue> : CMemoryBackedCollection<KeyValuePair<TKey, TValue>>, IDictionary<TKey, TValue> where TValue : IMemoryBackedSerializer, new()
    {
        #region Instance Fields and Constructor (Init) Code
        /// <summary>
        /// Key-to-location records for values in the mapped file; non-empty only after the
        /// in-memory tier has overflowed or FromList loaded at least Overflow items.
        /// </summary>
        protected Dictionary<TKey, CMemoryBackedIndex> Items;
        /// <summary>
        /// In-memory tier used while Items is empty; it holds up to Overflow entries before SetItem
        /// moves them all to the file.
        /// </summary>
        protected Dictionary<TKey, TValue> BaseDictionary;
        protected const int Overflow = 8192;

        public CMemoryBackedDictionary() 
            : this(null, EqualityComparer<TKey>.Default)
        { 
        }

        public CMemoryBackedDictionary(IEnumerable<KeyValuePair<TKey, TValue>> dictionary)
            : this(dictionary, EqualityComparer<TKey>.Default)
        {
        }

        public CMemoryBackedDictionary(IEqualityComparer<TKey> comparer)
            : this(null, comparer)
        {
        }

        /// <summary>
        /// Storage counters and the first mapped file are set up before the initial pairs are
        /// added, since SetItem may spill into the file; a later pair with an equal key replaces an
        /// earlier one.
        /// </summary>
        public CMemoryBackedDictionary(IEnumerable<KeyValuePair<TKey, TValue>> dictionary, IEqualityComparer<TKey> comparer)
        {
            // init the memoryMappedFile
            MaxItemSize = 0;
            Size = 0;
            WriteOffset = 0;
            ReadViewOffset = 0;
            WriteViewOffset = 0;
            ViewSize = MinViewSize;

            BaseDictionary = new Dictionary<TKey, TValue>(Overflow, comparer);

            MappedFile.Add(CreateNewFile());
            ReadViewAccessor = MappedFile[0].CreateViewAccessor(0, MinViewSize);
            WriteViewAccessor = ReadViewAccessor;

            Items = new Dictionary<TKey, CMemoryBackedIndex>(comparer);
            if (dictionary != null)
            {
                foreach (var kv in dictionary)
                {
                    SetItem(kv);
                }
            }
        }
        
        /// <summary>
        /// Items and BaseDictionary are copied into new dictionaries, but the mapped files and both
        /// view accessors are the same objects as in the source, so both instances read the same
        /// stored bytes.
        /// </summary>
        protected CMemoryBackedDictionary(CMemoryBackedDictionary<TKey, TValue> copy)
        {
            Mapname.AddRange(copy.Mapname);
            Size = copy.Size;
            WriteOffset = copy.WriteOffset;
            ReadViewOffset = copy.ReadViewOffset;
            WriteViewOffset = copy.WriteViewOffset;
            ViewSize = copy.ViewSize;
            Items = new Dictionary<TKey, CMemoryBackedIndex>(copy.Items);
            BaseDictionary = new Dictionary<TKey, TValue>(copy.BaseDictionary, copy.BaseDictionary.Comparer);
            MappedFile.AddRange(copy.MappedFile);
            ReadViewAccessor = copy.ReadViewAccessor;
            WriteViewAccessor = copy.WriteViewAccessor;
        }
        #endregion

        #region ICollection<KeyValuePair<TKey, TValue>> Members
        public override void Add(KeyValuePair<TKey, TValue> item) 
        {
            SetItem(item);
        }

        public override void Clear()
        {
            base.Clear();
            Items.Clear();
            BaseDictionary.Clear();
        }

        /// <summary>
        /// Only the key is tested; the value in the pair is ignored, as it is in
        /// Remove(KeyValuePair).
        /// </summary>
        public override bool Contains(KeyValuePair<TKey, TValue> item)
        {
            if (Items.Count == 0)
            {
                return BaseDictionary.ContainsKey(item.Key);
            }
            return Items.ContainsKey(item.Key);
        }

        /// <summary>
        /// In file mode the pairs are written consecutively from arrayIndex, each value freshly
        /// deserialized.
        /// </summary>
        public override void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            if (Items.Count == 0)
            {
                ((ICollection<KeyValuePair<TKey, TValue>>)BaseDictionary).CopyTo(array, arrayIndex);
                return;
            }
            foreach (var kvp in Items)
            {
                array[arrayIndex++] = new KeyValuePair<TKey, TValue>(kvp.Key, GetItem(kvp.Value));
            }
        }

        public override int Count
        {
            get
            {
                if (Items.Count != 0)
                {
                    return Items.Count;
                }
                return BaseDictionary.Count;
            }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Removing from the file tier drops only the index record; the bytes stay in the file and
        /// Size is not reduced. If Items becomes empty, later adds go to BaseDictionary again.
        /// </summary>
        public override bool Remove(KeyValuePair<TKey, TValue> item)
        {
            if (Items.Count == 0)
            {
                return BaseDictionary.Remove(item.Key);
            }
            return Items.Remove(item.Key);
        }

        /// <summary>
        /// In file mode the enumerator is lazy and deserializes each value as it is reached.
        /// </summary>
        public override IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            if (Items.Count == 0)
            {
                return BaseDictionary.GetEnumerator();
            }
            return Items.Select(kvp => new KeyValuePair<TKey, TValue>(kvp.Key, GetItem(kvp.Value))).GetEnumerator();
        }

        #endregion ICollection<KeyValuePair<TKey, TValue>> Members

        #region IDictionary<TKey, TValue> Members

        public bool ContainsKey(TKey key)
        {
            if (Items.Count == 0)
            {
                return BaseDictionary.ContainsKey(key);
            }
            return Items.ContainsKey(key);
        }

        public void Add(TKey key, TValue value)
        {
            SetItem(new KeyValuePair<TKey, TValue>(key, value));
        }

        public bool Remove(TKey key)
        {
            if (Items.Count == 0)
            {
                return BaseDictionary.Remove(key);
            }
            return Items.Remove(key);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            if (Items.Count == 0)
            {
                return BaseDictionary.TryGetValue(key, out value);
            }
            // The out parameter must be assigned on every path, so a missing key in file mode
            // returns false with the default value.
            value = default(TValue);
            CMemoryBackedIndex index;
            if (Items.TryGetValue(key, out index))
            {
                value = GetItem(key);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The getter throws KeyNotFoundException for a missing key in either tier, because both
        /// paths index a Dictionary; the setter adds or replaces.
        /// </summary>
        public TValue this[TKey key]
        {
            get { return GetItem(key); }
            set { SetItem(new KeyValuePair<TKey, TValue>(key, value)); }
        }

        public ICollection<TKey> Keys
        {
            get
            {
                if (Items.Count == 0)
                {
                    return BaseDictionary.Keys;
                }
                return Items.Keys;
            }
        }

        public ICollection<TValue> Values
        {
            get 
            {
                if (Items.Count == 0)
                {
                    return BaseDictionary.Values;
                }
                // File mode deserializes every value into a new array, so the result is a
                // snapshot, not a live view.
                return Items.Values.Select(GetItem).ToArray();
            }
        }

        public CMemoryBackedList<TValue> ToList()
        {
            return CMemoryBackedList<TValue>.FromDictionary(this);
        }

        /// <summary>
        /// Below Overflow, items go straight into BaseDictionary, where a repeated key makes Add
        /// throw ArgumentException. Otherwise each item's serialized bytes are copied from the list
        /// without reserializing and appended to the file, and a repeated key keeps the last
        /// location.
        /// </summary>
        internal protected static CMemoryBackedDictionary<TKey,TValue> FromList(CMemoryBackedList<TValue> list, Func<TValue,TKey> keySelector, IEqualityComparer<TKey> comparer)       
        {
            CMemoryBackedDictionary<TKey,TValue> ret = new CMemoryBackedDictionary<TKey,TValue>(comparer);

            if (list.Count < Overflow)
            {
                // only small amount of items, fill up the base dictionary first to save disk space
                for (int i = 0; i < list.Count; i++)
                {
                    TValue item = list[i];
                    TKey key = keySelector(item);
                    ret.BaseDictionary.Add(key, item);
                }
            }
            else
            {
                for (int i = 0; i < list.Count; i++)
                {
                    TValue item = list[i];
                    byte[] itemBytes = list.GetRawData(i);
                    TKey key = keySelector(item);
                    ret.EnsureCapacity(itemBytes.Length);
                    // The position is taken before WriteOffset advances; e.g. with WriteViewOffset
                    // 4096 and WriteOffset 100, a 20-byte item is indexed at 4196 and WriteOffset
                    // becomes 120.
                    ret.Items[key] = new CMemoryBackedIndex(ret.WriteOffset + ret.WriteViewOffset, itemBytes.Length);
                    ret.WriteViewAccessor.Write(ret.WriteOffset, itemBytes);
                    ret.WriteOffset += itemBytes.Length;
                    ret.Size += itemBytes.Length;
                }
            }

            GC.Collect();
            return ret;
        }

        /// <summary>
        /// Returns a value's serialized bytes without deserializing; only keys in Items are found,
        /// so it works in file mode alone.
        /// </summary>
        internal protected byte[] GetRawData(TKey key)
        {
            CMemoryBackedIndex index = Items[key];
            byte[] ret = new byte[index.Size];

            lock (SyncRoot)
            {
                FilePosition = index.Position;
                // The offset inside the current view is the absolute position modulo ViewSize,
                // read after assigning FilePosition; e.g. with ViewSize 1000, position 2500 is
                // read at offset 500.
                ReadViewAccessor.ReadArray(index.Position % ViewSize, ret, 0, ret.Length);
            }
            return ret;
        }

        /// <summary>
        /// Example: with 8192 entries in BaseDictionary and Items empty, the next call spills all
        /// 8192 to the file and then writes the new one, leaving 8193 records if its key is new.
        /// Rewriting a key in file mode appends new bytes and repoints the index, and the old bytes
        /// still count in Size.
        /// </summary>
        protected void SetItem(KeyValuePair<TKey, TValue> item)
        {
            if (Items.Count == 0 && BaseDictionary.Count < Overflow)
            {
                BaseDictionary[item.Key] = item.Value;
            }
            else
            {
                DumpBaseDictionary();

                byte[] itemBytes = item.Value.Serialize();

                lock (SyncRoot)
                {
                    // Runs before the index is recorded, so the position comes from the offsets as
                    // they stand after EnsureCapacity.
                    EnsureCapacity(itemBytes.Length);

                    Items[item.Key] = new CMemoryBackedIndex(WriteOffset + WriteViewOffset, itemBytes.Length);
                    WriteViewAccessor.Write(WriteOffset, itemBytes);
                    WriteOffset += itemBytes.Length;
                    Size += itemBytes.Length;
                }
            }
        }

        /// <summary>
        /// Each value is serialized and appended in enumeration order; BaseDictionary is cleared
        /// only after all are written, so Items then holds every former in-memory key.
        /// </summary>
        private void DumpBaseDictionary()
        {
            foreach (var item in BaseDictionary)
            {
                byte[] itemBytes = item.Value.Serialize();

                lock (SyncRoot)
                {
                    EnsureCapacity(itemBytes.Length);

                    Items[item.Key] = new CMemoryBackedIndex(WriteOffset + WriteViewOffset, itemBytes.Length);
                    WriteViewAccessor.Write(WriteOffset, itemBytes);
                    WriteOffset += itemBytes.Length;
                    Size += itemBytes.Length;
                }
            }
            BaseDictionary.Clear();
        }

        /// <summary>
        /// File mode deserializes a new TValue on each call, so changes to a returned value are not
        /// stored back.
        /// </summary>
        protected internal TValue GetItem(TKey key)
        {
            if (Items.Count == 0)
            {
                return BaseDictionary[key];
            }
            return GetItem(Items[key]);
        }

        protected internal TValue GetItem(CMemoryBackedIndex mbIndex)
        {
            var item = new TValue();
            byte[] itemBytes = new byte[mbIndex.Size];

            lock (SyncRoot)
            {
                FilePosition = mbIndex.Position;
                ReadViewAccessor.ReadArray(mbIndex.Position % ViewSize, itemBytes, 0, itemBytes.Length);
                item.Deserialize(itemBytes);
            }
            return item;
        }

        /// <summary>
        /// In file mode the bytes are deserialized into the caller's existing instance, which must
        /// therefore be non-null; in memory mode the reference is replaced with the stored value.
        /// </summary>
        protected internal void GetItem(TKey key, ref TValue item)
        {
            if (Items.Count == 0)
            {
                item = BaseDictionary[key];
            }
            else
            {
                CMemoryBackedIndex index = Items[key];
                byte[] itemBytes = new byte[index.Size];

                lock (SyncRoot)
                {
                    FilePosition = index.Position;
                    ReadViewAccessor.ReadArray(index.Position % ViewSize, itemBytes, 0, itemBytes.Length);
                    item.Deserialize(itemBytes);
                }
            }
        }

        /// <summary>
        /// After this both dictionaries are null, so any later member call throws
        /// NullReferenceException.
        /// </summary>
        public override void Dispose()
        {
            Items = null;
            BaseDictionary = null;
            base.Dispose();
        }
        #endregion IDictionary<TKey, TValue> Members
    }
}
