using System;

namespace BRASATEC.ZaldeVia
{
	public class CPrintStudySettings : IPersistant
	{
		#region Member Variables

		/// <summary>
		/// The current version of the study file.  This is saved into the file.
		/// If something changes within the file, increment the version.
		/// </summary>
		private const int CurrentVersion = 1;

		#endregion

		#region Load
		/// <summary>
		/// Load the object with the given file stream.
		/// </summary>
		/// <param name="oStudyFile">The Study File information</param>
		public void Load(CStudyFile oStudyFile)
		{
			// Version 1 is the only accepted version; any other value throws with the stream's
			// current line number.
			int lVersion = oStudyFile.Stream.ReadLineInt32();
			Action<CStudyFile> oReadAction;
			bool bFailCheck = true;

			// handle the various file versions
			if (lVersion == CurrentVersion)
			{
				oReadAction = ReadStudyFileCurrentVersion;
				bFailCheck = false;
			}
			else
			{
				// Because unknown versions throw here, the ShouldConvert prompt below is never
				// reached for this class.
				throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}

			// if we failed and the user cancels
			if (bFailCheck && oStudyFile.ShouldConvert() == false)
				throw new StudyConversionCancelException("The study load has been canceled.");

			// read the data
			oReadAction(oStudyFile);
		}

		/// <summary>
		/// Save the print settings to the study file.
		/// </summary>
		/// <param name="oStudyFile">The Study File information</param>
		public void Save(CStudyFile oStudyFile)
		{
			// Save the Version
			oStudyFile.Stream.WriteLine((int)CurrentVersion);
			// Field order must stay in step with ReadStudyFileCurrentVersion: flag, three enums as
			// ints, then three strings.
			oStudyFile.Stream.WriteLine(AutoOpenFile);
			oStudyFile.Stream.WriteLine((int)PrintMethod);
			oStudyFile.Stream.WriteLine((int)TextType);
			oStudyFile.Stream.WriteLine((int)GraphicalType);
			oStudyFile.Stream.WriteLine(Path);
			oStudyFile.Stream.WriteLine(TextFile);
			oStudyFile.Stream.WriteLine(GraphicalFile);
		}

		/// <summary>
		/// Read the study file.
		/// </summary>
		/// <param name="oStudyFile">The Study File information</param>
		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			// Load the items from the file
			AutoOpenFile = oStudyFile.Stream.ReadLineBoolean();
			// Enum values are cast from stored ints without a range check, so an unknown number
			// loads as an undefined enum value.
			PrintMethod = (EPrintMethod.Enum)oStudyFile.Stream.ReadLineInt32();
			TextType = (EPrintToTextFileType.Enum)oStudyFile.Stream.ReadLineInt32();
			GraphicalType = (EPrintToGraphicalFileType.Enum)oStudyFile.Stream.ReadLineInt32();
			// Each path is read as a single line, so a value containing a line break would shift
			// every later field.
			Path = oStudyFile.Stream.ReadLine();
			TextFile = oStudyFile.Stream.ReadLine();
			GraphicalFile = oStudyFile.Stream.ReadLine();
		}

		#endregion

		#region Properties
		public bool AutoOpenFile { get; set; }
		public string GraphicalFile { get; set; }
		public EPrintToGraphicalFileType.Enum GraphicalType { get; set; }
		public string Path { get; set; }
		public EPrintMethod.Enum PrintMethod { get; set; }
		public string TextFile { get; set; }
		public EPrintToTextFileType.Enum TextType { get; set; }
		#endregion

		#region Constructors/Destructors
		/// <summary>
		/// Initializes a new instance of the CPrintStudySettings class.
		/// Set the defaults based on the defaults found in the legacy program.
		/// </summary>
		public CPrintStudySettings()
		{
			// Defaults: open the file after printing, use text output, and leave the paths empty.
			AutoOpenFile = true;
			PrintMethod = EPrintMethod.Enum.TEXT;
			TextType = EPrintToTextFileType.Enum.TEXT;
			GraphicalType = EPrintToGraphicalFileType.Enum.PDF;
			Path = "";
			TextFile = "";
			GraphicalFile = "";
		}
		#endregion
	}
}
