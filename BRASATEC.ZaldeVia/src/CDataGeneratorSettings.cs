/*
 * Holds the options for a generated-response run and stores them in two ways: as a versioned
 * line-by-line block in a study file through Save and Load, and through .NET binary serialization
 * through GetObjectData and the SerializationInfo constructor. Load reads a version line and sends
 * it to the reader for that layout, asking before it converts an older file. Both paths flatten
 * DefinedValues into a count followed by indexed key/value entries, and Clone copies that
 * dictionary so the two objects can be edited separately.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Runtime.Serialization;

namespace BRASATEC.ZaldeVia {
[Serializable]
public class CDataGeneratorSettings : StorableModel<CDataGeneratorSettings> {
	/// <summary>
	/// Save writes this version number first, and Load treats 2 as the current layout, so any
	/// change to Save's field order or encoding needs a matching reader and Load case.
	/// </summary>
	private const int CurrentVersion = 2;
	public int AnswerRate { get; set; }
	public int CompletionRate { get; set; }
	public Dictionary<string, string> DefinedValues { get; private set; }
	public bool RemoveRandomization { get; set; }
	public bool RemoveSkipLogic { get; set; }
	public bool ShowQuestionNames { get; set; }
	public bool ShowVariableNames { get; set; }
	public int SimultaneousRespondents { get; set; }
	public string StartingRespondentNumber { get; set; }
	public string StartQuestion { get; set; }
	public int TotalRespondents { get; set; }
	public string Url { get; set; }
	public bool UseBrowser { get; set; }
	public bool UseDefinedValues { get; set; }
	public bool UseStartingRespondentNumber { get; set; }
	public bool UseStartQuestion { get; set; }
	/// <summary>
	/// ShowQuestionNames, ShowVariableNames and UseBrowser stay false because they are never set
	/// here. SimultaneousRespondents defaults to the machine's logical processor count, for example
	/// 8 on an eight-thread machine.
	/// </summary>
	public CDataGeneratorSettings() {
		AnswerRate = 70;
		CompletionRate = 100;
		DefinedValues = new Dictionary<string, string>();
		RemoveRandomization = false;
		RemoveSkipLogic = false;
		SimultaneousRespondents = Environment.ProcessorCount;
		StartingRespondentNumber = "";
		StartQuestion = "";
		TotalRespondents = 1;
		Url = "";
		UseDefinedValues = false;
		UseStartingRespondentNumber = false;
		UseStartQuestion = false;
	}
	/// <summary>
	/// Rebuilds an instance from the keys that GetObjectData writes. SerializationInfo throws if a
	/// key is missing, so the names here and there must match exactly.
	/// </summary>
	public CDataGeneratorSettings(SerializationInfo info, StreamingContext context) {
		AnswerRate = info.GetInt32("AnswerRate");
		CompletionRate = info.GetInt32("CompletionRate");
		// Entries come back in index order. For example, a count of 2 reads DefinedValues0Key and
		// DefinedValues0Value, then DefinedValues1Key and DefinedValues1Value. A repeated key
		// makes Add throw.
		int iCount = info.GetInt32("DefinedValuesCount");
		DefinedValues = new Dictionary<string, string>();
		for(int iIndex = 0; iIndex < iCount; ++iIndex) {
			string strKey = info.GetString("DefinedValues" + iIndex + "Key");
			string strValue = info.GetString("DefinedValues" + iIndex + "Value");
			DefinedValues.Add(strKey, strValue);
		}
		RemoveRandomization = info.GetBoolean("RemoveRandomization");
		RemoveSkipLogic = info.GetBoolean("RemoveSkipLogic");
		SimultaneousRespondents = info.GetInt32("SimultaneousRespondents");
		ShowQuestionNames = info.GetBoolean("ShowQuestionNames");
		ShowVariableNames = info.GetBoolean("ShowVariableNames");
		StartingRespondentNumber = info.GetString("StartingRespondentNumber");
		StartQuestion = info.GetString("StartQuestion");
		TotalRespondents = info.GetInt32("TotalRespondents");
		Url = info.GetString("Url");
		UseBrowser = info.GetBoolean("UseBrowser");
		UseDefinedValues = info.GetBoolean("UseDefinedValues");
		UseStartingRespondentNumber = info.GetBoolean("UseStartingRespondentNumber");
		UseStartQuestion = info.GetBoolean("UseStartQuestion");
	}
	public override void Load(CStudyFile oStudyFile) {
		Action<CStudyFile> funcActionToUse;
		bool bPromptOnConvert = true;
		// The first line of the block is the layout version, and it picks the reader before any
		// setting is changed.
		int iVersion = oStudyFile.Stream.ReadLineInt32();
		switch(iVersion) {
		case 1: funcActionToUse = ReadStudyFileVersion1; break;
		case 2:
			funcActionToUse = ReadStudyFileCurrentVersion;
			bPromptOnConvert = false;
			break;
		default: throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
		}
		// Only the older layout asks the study file for permission. A refusal throws before any
		// field is read, so the current values stay as they were.
		if(bPromptOnConvert) {
			if(!oStudyFile.ShouldConvert()) throw new StudyConversionCancelException("The study load has been canceled.");
		}
		funcActionToUse(oStudyFile);
	}
	/// <summary>
	/// Writes CurrentVersion, then every setting in the fixed order that
	/// ReadStudyFileCurrentVersion reads them, so the two must match field for field.
	/// </summary>
	public override void Save(CStudyFile oStudyFile) {
		oStudyFile.Stream.WriteLine(CurrentVersion);
		oStudyFile.Stream.WriteLine(AnswerRate);
		oStudyFile.Stream.WriteLine(CompletionRate);
		oStudyFile.Stream.WriteLine(DefinedValues.Count);
		// Each entry is written as its key on one line and its value as a text block, and
		// ReadStudyFileCurrentVersion reads it back with ReadTextBlock.
		foreach(KeyValuePair<string, string> kv in DefinedValues) {
			oStudyFile.Stream.WriteLine(kv.Key);
			oStudyFile.Stream.WriteTextBlock(kv.Value);
		}
		oStudyFile.Stream.WriteLine(RemoveRandomization);
		oStudyFile.Stream.WriteLine(RemoveSkipLogic);
		oStudyFile.Stream.WriteLine(SimultaneousRespondents);
		oStudyFile.Stream.WriteLine(ShowQuestionNames);
		oStudyFile.Stream.WriteLine(ShowVariableNames);
		oStudyFile.Stream.WriteLine(StartingRespondentNumber);
		oStudyFile.Stream.WriteLine(StartQuestion);
		oStudyFile.Stream.WriteLine(TotalRespondents);
		oStudyFile.Stream.WriteLine(Url);
		oStudyFile.Stream.WriteLine(UseBrowser);
		oStudyFile.Stream.WriteLine(UseDefinedValues);
		oStudyFile.Stream.WriteLine(UseStartingRespondentNumber);
		oStudyFile.Stream.WriteLine(UseStartQuestion);
	}
	public override void GetObjectData(SerializationInfo info, StreamingContext context) {
		info.AddValue("AnswerRate", AnswerRate);
		info.AddValue("CompletionRate", CompletionRate);
		info.AddValue("DefinedValuesCount", DefinedValues.Count);
		// The running index gives each dictionary entry its own pair of key names, numbered from 0
		// in enumeration order.
		int iIndex = 0;
		foreach(KeyValuePair<string, string> kv in DefinedValues) {
			info.AddValue("DefinedValues" + iIndex + "Key", kv.Key);
			info.AddValue("DefinedValues" + iIndex + "Value", kv.Value);
			++iIndex;
		}
		info.AddValue("RemoveRandomization", RemoveRandomization);
		info.AddValue("RemoveSkipLogic", RemoveSkipLogic);
		info.AddValue("SimultaneousRespondents", SimultaneousRespondents);
		info.AddValue("ShowQuestionNames", ShowQuestionNames);
		info.AddValue("ShowVariableNames", ShowVariableNames);
		info.AddValue("StartingRespondentNumber", StartingRespondentNumber);
		info.AddValue("StartQuestion", StartQuestion);
		info.AddValue("TotalRespondents", TotalRespondents);
		info.AddValue("Url", Url);
		info.AddValue("UseBrowser", UseBrowser);
		info.AddValue("UseDefinedValues", UseDefinedValues);
		info.AddValue("UseStartingRespondentNumber", UseStartingRespondentNumber);
		info.AddValue("UseStartQuestion", UseStartQuestion);
	}
	/// <summary>
	/// Reads the layout that Save writes. DefinedValues is cleared first so the loaded entries
	/// replace any existing ones instead of adding to them.
	/// </summary>
	private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile) {
		AnswerRate = oStudyFile.Stream.ReadLineInt32();
		CompletionRate = oStudyFile.Stream.ReadLineInt32();
		DefinedValues.Clear();
		int iDefinedValueCount = oStudyFile.Stream.ReadLineInt32();
		for(int iIndex = 0; iIndex < iDefinedValueCount; ++iIndex) {
			// Arguments are evaluated left to right, so the key line is read before the value text
			// block. A duplicate key makes Dictionary.Add throw and stops the load partway
			// through.
			DefinedValues.Add(oStudyFile.Stream.ReadLine(), oStudyFile.Stream.ReadTextBlock());
		}
		RemoveRandomization = oStudyFile.Stream.ReadLineBoolean();
		RemoveSkipLogic = oStudyFile.Stream.ReadLineBoolean();
		SimultaneousRespondents = oStudyFile.Stream.ReadLineInt32();
		ShowQuestionNames = oStudyFile.Stream.ReadLineBoolean();
		ShowVariableNames = oStudyFile.Stream.ReadLineBoolean();
		StartingRespondentNumber = oStudyFile.Stream.ReadLine();
		StartQuestion = oStudyFile.Stream.ReadLine();
		TotalRespondents = oStudyFile.Stream.ReadLineInt32();
		Url = oStudyFile.Stream.ReadLine();
		UseBrowser = oStudyFile.Stream.ReadLineBoolean();
		UseDefinedValues = oStudyFile.Stream.ReadLineBoolean();
		UseStartingRespondentNumber = oStudyFile.Stream.ReadLineBoolean();
		UseStartQuestion = oStudyFile.Stream.ReadLineBoolean();
	}
	/// <summary>
	/// Reads the older layout, which matches the current one except that each defined value is a
	/// single line instead of a text block.
	/// </summary>
	private void ReadStudyFileVersion1(CStudyFile oStudyFile) {
		AnswerRate = oStudyFile.Stream.ReadLineInt32();
		CompletionRate = oStudyFile.Stream.ReadLineInt32();
		DefinedValues.Clear();
		int iDefinedValueCount = oStudyFile.Stream.ReadLineInt32();
		for(int iIndex = 0; iIndex < iDefinedValueCount; ++iIndex) {
			DefinedValues.Add(oStudyFile.Stream.ReadLine(), oStudyFile.Stream.ReadLine());
		}
		RemoveRandomization = oStudyFile.Stream.ReadLineBoolean();
		RemoveSkipLogic = oStudyFile.Stream.ReadLineBoolean();
		SimultaneousRespondents = oStudyFile.Stream.ReadLineInt32();
		ShowQuestionNames = oStudyFile.Stream.ReadLineBoolean();
		ShowVariableNames = oStudyFile.Stream.ReadLineBoolean();
		StartingRespondentNumber = oStudyFile.Stream.ReadLine();
		StartQuestion = oStudyFile.Stream.ReadLine();
		TotalRespondents = oStudyFile.Stream.ReadLineInt32();
		Url = oStudyFile.Stream.ReadLine();
		UseBrowser = oStudyFile.Stream.ReadLineBoolean();
		UseDefinedValues = oStudyFile.Stream.ReadLineBoolean();
		UseStartingRespondentNumber = oStudyFile.Stream.ReadLineBoolean();
		UseStartQuestion = oStudyFile.Stream.ReadLineBoolean();
	}
	/// <summary>
	/// MemberwiseClone copies every scalar and string property, and only DefinedValues is a shared
	/// reference. It therefore gets a new dictionary with the same entries, so edits to the clone's
	/// values leave the original unchanged.
	/// </summary>
	public override CDataGeneratorSettings Clone() {
		CDataGeneratorSettings oCloned = (CDataGeneratorSettings)MemberwiseClone();
		oCloned.DefinedValues = new Dictionary<string, string>(DefinedValues);
		return oCloned;
	}
}
}
