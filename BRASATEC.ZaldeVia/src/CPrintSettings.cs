/*
 * Keeps two flags, Checked and Expanded, and moves them between the object and several forms: a
 * versioned clipboard XML element, the line-based study file, .NET serialization, a clone and a
 * CCheckTreeViewNode. Save writes the version line and then the two flags, and
 * ReadStudyFileCurrentVersion must read them back in that same order. A new instance starts
 * checked and collapsed.
 */
using System;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
	[Serializable]
    public class CPrintSettings : DataClipboardModel<CPrintSettings>
    {
		public const string ClipboardXmlElementName = "printSettings";
	
		private const int m_lCurrentVersion = 1;

		private const string m_strClipboardXmlCurrentVersion = "1";

		public override string ElementName
		{
			get { return ClipboardXmlElementName; }
		}

		public override XElement GetElement()
		{
			return new XElement(ClipboardXmlElementName,
				new XAttribute("version", m_strClipboardXmlCurrentVersion),
				new XElement("checked", Checked),
				new XElement("expanded", Expanded));
		}

		public override void SetElement(XElement xml)
		{
			if (xml.Name == ClipboardXmlElementName)
			{
				// An element with a different name or version leaves both flags unchanged. A
				// missing version attribute throws a NullReferenceException. A missing checked or
				// expanded child throws when it is cast to bool.
				if (xml.Attribute("version").Value == m_strClipboardXmlCurrentVersion)
				{
					Checked = (bool)xml.Element("checked");
					Expanded = (bool)xml.Element("expanded");
				}
			}
		}

		public override void Load(CStudyFile oStudyFile)
		{
			// The version line comes before the data, so it must be read first to pick the reader.
			int lVersion = oStudyFile.Stream.ReadLineInt32();
			Action<CStudyFile> oReadAction = null;
			bool bFailCheck = true;

			// handle the various file versions
			if (lVersion == m_lCurrentVersion)
			{
				oReadAction = ReadStudyFileCurrentVersion;
				bFailCheck = false;
			}
			else
			{
				throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}

			// if we failed and the user cancels
			if (bFailCheck && oStudyFile.ShouldConvert() == false)
				throw new StudyConversionCancelException("The study load has been canceled.");

			// read the data
			oReadAction(oStudyFile);
		}

		public override void Save(CStudyFile oStudyFile)
		{
			oStudyFile.Stream.WriteLine((int) m_lCurrentVersion);
			oStudyFile.Stream.WriteLine((bool) Checked);
			oStudyFile.Stream.WriteLine((bool) Expanded);
		}

		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			Checked = oStudyFile.Stream.ReadLineBoolean();
			Expanded = oStudyFile.Stream.ReadLineBoolean();
		}

		public bool Checked { get; set; }
		public bool Expanded { get; set; }
		
		public override CPrintSettings Clone()
		{
			return new CPrintSettings()
			{
				Checked = Checked,
				Expanded = Expanded
			};
		}

		public CCheckTreeViewNode GetCheckTreeViewNode()
		{
			return new CCheckTreeViewNode() { Checked = Checked, Expanded = Expanded };
		}

		/// <summary>
		/// Returns true if either flag differed. For example, a node with Checked false applied to
		/// the default settings gives true.
		/// </summary>
		public bool SetCheckTreeViewNode(CCheckTreeViewNode oNode)
		{
			bool bChanged = false;

			if (Checked != oNode.Checked)
			{
				Checked = oNode.Checked;
				bChanged = true;
			}

			if (Expanded != oNode.Expanded)
			{
				Expanded = oNode.Expanded;
				bChanged = true;
			}

			return bChanged;
		}

		public CPrintSettings()
		{
			Checked = true;
			Expanded = false;
		}

		/// <summary>
		/// Reads the keys that GetObjectData writes, so the key names must match in both places.
		/// </summary>
		public CPrintSettings(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			Checked = info.GetBoolean("Checked");
			Expanded = info.GetBoolean("Expanded");
		}

		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue("Checked", Checked);
			info.AddValue("Expanded", Expanded);
		}
    }

}
