/*
 * Holds the ACBC settings for one attribute: two include flags, a sequence order, a preference
 * order and one price string per level, on top of the state kept by CBaseAttribute. The data is
 * stored in two ways: binary serialization, where GetObjectData is paired with the serialization
 * constructor, and a line-based study file stream. Save writes version 5 and then the base data.
 * Load reads the version number and picks a reader for it, and for any older version it asks
 * ShouldConvert before reading any field. Only the version 5 reader goes on to base.Load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia
{
	[Serializable] public class CAcbcAttribute : CBaseAttribute
	{
		/// <summary>
		/// Save writes this number as the first line, and Load accepts it only through case 5, so
		/// the two must change together.
		/// </summary>
		const int CurrentVersion = 5;

		#region Properties
		public override EAttributeType.Enum AttributeType
		{
			get { return EAttributeType.Enum.ACBC; }
		}

		public bool IncludeInByo { get; set; }
		public bool IncludeInMustHavesUnacceptables { get; set; }
		public List<string> LevelPrices { get; set; }
		public EAprioriRanking.Enum PreferenceOrder { get; set; }
		public ESequenceOrder.Enum SequenceOrder { get; set; }
		#endregion

		/// <summary>
		/// The keys written here must match the keys that the serialization constructor reads back.
		/// </summary>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("IncludeInByo", IncludeInByo);
			info.AddValue("IncludeInMustHavesUnacceptables", IncludeInMustHavesUnacceptables);
			info.AddValue("LevelListName", LevelListName);
			info.AddValue("SequenceOrder", SequenceOrder);
			info.AddValue("PreferenceOrder", PreferenceOrder);
			info.AddValue("LevelPrices", LevelPrices);
		}

		#region File Functions
		public override void Load(CStudyFile oStudyFile)
		{
			int iVersion = oStudyFile.Stream.ReadLineInt32();
			Action<CStudyFile> action;
			// Every version except the current one counts as a conversion and needs the user's
			// consent before it is read.
			bool shouldConvert = true;
			switch (iVersion)
			{
				case 5:
					action = ReadStudyFileCurrentVersion;
					shouldConvert = false;
					break;
				case 4:
					action = ReadStudyFileVersion4;
					break;
				case 3:
					action = ReadStudyFileVersion3;
					break;
				case 2:
					// Versions 2 and 1 read nothing more from the stream here, so once conversion
					// is allowed the attribute keeps its current values.
					action = file =>
						{
						};
					break;
				case 1:
					action = file =>
						{
						};
					break;
				default:
					// Stream.Line puts the position of the bad version line into the message.
					throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}
			// The check runs before any field is read, so a cancel leaves the attribute unchanged
			// and the stream just past the version line.
			if (shouldConvert && !oStudyFile.ShouldConvert())
			{
				throw new StudyConversionCancelException("The study load has been canceled.");
			}
			action(oStudyFile);
		}

		public override void Save(CStudyFile oStudyFile)
		{
			oStudyFile.Stream.WriteLine(CurrentVersion);

			// The order of these writes is the file layout, and ReadStudyFileCurrentVersion must
			// read the fields in the same order.
			oStudyFile.Stream.WriteLine(LevelListName);
			oStudyFile.Stream.WriteLine((int)SequenceOrder);
			oStudyFile.Stream.WriteLine((int)PreferenceOrder);
			oStudyFile.Stream.WriteLine(IncludeInByo);
			oStudyFile.Stream.WriteLine(IncludeInMustHavesUnacceptables);
			oStudyFile.Stream.WriteLine(LevelPrices.Count);
			for (int iLevelIndex = 0; iLevelIndex < LevelPrices.Count; iLevelIndex++)
				oStudyFile.Stream.WriteTextBlock(LevelPrices[iLevelIndex]);

			// The base attribute's data comes after the ACBC fields, so a reader must consume
			// these fields before it calls base.Load.
			base.Save(oStudyFile);
		}

		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			LevelListName = oStudyFile.Stream.ReadLine();
			SequenceOrder = (ESequenceOrder.Enum) oStudyFile.Stream.ReadLineInt32();
			PreferenceOrder = (EAprioriRanking.Enum) oStudyFile.Stream.ReadLineInt32();
			IncludeInByo = oStudyFile.Stream.ReadLineBoolean();
			IncludeInMustHavesUnacceptables = oStudyFile.Stream.ReadLineBoolean();
			int lPriceLevelCount = oStudyFile.Stream.ReadLineInt32();

			// Clearing the list first means a second load replaces the prices rather than
			// appending to them.
			LevelPrices.Clear();
			for (int iPriceLevelIndex = 0; iPriceLevelIndex < lPriceLevelCount; iPriceLevelIndex++)
				LevelPrices.Add(oStudyFile.Stream.ReadTextBlock());

			base.Load(oStudyFile);
		}

		/// <summary>
		/// Uses the same field layout as version 5, but no base data follows it in the stream.
		/// </summary>
		void ReadStudyFileVersion4(CStudyFile oStudyFile)
		{
			LevelListName = oStudyFile.Stream.ReadLine();
			SequenceOrder = (ESequenceOrder.Enum) oStudyFile.Stream.ReadLineInt32();
			PreferenceOrder = (EAprioriRanking.Enum) oStudyFile.Stream.ReadLineInt32();
			IncludeInByo = oStudyFile.Stream.ReadLineBoolean();
			IncludeInMustHavesUnacceptables = oStudyFile.Stream.ReadLineBoolean();
			int lPriceLevelCount = oStudyFile.Stream.ReadLineInt32();

			LevelPrices.Clear();
			for (int iPriceLevelIndex = 0; iPriceLevelIndex < lPriceLevelCount; iPriceLevelIndex++)
				LevelPrices.Add(oStudyFile.Stream.ReadTextBlock());
		}

		/// <summary>
		/// Version 3 has no IncludeInMustHavesUnacceptables line, so that flag keeps its existing
		/// value, which is true after the default constructor.
		/// </summary>
		void ReadStudyFileVersion3(CStudyFile oStudyFile)
		{
			LevelListName = oStudyFile.Stream.ReadLine();
			SequenceOrder = (ESequenceOrder.Enum)oStudyFile.Stream.ReadLineInt32();
			PreferenceOrder = (EAprioriRanking.Enum)oStudyFile.Stream.ReadLineInt32();
			IncludeInByo = oStudyFile.Stream.ReadLineBoolean();
			int lPriceLevelCount = oStudyFile.Stream.ReadLineInt32();

			LevelPrices.Clear();
			for (int iPriceLevelIndex = 0; iPriceLevelIndex < lPriceLevelCount; iPriceLevelIndex++)
				LevelPrices.Add(oStudyFile.Stream.ReadTextBlock());
		}
		#endregion

		public override CBaseAttribute Clone()
		{
			// AltSpecDesigns is rebuilt with a new SortedSet for each key, so changing a set in
			// the clone does not touch the original.
			return new CAcbcAttribute
			{	
				IncludeInByo = this.IncludeInByo,
				IncludeInMustHavesUnacceptables = this.IncludeInMustHavesUnacceptables,
				SequenceOrder = this.SequenceOrder,
				PreferenceOrder = this.PreferenceOrder,
				LevelListName = LevelListName,
				LevelPrices = LevelPrices.Clone(),
				AltSpecDesigns = new SortedDictionary<int, SortedSet<int>>(
					AltSpecDesigns.ToDictionary(kvp => kvp.Key, kvp => new SortedSet<int>(kvp.Value))),
				MissingLevelText = MissingLevelText
			};
		}

		#region Methods
		/// <summary>
		/// Returns true at the first level whose trimmed price is a nonzero number or any
		/// non-numeric text. For example, ["0", "abc"] is true because of "abc", while ["0", "  "]
		/// is false once "0" converts to 0 and the blank trims to "". An empty list is false.
		/// </summary>
		public bool HasNonZeroLevelPrices()
		{
			foreach (string strPriceLevel in LevelPrices)
			{
				string strPriceLevelTrim = strPriceLevel.Trim();
				double dValue;
				bool bConverted = GlobalMethods.IsDouble(strPriceLevelTrim, out dValue, false);
				if (bConverted)
				{
					// if one is numeric and it's non zero, return true
					if (dValue != 0)
						return true;
				}
				else
				{
					// if we get here the price level is not numeric
					// if there's text, return true
					if (strPriceLevelTrim != "")
						return true;
				}
			}
			return false;
		}
		#endregion

		#region Study File Convertors
		/// <summary>
		/// Reads its own version number, dispatches to the version 1 or version 2 layout, and hands
		/// the stored attribute list index back through the ref parameter.
		/// </summary>
		public void ReadStudyFilePriorVersion(CStudyFile oStudyFile, ref int lAttributeListIndex)
		{
			int lVersion = oStudyFile.Stream.ReadLineInt32();
			switch (lVersion)
			{
				case 1:
					ReadStudyFileVersion1(oStudyFile, out lAttributeListIndex);
					break;
				case 2:
					ReadStudyFileVersion2(oStudyFile, out lAttributeListIndex);
					break;
				default:
					throw new Exception(String.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}
		}

		/// <summary>
		/// Version 1 has no IncludeInByo line. AltSpecDesigns is emptied because this layout
		/// carries none.
		/// </summary>
		private void ReadStudyFileVersion1(CStudyFile oStudyFile, out int lAttributeListIndex)
		{
			lAttributeListIndex = oStudyFile.Stream.ReadLineInt32();

			LevelListName = oStudyFile.Stream.ReadLine();
			SequenceOrder = (ESequenceOrder.Enum)oStudyFile.Stream.ReadLineInt32();
			PreferenceOrder = (EAprioriRanking.Enum)oStudyFile.Stream.ReadLineInt32();
			int lPriceLevelCount = oStudyFile.Stream.ReadLineInt32();

			LevelPrices.Clear();
			AltSpecDesigns.Clear();
			for (int iPriceLevelIndex = 0; iPriceLevelIndex < lPriceLevelCount; iPriceLevelIndex++)
				LevelPrices.Add(oStudyFile.Stream.ReadTextBlock());
		}

		/// <summary>
		/// Version 2 differs from version 1 only by the IncludeInByo line after the preference
		/// order.
		/// </summary>
		private void ReadStudyFileVersion2(CStudyFile oStudyFile, out int lAttributeListIndex)
		{
			lAttributeListIndex = oStudyFile.Stream.ReadLineInt32();

			LevelListName = oStudyFile.Stream.ReadLine();
			SequenceOrder = (ESequenceOrder.Enum)oStudyFile.Stream.ReadLineInt32();
			PreferenceOrder = (EAprioriRanking.Enum)oStudyFile.Stream.ReadLineInt32();
			IncludeInByo = oStudyFile.Stream.ReadLineBoolean();
			int lPriceLevelCount = oStudyFile.Stream.ReadLineInt32();

			LevelPrices.Clear();
			AltSpecDesigns.Clear();
			for (int iPriceLevelIndex = 0; iPriceLevelIndex < lPriceLevelCount; iPriceLevelIndex++)
				LevelPrices.Add(oStudyFile.Stream.ReadTextBlock());
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Sets the defaults that the older readers rely on for fields their layouts lack.
		/// </summary>
		public CAcbcAttribute()
		{
			IncludeInByo = true;
			IncludeInMustHavesUnacceptables = true;
			SequenceOrder = ESequenceOrder.Enum.NONE;
			PreferenceOrder = EAprioriRanking.Enum.NONE;
			LevelPrices = new List<string>();
			MissingLevelText = "";
			AltSpecDesigns = new SortedDictionary<int, SortedSet<int>>();
		}

		/// <summary>
		/// Restores each field by the same key it was stored under. A missing key makes the
		/// SerializationInfo getter throw.
		/// </summary>
		public CAcbcAttribute(SerializationInfo info, StreamingContext context)
		{
			this.IncludeInByo = info.GetBoolean("IncludeInByo");
			this.IncludeInMustHavesUnacceptables = info.GetBoolean("IncludeInMustHavesUnacceptables");
			this.LevelListName = info.GetString("LevelListName");
			this.SequenceOrder = (ESequenceOrder.Enum)info.GetValue("SequenceOrder", typeof(ESequenceOrder.Enum));
			this.PreferenceOrder = (EAprioriRanking.Enum)info.GetValue("PreferenceOrder", typeof(EAprioriRanking.Enum));
			this.LevelPrices = (List<string>)info.GetValue("LevelPrices", typeof(List<string>));
			this.AltSpecDesigns = (SortedDictionary<int, SortedSet<int>>)info.GetValue("AltSpecDesigns", typeof(SortedDictionary<int, SortedSet<int>>));

			this.MissingLevelText = info.GetString("MissingLevelText");
		}
		#endregion
	}
}
