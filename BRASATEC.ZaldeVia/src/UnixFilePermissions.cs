using System;

namespace BRASATEC.ZaldeVia {
	/// <summary>
	/// The permissions of a file in a Unix FTP listing, read from the listing's mode field
	/// ("drwxr-xr-x"); OrdString gives them in octal as chmod takes them ("755").
	/// </summary>
	internal struct UnixFilePermissions {
		private readonly int m_iBits;

		/// <summary>
		/// strModeField is the 10-character mode field: a type character, then read/write/execute
		/// for owner, group and others. 's'/'S' and 't'/'T' in an execute place set the set-id and
		/// sticky bits, with execute for the lower-case letter.
		/// </summary>
		public UnixFilePermissions(string strModeField) {
			int iBits = 0;
			for(int i = 0; i < 9 && i + 1 < strModeField.Length; i++) {
				char c = strModeField[i + 1];
				int iBit = 1 << (8 - i);
				bool bExecutePlace = i % 3 == 2;
				if(c != '-' && c != 'S' && c != 'T') {
					iBits |= iBit;
				}
				if(bExecutePlace && (c == 's' || c == 'S' || c == 't' || c == 'T')) {
					// owner place -> set-user-id (4000), group -> set-group-id (2000), others -> sticky (1000)
					iBits |= 0x800 >> (i / 3);
				}
			}
			m_iBits = iBits;
		}

		/// <summary>
		/// The permissions in octal: three digits, four when a set-id or sticky bit is set.
		/// </summary>
		public string OrdString {
			get { return Convert.ToString(m_iBits, 8).PadLeft(3, '0'); }
		}
	}
}
