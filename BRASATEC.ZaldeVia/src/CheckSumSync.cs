/*
 * Models the sync's checksum records. Folder and file entries are compared by value. CheckSumDb
 * holds folder names in a hash set and file entries in a SetList that is given each file's Name as
 * its selector.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace BRASATEC.ZaldeVia {
	internal class CheckSumFolder {
		public string Name { get; set; }
		public bool Created { get; set; }

		public override string ToString() {
			// Null or empty names print as two quote marks, so the Name part of the string is
			// never blank.
			return String.Format("CheckSumFolder(Name = {0}, Created = {1})", String.IsNullOrEmpty(Name) ? "\"\"" : Name, Created);
		}

		public override bool Equals(object obj) {
			var o = obj as CheckSumFolder;
			if(o == null) return false;
			// Two folders are equal only when both the name and the Created flag match.
			return Name == o.Name && Created == o.Created;
		}

		public override int GetHashCode() {
			return 37 * Name.GetHashCode() * (37 * Created.GetHashCode());
		}
	}

	internal class CheckSumFile {
		public string Name { get; set; }
		public string Checksum { get; set; }

		public override string ToString() {
			return String.Format("CheckSumFild(Name = {0}, Checksum = {1})", String.IsNullOrEmpty(Name) ? "\"\"" : Name, String.IsNullOrEmpty(Checksum) ? "\"\"" : Checksum);
		}

		public override bool Equals(object obj) {
			var o = obj as CheckSumFile;
			if(o == null) return false;
			// Equality needs both the name and the checksum to match, so the same file with a
			// changed checksum is a different entry.
			return Name == o.Name && Checksum == o.Checksum;
		}

		public override int GetHashCode() {
			return 31 * Name.GetHashCode() * (31 * Checksum.GetHashCode());
		}
	}

	internal class CheckSumDb {
		public HashSet<string> Folders { get; set; }
		public SetList<CheckSumFile, string> Files { get; set; }

		public CheckSumDb() {
			Folders = new HashSet<string>();
			// The lambda hands SetList each file's Name, so Name must be set before an entry is
			// added.
			Files = new SetList<CheckSumFile, string>(c => c.Name);
		}
	}
}
