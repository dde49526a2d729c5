/*
 * Parses one line of a remote directory listing in either Windows or Unix style, with the style
 * chosen once in the FileMatcher constructor. The chosen regex pulls out the file name and an
 * optional link target through the named groups filename and linkname. A separate predicate
 * decides from the raw line whether the entry is a directory. RemoteFile is a value type that
 * carries such an entry together with its raw listing line.
 */
using System;
using System.Text.RegularExpressions;

namespace BRASATEC.ZaldeVia {
	internal struct RemoteFile {
		public readonly string Name;
		public readonly bool IsDirectory;
		public readonly UnixFilePermissions Permissions;
		public readonly string FtpOutputString;

		public RemoteFile(string name, bool isDirectory, UnixFilePermissions permissions, string ftpOutputString) {
			Name = name;
			IsDirectory = isDirectory;
			Permissions = permissions;
			FtpOutputString = ftpOutputString;
		}

		public override string ToString() {
			return String.Format("RemoteFile(Name = {0}, Directory = {1}, Permissions = {2}, OutputString = {3})", Name, IsDirectory, Permissions.OrdString, FtpOutputString);
		}
	}

	internal class FileMatcher {
		private readonly Predicate<string> m_oComparer;
		private readonly Regex m_rxFileMatcher;

		public bool IsDirectory(string strFile) {
			return m_oComparer(strFile);
		}

		public string ExtractFileName(string strFile) {
			return m_rxFileMatcher.Match(strFile).Groups["filename"].Value;
		}

		public string ExtractLinkName(string strFile) {
			var m = m_rxFileMatcher.Match(strFile);
			// When the line has no link part, the group does not match and its Value is an empty
			// string.
			if(m.Groups["linkname"] != null) return m.Groups["linkname"].Value;
			return null;
		}

		public FileMatcher(bool bUseWindowsListings) {
			if(bUseWindowsListings) {
				// Expects three date numbers, a time with AM or PM, then a size or a dir, junction
				// or symlink tag. A trailing bracketed target is split off as the link name.
				m_rxFileMatcher = new Regex(@"^(?:\d+[/\-]?){3,3}\s+[0-9:]+\s*[AaPp][Mm]\s+(?>[\d,]+|\<(?:dir|junction|symlink)>)\s+(?:(?<filename>.*?)\s+\[(?<linkname>[^\]]+)\]|(?<filename>.*))$", RegexOptions.Compiled | RegexOptions.IgnoreCase);
				// This check is case-sensitive, so only uppercase DIR or JUNCTION counts, and
				// symlink entries are not treated as directories.
				m_oComparer = s => Regex.IsMatch(s, @"<(?:DIR|JUNCTION)>");
			} else {
				// Expects a ten-character mode field, a link count, one or two owner or group
				// words, a size, and a date with an optional year or time. Text after " ->"
				// becomes the link name.
				m_rxFileMatcher = new Regex(@"^.{10,10}\s+\d+\s+(?:[\w-.!()?`~\[\]]+\s+){1,2}\d+\s+(?>[0-9\-]+|\w+\s+\d{1,2}(?:\s+\d{4,4})?)(?:\s+[0-9:]+)?\s+(?:(?<filename>.*?)\s+->(?<linkname>.*)|(?<filename>.*))$", RegexOptions.Compiled);
				// A directory line starts with the d of its mode string, as in drwxr-xr-x.
				m_oComparer = s => s.Length > 0 && s[0] == 'd';
			}
		}
	}
}
