using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;

namespace BRASATEC.ZaldeVia {
/// <summary>
/// Let's you check to make sure the category is in a list
/// </summary>
[Serializable]
public class CCategoryVerifier : CFieldVerifier {
	/// <summary>
	/// Actual value/name of the categories
	/// </summary>
	public List<KeyValuePair<string, int>> Categories { get; protected set; }
	/// <summary>
	/// Default constructor
	/// </summary>
	public CCategoryVerifier() {
		// Starts with no categories, so Verify rejects every value until some are added.
		Categories = new List<KeyValuePair<string, int>>();
	}
	/// <summary>
	/// Constructor
	/// </summary>
	public CCategoryVerifier(string strFieldType, params KeyValuePair<string, int>[] categories) {
		FieldType = strFieldType;
		// The params array is copied into a new list, so later changes to the array do not affect
		// this verifier.
		Categories = new List<KeyValuePair<string, int>>(categories);
	}
	/// <summary>
	/// Constructor for deserialization
	/// </summary>
	public CCategoryVerifier(SerializationInfo info, StreamingContext context) {
		// The key names must match those written in GetObjectData, e.g. "CategoryIndex 0 key".
		FieldType = info.GetString("FieldType");
		Categories = new List<KeyValuePair<string, int>>();
		int iCount = info.GetInt32("CategoryCount");
		for(int iIndex = 0; iIndex < iCount; ++iIndex) {
			string strKey = info.GetString("CategoryIndex " + iIndex + " key");
			int iValue = info.GetInt32("CategoryIndex " + iIndex + " value");
			Categories.Add(new KeyValuePair<string, int>(strKey, iValue));
		}
	}
	/// <summary>
	/// Used for displaying the accepted field types
	/// </summary>
	public override string DefinedValidString {
		get {
			StringBuilder builder = new StringBuilder(FieldType);
			// Lists the field type, then the valid numbers, then one "number=name" line per
			// category.
			builder.AppendFormat("\r\nValid Values: {0}", String.Join(", ", Categories.Select(v => v.Value)));
			builder.Append("\r\n" + string.Join("\r\n", Categories.Select(v => v.Value + "=" + v.Key)));
			return builder.ToString();
		}
	}
	/// <summary>
	/// Verifies the value
	/// </summary>
	/// <param name="value">Value to be verified</param>
	public override bool Verify(object value) {
		// Only the integer value is matched; category names are ignored. Convert.ToInt32 throws on
		// text that is not a number, and a null value converts to 0.
		int iValue = Convert.ToInt32(value);
		return Categories.Exists(v => v.Value == iValue);
	}
	/// <summary>
	/// Does a deep copy of the items in this instance and all its members
	/// </summary>
	/// <returns>Cloned values</returns>
	public override object Clone() {
		CCategoryVerifier oCloneVerifier = (CCategoryVerifier)MemberwiseClone();
		// The list is copied so the clone has its own list; the key/value pairs are immutable
		// structs.
		oCloneVerifier.Categories = new List<KeyValuePair<string, int>>(Categories);
		return oCloneVerifier;
	}
	/// <summary>
	/// Stores object in binary
	/// </summary>
	public override void GetObjectData(SerializationInfo info, StreamingContext context) {
		// Base data is stored first; FieldType is read back under the key "FieldType".
		base.GetObjectData(info, context);
		info.AddValue("CategoryCount", Categories.Count);
		for(int iIndex = 0; iIndex < Categories.Count; ++iIndex) {
			info.AddValue("CategoryIndex " + iIndex + " key", Categories[iIndex].Key);
			info.AddValue("CategoryIndex " + iIndex + " value", Categories[iIndex].Value);
		}
	}
}
}
