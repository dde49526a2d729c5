using System;
using System.Collections.Generic;
using System.Collections;

namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// Provides functionality for the items contained in the CStudy's list collection.
    /// This is the base interface for lists that can be used throughout a study.
    /// </summary>
    public interface IList : IClipboardXml
    {
        /// <summary>List type</summary>
        EListType.Enum ListType { get; }

        /// <summary>Gets or sets the list name.</summary>
        string Name { get; set; }

        /// <summary>Creates an exact copy of the list object.</summary>
        /// <returns>The created clone</returns>
        IList Clone();

        /// <summary>Determines whether a message invalidates the design file.</summary>
        /// <param name="enumMsg">The type of the message</param>
        /// <param name="varArgs">Arguement list</param>
        /// <returns>True if the message invalidates the design file</returns>
        bool DoesMessageInvalidate(EEventMessage.Enum enumMsg, object[] varArgs);

        /// <summary>
        /// Handles action message (EEventMessage).
        /// </summary>
        /// <param name="enumMsg">The type of the message</param>
        /// <param name="varArgs">The arguement list</param>
        void HandleActionMessage(EEventMessage.Enum enumMsg, object[] varArgs);

        /// <summary>Gets a list for questionnaire preview.</summary>
        /// <param name="oSymbolTables">The symbol tables that contain symbols</param>
        /// referenced by the list
        IQstItem GetQstObject(CSymbolTables oSymbolTables);

        /// <summary>Loads a list from a study file (ZaldeVia).</summary>
        /// <param name="oStudyFile">The study file</param>
        void Load(CStudyFile oStudyFile);

        /// <summary>Saves a list to a study file (ZaldeVia).</summary>
        /// <param name="oStudyFile">The study file</param>
        void Save(CStudyFile oStudyFile);

        /// <summary>Prepares a list for preview.</summary>
        /// <param name="oOrigStudy">The original study</param>
        /// <param name="oPreviewStudy">The preview study</param>
        void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy);

        /// <summary>Verifies a list and its items.</summary>
        /// <param name="oStudy">The study</param>
        /// <param name="oSymbolTables">The symbol tables</param>
        /// <param name="oResults">The verification results to add to</param>
        /// <param name="oUsedLists">All constructed lists used from question and global settings description fields</param>
        void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, HashSet<string> oUsedLists);
    }
}
