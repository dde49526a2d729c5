using System;
using System.Collections;
using System.Collections.Generic;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Represents a conditional relationship between attributes.
    /// </summary>
    public interface ICondRel
    {
        /// <summary>Gets the number of attributes in the relationship.</summary>
        int AttributeCount { get; }

        /// <summary>Gets the index of an attribute in the relationship.</summary>
        int GetAttributeIndex(int lIndex);

        /// <summary>Gets or sets the attribute label.</summary>
        string AttributeLabel { get; set; }

        /// <summary>Gets the conditional text for a combination of levels.</summary>
        string GetConditionalText(CTuple oTuple);

        /// <summary>Sets the conditional text for a combination of levels.</summary>
        void SetConditionalText(CTuple oTuple, string strValue);

        /// <summary>Gets the question offset of a conditional text.</summary>
        int GetConditionalTextQstOffset(CTuple oTuple);

        /// <summary>Sets the question offset of a conditional text.</summary>
        void SetConditionalTextQstOffset(CTuple oTuple, int lValue);

        /// <summary>Returns whether an attribute is part of the relationship.</summary>
        bool GetContainsAttribute(int lAttributeIndex);

        /// <summary>Returns whether a level is part of the relationship.</summary>
        bool GetContainsLevel(int lAttributeIndex, int lLevelIndex);

        /// <summary>Gets the relationship type.</summary>
        EConditionalRelationshipType.Enum RelationshipType { get; }

        /// <summary>Gets or sets the index of the replaced attribute.</summary>
        int ReplacedAttributeIdx { get; set; }

        /// <summary>Creates an exact copy of the relationship.</summary>
        ICondRel Clone();

        /// <summary>Gets the next conditional text.</summary>
        bool GetNextText(ref CTuple oTuple, ref string strText);

        /// <summary>Gets the number of conditional text rows.</summary>
        int GetNumConditionalTextRows(CAttributeManager oAttMgr, bool IsCBCAltSpec, bool IsCBCPartialProfile, int startIdx, int endIdx, CAttributeListManager oAttributeListManager = null);

        /// <summary>
        /// These handlers keep the relationship's attribute and level indices in step when the
        /// attribute manager inserts, moves or removes an attribute or level, so each must be
        /// called for every such change.
        /// </summary>
        void HandleInsertAttribute(int lAttributeIndex);
        /// <summary>
        /// Level changes take both the attribute index and the level index, because level indices
        /// count from the start within each attribute.
        /// </summary>
        void HandleInsertLevel(int lAttIdx, int lLevIdx);
        void HandleMoveAttributeDown(int lIdx);
        void HandleMoveAttributeUp(int lIdx);
        /// <summary>
        /// A move swaps the level with its neighbour within the same attribute; stored conditional
        /// texts keyed by CTuple need to follow the levels they describe.
        /// </summary>
        void HandleMoveLevelDown(int lAttIdx, int lLevIdx);
        void HandleMoveLevelUp(int lAttIdx, int lLevIdx);
        /// <summary>
        /// Removing an attribute or level shifts all later indices down by one, so texts keyed on
        /// the removed index are dropped and later ones are renumbered.
        /// </summary>
        void HandleRemoveAtt(int lIdx);
        void HandleRemoveLev(int lAttIdx, int lLevIdx);

        /// <summary>Initializes the conditional text table.</summary>
        void InitializeTable(IList<int> colAttributeIndices);

        /// <summary>Initializes the conditional text iterator.</summary>
        void InitializeTextIterator(CLongArray oLevelCounts);

        /// <summary>Returns whether an attribute is being replaced.</summary>
        bool IsAttributeBeingReplaced(int lAttributeIndex);

        /// <summary>Gets the relationship for questionnaire preview.</summary>
        IQstItem GetQstObject(CLongArray oLevelCounts, IExercise oEx, CAttributeListManager oManager = null);

        /// <summary>Gets the relationship with attribute labels for questionnaire preview.</summary>
        IQstItem GetQstObjectWithAttributeLabels(CLongArray oLevelCounts, CSymbolTables oSymbolTables, IExercise oExercise, CAttributeListManager oAttributeListManager = null);

        /// <summary>Loads the relationship from a study file (ZaldeVia).</summary>
        void Load(CStudyFile oStudyFile);

        /// <summary>Saves the relationship to a study file (ZaldeVia).</summary>
        void Save(CStudyFile oStudyFile);

        /// <summary>Prints the relationship to a print to file object.</summary>
        void PrintToFile(IPrintToFile oFile, Hashtable dictSettings, bool bForce);

        /// <summary>Verifies the relationship.</summary>
        void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix);
    }

    /// <summary>
    /// Provides functionality to the conditional relationships UI to customize its appearance.
    /// </summary>
    public interface ICondRelUIUser
    {
        /// <summary>Gets the help ID.</summary>
        string HelpId { get; }

        /// <summary>Gets whether the attribute label is enabled.</summary>
        int AttributeLabelEnabled { get; }

        /// <summary>Warns that changing conditional relationships invalidates data.</summary>
        bool WarnCondRelInvalidateData();
    }
}
