/*
 * A labelled set of filter strings with a report comment, which can be copied, compared and
 * serialized three ways. Binary serialization uses the keys Comment, Label and Filters. The study
 * file holds a version line, the label, the filter list and the comment. Clipboard XML is a
 * loopcolumnset element with a version attribute and label, filters and comment children. The
 * contract invariants require Label, Filters and Comment to be non-null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Diagnostics.Contracts;
using System.Xml.Linq;

namespace BRASATEC.ZaldeVia
{
	[Serializable]
	public class CLoopColumnSet : DataClipboardModel<CLoopColumnSet>, IEquatable<CLoopColumnSet>
	{
		/// <summary>A description of the column set.</summary>
		public string Label { get; set; }

		/// <summary>A collection of the filters making up this column set.</summary>
		public List<string> Filters { get; set; }

		/// <summary>Comment to be printed to report file.</summary>
		public string Comment { get; set; }

		/// <summary>
		/// Empty values satisfy the non-null invariants.
		/// </summary>
		public CLoopColumnSet()
		{
			Contract.Ensures(Invariant.Holds(this));

			this.Label = "";
			this.Filters = new List<string>();
			this.Comment = "";
		}

		/// <summary>
		/// Reads the same keys GetObjectData writes, so the two key lists must stay in step.
		/// </summary>
		public CLoopColumnSet(SerializationInfo info, StreamingContext context)
		{
			Contract.Requires(info != null);
			Contract.Ensures(Invariant.Holds(this));

			this.Comment = info.GetString("Comment");
			this.Label = info.GetString("Label");
			this.Filters = (List<string>)info.GetValue("Filters", typeof(List<string>));
		}

		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			Contract.Ensures(Invariant.Holds(this));

			info.AddValue("Comment", this.Comment);
			info.AddValue("Label", this.Label);
			info.AddValue("Filters", this.Filters);
		}

		/// <summary>
		/// The filter list is copied so that editing the clone's list leaves this one unchanged.
		/// </summary>
		public override CLoopColumnSet Clone()
		{
			Contract.Ensures(Invariant.Holds(this));
			Contract.Ensures(Contract.Result<CLoopColumnSet>() != null);

			return new CLoopColumnSet
			{
				Label = this.Label,
				Filters = new List<string>(this.Filters),
				Comment = this.Comment,
			};
		}

		/// <summary>
		/// Uses ordinal string equality and compares filters by position, so ["a","b"] and
		/// ["b","a"] are unequal. The count check runs first because Zip stops at the shorter list.
		/// </summary>
		public bool Equals(CLoopColumnSet oSet)
		{
			Contract.Ensures(Invariant.Holds(this));

			if (oSet == null)
			{
				return false;
			}

			else if (oSet.Comment != this.Comment)
			{
				return false;
			}

			else if (oSet.Label != this.Label)
			{
				return false;
			}

			else if (oSet.Filters.Count != this.Filters.Count)
			{
				return false;
			}

			return oSet.Filters
				.Zip(this.Filters, (o, f) => o == f)
				.All(x => x);
		}

		[ContractInvariantMethod]
		private void ObjectInvariant()
		{
			Contract.Invariant(this.Filters != null);
			Contract.Invariant(this.Label != null);
			Contract.Invariant(this.Comment != null);
		}

		//////////////////////
		//  Serialization
		//////////////////////

		public override void Load(CStudyFile oStudyFile)
		{
			Contract.Ensures(Invariant.Holds(this));

			// Only CurrentVersion is accepted; any other version throws before anything is read.
			int iVersion = oStudyFile.Stream.ReadLineInt32();

			Action<CStudyFile> oReadFunc;
			bool bConvert = true;

			switch (iVersion)
			{
				case CLoopColumnSet.CurrentVersion:
					oReadFunc = ReadStudyFileCurrentVersion;
					bConvert = false;
					break;
				default:
					throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
			}

			if (bConvert && !oStudyFile.ShouldConvert())
			{
				throw new StudyConversionCancelException("The study load has been canceled.");
			}

			oReadFunc(oStudyFile);
		}

		public override void Save(CStudyFile oStudyFile)
		{
			Contract.Ensures(Invariant.Holds(this));

			// The order must match ReadStudyFileCurrentVersion: label, filter list, comment.
			oStudyFile.Stream.WriteLine(CLoopColumnSet.CurrentVersion);
			oStudyFile.Stream.WriteLine(this.Label);
			oStudyFile.Stream.WriteLineList(this.Filters);
			oStudyFile.Stream.WriteLine(this.Comment);
		}

		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			this.Label = oStudyFile.Stream.ReadLine();
			this.Filters = oStudyFile.Stream.ReadLineList();
			this.Comment = oStudyFile.Stream.ReadLine();
		}
		
		/////////////////////////////////
		// clipboard xml serialization
		/////////////////////////////////
		private const int CurrentVersion = 1;
		/// <summary>
		/// Kept apart from the study-file version and compared as a string.
		/// </summary>
		private const string ClipboardXmlCurrentVersion = "1";
		public const string ClipboardXmlElementName = "loopcolumnset";

		public override string ElementName
		{
			get { return ClipboardXmlElementName; }
		}

		public override XElement GetElement()
		{
			Contract.Ensures(Invariant.Holds(this));
			Contract.Ensures(Contract.Result<XElement>() != null);
			// Each filter becomes one selectedfilter child, in list order.
			return new XElement(ClipboardXmlElementName,
				new XAttribute("version", ClipboardXmlCurrentVersion),
				new XElement("label", this.Label),
				new XElement("filters",
					Filters.Select(f => new XElement("selectedfilter", f))),
				new XElement("comment", this.Comment)
			);
		}

		public override void SetElement(XElement xml)
		{
			Contract.Requires(xml != null);
			Contract.Ensures(Invariant.Holds(this));

			// XML with another element name or version leaves the object unchanged without raising
			// an error.
			if (xml.Name == ClipboardXmlElementName &&
				xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
			{
				this.Label = xml.Element("label").Text();

				this.Comment = xml.Element("comment").Text();

				// Filters are replaced, not appended to.
				this.Filters = new List<string>();
				foreach (var e in xml.Element("filters").Elements("selectedfilter"))
				{
					this.Filters.Add(e.Text());
				}
			}
		}
	}
}
