using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;

namespace BRASATEC.ZaldeVia {
	public abstract class CMemoryBackedObject : IDisposable {
		/// <summary>
		/// 16 MiB is the smallest view; views double up to 256 MiB to fit the largest record.
		/// </summary>
		protected const long MinViewSize = 1024 << 14;
		protected const long MaxViewSize = 1024 << 18;
		// note that the views use up address space in a 32 bit application
		protected readonly List<MemoryMappedFile> MappedFile = new List<MemoryMappedFile>();
		protected readonly List<string> Mapname = new List<string>();
		protected MemoryMappedViewAccessor ReadViewAccessor;
		protected MemoryMappedViewAccessor WriteViewAccessor;
		protected bool ShouldDispose = true;
		/// <summary>
		/// 3 GiB per mapped file; each file needs a unique name made from a random file name.
		/// </summary>
		protected const long Filesize = 3L << 30;

		protected long FilePosition {
			get {
				return ReadViewOffset;
			}
			set {
				// Which mapped file holds the position; the view index then picks an aligned
				// window of ViewSize inside it.
				var mapIndex = (int)(value / Filesize);
				long viewIndex = value / ViewSize;
				long readIndex = ReadViewOffset / ViewSize;
				if (viewIndex != readIndex) { // to create a new view.
					// The accessor may be shared with the write side, and disposing it here would
					// break later writes.
					if (ReadViewAccessor != WriteViewAccessor) {
						ReadViewAccessor.Dispose();
					}
					ReadViewOffset = ViewSize*viewIndex;
					ReadViewAccessor = MappedFile[mapIndex].CreateViewAccessor(ReadViewOffset % Filesize, ViewSize);
				}
			}
		}
		protected internal long WriteOffset;
		protected internal long ReadViewOffset;
		protected internal long WriteViewOffset;
		protected internal long ViewSize;
		protected internal long MaxItemSize;
		protected internal long Size;

		protected static string GenerateUniqueId() {
			return Path.GetRandomFileName();
		}

		protected void AdjustViewSizeWithNew(long newByteLength) {
			MaxItemSize = Math.Max(newByteLength, MaxItemSize);
			AdjustViewSize();
		}

		protected void AdjustViewSize() {
			// The view size stays a power-of-two multiple of MinViewSize, so positions stay
			// aligned to view boundaries.
			while (ViewSize < MaxItemSize && ViewSize != MaxViewSize) {
				ViewSize <<= 1;
			}
			// The view shrinks back while it is at least twice the largest record, but never below
			// MinViewSize.
			while (ViewSize / 2 >= MaxItemSize && ViewSize > MaxItemSize && ViewSize != MinViewSize) {
				ViewSize >>= 1;
			}
		}

		protected virtual void EnsureCapacity(long bytesToAdd) {
			MaxItemSize = Math.Max(bytesToAdd, MaxItemSize);
			// When current map file or view doesn't have enough capacity for new data.
			if (WriteViewOffset + WriteOffset + bytesToAdd > Filesize * MappedFile.Count || bytesToAdd > ViewSize) {
				AdjustViewSizeWithNew(bytesToAdd);
				MappedFile.Add(CreateNewFile());
				if (WriteViewAccessor != ReadViewAccessor) {
					WriteViewAccessor.Dispose();
				}
				WriteViewOffset = Filesize * (MappedFile.Count - 1);
				WriteOffset = 0;
				WriteViewAccessor = MappedFile.Last().CreateViewAccessor(WriteViewOffset % Filesize, ViewSize);
				return;
			}
			// When this map view cannot contain all new data.
			if (WriteOffset + bytesToAdd > ViewSize) {
				if (WriteViewAccessor != ReadViewAccessor) {
					WriteViewAccessor.Dispose();
				}
				WriteViewOffset += ViewSize;
				WriteOffset = 0;
				WriteViewAccessor = MappedFile.Last().CreateViewAccessor(WriteViewOffset % Filesize, ViewSize);
			}
		}

		protected MemoryMappedFile CreateNewFile() {
			string id = GenerateUniqueId();
			Mapname.Add(id);
			return MemoryMappedFile.CreateNew(id, Filesize, MemoryMappedFileAccess.ReadWrite, MemoryMappedFileOptions.DelayAllocatePages, new MemoryMappedFileSecurity(), HandleInheritability.None);
		}

		protected void CopyExistingFile(string strExistingFile) {
			// MMF's created from existing files have to be no greater than the size of the file.
			// A solution is to create a temporary file zero-ed out to the size of the disk file.
			string path = Path.GetTempFileName();
			// This application would need write access to create and modify this random temporary file.
			// This also requires more disk space.
			string id = GenerateUniqueId();
			Mapname.Add(id);
			var copyTo = MemoryMappedFile.CreateFromFile(path, FileMode.OpenOrCreate, id, new FileInfo(strExistingFile).Length, MemoryMappedFileAccess.ReadWrite);

			// begin copying file...
			long length = new FileInfo(strExistingFile).Length;
			using (MemoryMappedFile copyFrom = MemoryMappedFile.CreateFromFile(strExistingFile, FileMode.Open, null, 0, MemoryMappedFileAccess.Read)) {
				for (long offset = 0; offset < length; offset += ViewSize) {
					using (var source = copyFrom.CreateViewStream(offset, Math.Min(ViewSize, length - offset), MemoryMappedFileAccess.Read))
					using (var destination = copyTo.CreateViewStream(offset, Math.Min(ViewSize, length - offset), MemoryMappedFileAccess.Write)) {
						source.CopyTo(destination);
					}
				}
			}
			MappedFile.Add(copyTo);
		}

		public virtual void Dispose() {
			ReadViewAccessor.Dispose();
			if (WriteViewAccessor != ReadViewAccessor) {
				WriteViewAccessor.Dispose();
			}
			if (ShouldDispose) {
				Mapname.Clear();
				// The list is cleared after every mapped file has been disposed.
				foreach (MemoryMappedFile file in MappedFile) {
					file.Dispose();
				}
				MappedFile.Clear();
			}
		}
	}
}
