namespace BRASATEC.ZaldeVia
{
    #region Namespace Includes

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Linq;

    #endregion

    /// <summary>
    /// Summary description for CQuotaCellArray.
    /// </summary>
    [Serializable]
    public class CQuotaCellArray : DataClipboardModel<CQuotaCellArray>
    {
        
        #region Constants 

        #region Study File Version Constants

        /// <summary>
        /// Current study file version.
        /// </summary>
        private const int CurrentVersion = 1;
        
        #endregion

        #region Instance Variables

        // Internal list of CQuotaCell objects that this collection encapsulates.
        private List<CQuotaCell> m_aoQuotaCells;

        #endregion

        #region Clipboard XML Constants

        /// <summary>
        /// Current version of this class to use when persisting as XML data.
        /// </summary>
        private const string ClipboardXmlCurrentVersion = "1";

        /// <summary>
        /// Name to used for the element when this class is persisted as XML data.
        /// </summary>
        public const string ClipboardXmlElementName = "quotaCells";

        #endregion
        
        #endregion

        #region Public Interface

        #region Persistence & Cloning

        #region As XML (Clipboard)

        /// <summary>
        /// Gets the XML element name for the DataClipboardModel instance.
        /// </summary>
        /// <remarks>Base class will always return <see cref="String.Empty"/> so that it
        /// searches on the type name by default.</remarks>        
        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// Returns an XML element with the contents of the cell array. 
        /// </summary>
        /// <returns>An <see cref="XElement"/> that can be saved as an XML Document.</returns>
        public override XElement GetElement()
        {            
            // Set up the base element.
            XElement retVal = new XElement(ClipboardXmlElementName, 
                new XAttribute("version", ClipboardXmlCurrentVersion));
            
            // Add in each quota cell element.
            foreach(CQuotaCell oCell in m_aoQuotaCells)
            {
                // Each cell writes its own versioned element, so the array XML nests cell elements
                // under one versioned root.
                retVal.Add(oCell.GetElement());
            }

            return retVal;
        }

        /// <summary>
        /// Sets the elements of the cell array using the specified XML element.
        /// </summary>
        /// <param name="xml">The XML element to use when setting up the contents of the cell array.</param>
        /// <returns>No return value.</returns>
        public override void SetElement(XElement xml)
        {
            // If the name or version does not match, nothing is added; cells already in the list
            // are kept, because the list is not cleared first.
            if(xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                // Add in all the cells.
                foreach(XElement element in xml.Nodes())
                {                                                            
                    // Create the new cell.
                    CQuotaCell newItem = new CQuotaCell();
                    
                    // Set it's contents from the XML.
                    newItem.SetElement(element);
                    
                    // Add it to this list.
                    Add(newItem);
                }
            }
        }
        
        #endregion
        
        #region As Quotient SQX Object

        /// <summary>
        /// Returns a Quotient object containing the contents of the cell array.
        /// </summary>
        /// <param name="oSymbolTables"></param>
        /// <returns></returns>
        public IQstItem GetQstObject(CSymbolTables oSymbolTables)
        {            
            CQstItemList oQstItemList = new CQstItemList();
            
            // For each quota cell, create a quotient cell object and add it to an
            // item list that we'll return.
            foreach(CQuotaCell oQuotaCell in m_aoQuotaCells)
            {
                // The cast relies on CQuotaCell.GetQstObject always returning a CQstObject, which
                // it does.
                CQstObject oQstQuotaCell = (CQstObject) oQuotaCell.GetQstObject(oSymbolTables);
                oQstItemList.AddItem(oQstQuotaCell);
            }

            // Return the list as a Quotient object.
            return oQstItemList;
        }

        #endregion

        #region As Study File

        /// <summary>
        /// Load the contents of the cell array from an BRASATEC Web study file.
        /// </summary>
        /// <param name="oStudyFile"></param>        
        /// <returns></returns>
        public override void Load(CStudyFile oStudyFile)
        {
            // Get the current version from the study file.
            int lVersion = oStudyFile.Stream.ReadLineInt32();

            // Delegate for loading the study file based upon version.
            Action<CStudyFile> fnLoadFunc;

            // Set our delegatee's based upon what version we received.
            bool boRequireConversion = true;
            // Only version 1 is accepted; any other number throws, so the conversion prompt is
            // never reached.
            if (lVersion == CurrentVersion)
            {
                fnLoadFunc = ReadStudyFileCurrentVersion;                
                boRequireConversion = false;
            }            
            else
            {
                throw new Exception(string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line));
            }

            // Ask to convert if we need to.
            if(boRequireConversion && !oStudyFile.ShouldConvert())
            {
                throw new StudyConversionCancelException("The study load has been canceled.");
            }

            // Load in the file.
            fnLoadFunc(oStudyFile);
        }

        /// <summary>
        /// Save out the contents of the cell array to an BRASATEC Web study file.
        /// </summary>
        /// <param name="oStudyFile">Study file to save to.</param>
        /// <returns></returns>
        public override void Save(CStudyFile oStudyFile)
        {
            // Cell studyFileVersion.
            oStudyFile.Stream.WriteLine(CurrentVersion);

            // # of quota cells.
            oStudyFile.Stream.WriteLine(m_aoQuotaCells.Count);

            // Each cell...
            foreach(CQuotaCell oQuotaCell in m_aoQuotaCells)
            {
                oQuotaCell.Save(oStudyFile);
            }
        }

        private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
        {
            // A count of zero or less gives an empty list, because the loop below does not run.
            int lCellCount = oStudyFile.Stream.ReadLineInt32();

            // Initialize list to new capacity.
            m_aoQuotaCells = new List<CQuotaCell>();

            // Load up each quota cell...
            for (int lIndex = 0; lIndex < lCellCount; lIndex++)
            {
                // The cell is added before it is loaded, so if its Load throws, a half-read cell
                // stays in the list.
                m_aoQuotaCells.Add(new CQuotaCell());
                m_aoQuotaCells[lIndex].Load(oStudyFile);
            }
        }

        #endregion

        #region Validation Methods

        /// <summary>
        /// Validate the contents of the cell array; return any errors in an output list.
        /// </summary>
        /// <param name="oStudy"></param>
        /// <param name="oSymbolTables"></param>
        /// <param name="oResults"></param>
        /// <param name="strPrefix"></param>
        /// <returns></returns>
        public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables, CVerifyResultCollection oResults, string strPrefix)
        {
            foreach (CQuotaCell oQuotaCell in m_aoQuotaCells)
            {
              // All cells share the same prefix; each cell adds its own name to it.
              oQuotaCell.StudyVerify(oStudy, oSymbolTables, oResults, strPrefix);
            }
        }

        #endregion

        #endregion

        #region Misc

        /// <summary>
        /// Gets the count of the number of quota cells managed by the array.
        /// </summary>
        public int Count
        {
            get
            {
                return m_aoQuotaCells.Count;
            }
        }

        /// <summary>
        /// Accessor for the cell array, by index.
        /// </summary>
        /// <param name="lIndex"></param>
        /// <returns></returns>
        public CQuotaCell this[int lIndex]
        {
            get
            {                
                return m_aoQuotaCells[lIndex];                
            }
            set
            {                                
                // No check is made here for duplicate names or null; name lookups return the first
                // matching cell.
                m_aoQuotaCells[lIndex] = value;                
            }
        }

        /// <summary>
        /// Get a cell with the specified name, or null if no cell has the name.
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public CQuotaCell GetQuotaCellByName(string strName)
        {
            // The match is ordinal and case-sensitive. With duplicate names only the first cell is
            // found, and a cell whose Name is null throws here.
            return m_aoQuotaCells.Find(x => x.Name.Equals(strName));            
        }

        /// <summary>
        /// Find index of the quota cell with a specified name.
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        public int NameToIdx(string strName)
        {
            // Returns -1 when no cell has the name; the same first-match and case rules apply as
            // in GetQuotaCellByName.
            return m_aoQuotaCells.FindIndex(x => x.Name.Equals(strName));
        }

        /// <summary>
        /// Add a new quota cell to the collection.
        /// </summary>
        /// <param name="oQuotaCell"></param>
        /// <returns></returns>
        public void Add(CQuotaCell oQuotaCell)
        {
            m_aoQuotaCells.Add(oQuotaCell);
        }

        #endregion

        #region Cloning

        public override CQuotaCellArray Clone()
        {
            CQuotaCellArray newObj = new CQuotaCellArray();

            foreach (CQuotaCell QC in m_aoQuotaCells)
            {
                // Each cell is cloned, so edits to the copy never reach the cells of this array.
                newObj.Add(QC.Clone());
            }
            
            return newObj;
        }

        /// <summary>
        /// Insert a new quota cell into this collection at the specified index.
        /// </summary>
        /// <param name="oQuotaCell"></param>        
        /// <param name="lIndex"></param>
        /// <returns></returns>
        public void Insert(CQuotaCell oQuotaCell, int lIndex)
        {
            // The index comes before the cell in List.Insert, the reverse of this method's
            // parameters; an index equal to Count appends.
            m_aoQuotaCells.Insert(lIndex, oQuotaCell);
        }

        /// <summary>
        /// Move a cell up in the collection (forwards).
        /// </summary>
        /// <param name="lIndex"></param>        
        /// <returns></returns>
        public void MoveUp(int lIndex)
        {
            m_aoQuotaCells.MoveUp(lIndex);
        }

        /// <summary>
        /// Move a cell down in the collection.
        /// </summary>
        /// <param name="lIndex"></param>        
        /// <returns></returns>
        public void MoveDown(int lIndex)
        {
            m_aoQuotaCells.MoveDown(lIndex);
        }

        /// <summary>
        /// Remove a quota cell by index.
        /// </summary>
        /// <param name="lIndex"></param>        
        /// <returns></returns>
        public void Remove(int lIndex)
        {
            m_aoQuotaCells.RemoveAt(lIndex);
        }

        /// <summary>
        /// Remove a quota cell by name.
        /// </summary>
        /// <param name="strName"></param>        
        /// <returns></returns>
        public void RemoveByName(string strName)
        {
            int lIndex = NameToIdx(strName);
            // A missing name is ignored; with duplicate names only the first one is removed.
            if (lIndex >= 0)
            {
                m_aoQuotaCells.RemoveAt(lIndex);
            }
        }
        
        /// <summary>
        /// Remove all quota cells.
        /// </summary>
        /// <returns>No return value.</returns>
        public void RemoveAll()
        {
            m_aoQuotaCells.Clear();
        }
        #endregion

        #region Serialization

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The key must match the one read by the deserialization constructor; the list and its
            // cells are serialized through the formatter's object graph.
            info.AddValue("m_aoQuotaCells", m_aoQuotaCells);
        }
        #endregion

        #endregion

        #region Constructors

        public CQuotaCellArray()
        {
            // The list is created here so that Add, Count and the loops never see null.
            m_aoQuotaCells = new List<CQuotaCell>();
        }

        public CQuotaCellArray(SerializationInfo info, StreamingContext context)
        {
            // The list is replaced by whatever was stored, so it is null if a null was serialized.
            m_aoQuotaCells = (List<CQuotaCell>)info.GetValue("m_aoQuotaCells", typeof(List<CQuotaCell>));                         
        }
        #endregion
    }
}
