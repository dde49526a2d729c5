/*
 * Holds the ordered variables of a grid question and lets a predefined list control add, edit,
 * delete, reorder and resize them, opening frmGridVariableEdit for adds and edits. The same list
 * is written to and read back from three formats: clipboard XML (GetElement/SetElement), a
 * line-based study file (Save/Load), and binary serialization (GetObjectData and the serialization
 * constructor). m_oLastAddedVar is shared between the dialog methods: each confirmed add, and each
 * confirmed single-item edit, stores a clone of the result, and the next AddItem opens the dialog
 * on that stored variable. Verification and qst output walk the list in index order and number the
 * variables from 1 in error prefixes and item names.
 */
namespace BRASATEC.ZaldeVia
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;
	using System.Windows.Forms;
	using System.Xml.Linq;

	using BRASATEC.Analysis.CBC;
	using BRASATEC.Data;
	using BRASATEC.Forms;

	/// <summary>
	/// Collection of the variables of a grid question.
	/// </summary>
	[Serializable]
	public class CGridVariableCollection : DataClipboardModel<CGridVariableCollection>, IPredefinedListCtrlExtender, IClipboardXml, IEnumerable<IGridVariable>
	{
		#region Private Members

		/// <summary>
		/// Index order is the row or column order of the grid, so it fixes the generated names
		/// (_r1, _c2, ...) and the error prefixes. Both constructors and a study load leave it
		/// non-null.
		/// </summary>
		List<IGridVariable> m_aoVars;
		/// <summary>
		/// Template for the next AddItem dialog. It starts as a new CGridVarSelect and is replaced
		/// by a clone of each variable confirmed in AddItem or in a single-item EditItem.
		/// </summary>
		IGridVariable m_oLastAddedVar;
        /// <summary>
        /// Written first by Save; Load accepts only the value 1.
        /// </summary>
        const int CurrentVersion = 1;
		#endregion

		#region Public Run-time Properties

		#region IPredefinedListControlExtender Members

		/// <summary>
		/// Gets or sets if item text can be edited.
		/// </summary>
        public bool AllowItemTextEdit { get; set; }

		/// <summary>
		/// Returns the number of items in the collection.
		/// </summary>
		int IPredefinedListCtrlExtender.Count
		{
			get { return this.Count; }
		}

		#endregion

		/// <summary>
		/// Number of elements in the collection.
		/// </summary>
		public int Count
		{
			get { return m_aoVars.Count; }
		}

		/// <summary>
		/// Get / Set the IGridVariable With the given index.
		/// </summary>
		public IGridVariable this[int lIndex]
		{
			get { return m_aoVars[lIndex]; }
			// The setter stores the given reference as is. Like List<T>, both accessors throw
			// ArgumentOutOfRangeException outside 0..Count-1.
			set { m_aoVars[lIndex] = value; }
		}

		public CListManager ListManager { get; set; }

		public string QuestName { get; set; }

		#endregion
        #region Public Methods

        #region IPredefinedListCtrlExtender Members

        /// <summary>
        /// Opens the dialog in add mode, prefilled with the last-added template. Only on OK does it
        /// copy back text and label and insert the dialog's variable at lInsertIndex. It returns
        /// true whether or not the user confirmed, so callers must check enumDialogResult.
        /// </summary>
        public bool AddItem( int lInsertIndex, ArrayList colReadOnlyLists, 
			ref DialogResult enumDialogResult, 
            ref string strItemText, ref string strItemLabel )
		{
			frmGridVariableEdit frmEdit = new frmGridVariableEdit();
			
			try 
			{
				frmEdit.AddingVar = true;
				frmEdit.AllowItemTextEdit = this.AllowItemTextEdit;
				frmEdit.ListItemText = strItemText;
				frmEdit.ListItemLabel = strItemLabel;
				frmEdit.MultiVariableEdit = false; 
				frmEdit.ListManager = this.ListManager;
				frmEdit.Variable = m_oLastAddedVar;
                frmEdit.QuestName = this.QuestName;
				frmEdit.ReadOnlyLists = colReadOnlyLists;

				frmEdit.ShowDialog();
				enumDialogResult = frmEdit.DialogResult;				
				if( enumDialogResult == DialogResult.OK )
				{
					strItemText = frmEdit.ListItemText;
					strItemLabel = frmEdit.ListItemLabel;
					// The template becomes a clone, so it is not the same object as the one
					// inserted into the list.
					m_oLastAddedVar = frmEdit.Variable.Clone();
					this.Insert(frmEdit.Variable, lInsertIndex);
				}
				return true;
			}
			finally
			{
				// The finally block disposes the form even when ShowDialog or Insert throws.
				if ( frmEdit != null )
					frmEdit.Dispose();
			}
		}

		/// <summary>
		/// Resizes the list to lNewListSize. Shrinking removes items from the end. Growing appends
		/// clones of whichever variable is last at that moment, after seeding a CGridVarSelect if
		/// the list is empty. Example: with 0 items and a size of 3, it adds a Select, then two
		/// clones, giving 3 items.
		/// </summary>
		public void ChangeList(int lNewListSize)
		{
			if( m_aoVars.Count > lNewListSize )
			{
				// Removes from the highest index downward, so the indices still to be removed keep
				// pointing at the same items.
				for( int i = m_aoVars.Count - 1; i >= lNewListSize; i-- )
					this.Remove(i);
			}
			else if( m_aoVars.Count < lNewListSize )
			{
				if( m_aoVars.Count == 0 )
					Add( new CGridVarSelect() );

				// i starts at the count after seeding, so the seeded variable counts toward the
				// new size.
				for ( int i = m_aoVars.Count; i < lNewListSize; i++ )
					Add( this[m_aoVars.Count - 1].Clone() );
			}
		}

		public void Clear()
		{
			this.m_aoVars.Clear();
		}

		public void DeleteItem(int lIndex)
		{
			this.Remove(lIndex);
		}

		/// <summary>
		/// Works on clones, so a cancelled dialog leaves the list untouched. alIndices must hold at
		/// least one index. With several indices, the clones are folded left to right through
		/// CombineForMultiEdit, so the dialog shows one merged variable.
		/// </summary>
		public bool EditItem(int[] alIndices, ArrayList colReadOnlyLists,
			ref DialogResult enumDialogResult, 
            ref string strItemText, ref string strItemLabel )
		{
			bool bMultiSelected = ( alIndices.Length > 1 );

			IGridVariable oVar = m_aoVars[alIndices[0]].Clone();
			oVar.PrepareForMultiEditDlg();

			if ( bMultiSelected )
			{
				foreach (int i in alIndices.Skip(1))
				{
					IGridVariable oVar2 = m_aoVars[i].Clone();
					oVar2.PrepareForMultiEditDlg();
					oVar = oVar.CombineForMultiEdit( oVar2 );

					if ( oVar == null )
						break;
				}
			}

			frmGridVariableEdit frmEdit = new frmGridVariableEdit();
			
			try
			{
				frmEdit.AddingVar = false;
				frmEdit.AllowItemTextEdit = this.AllowItemTextEdit;
				frmEdit.ListItemText = strItemText;
				frmEdit.ListItemLabel = strItemLabel;
                frmEdit.MultiVariableEdit = bMultiSelected; 
				frmEdit.ListManager = this.ListManager;
				frmEdit.Variable = oVar;
                frmEdit.QuestName = this.QuestName;
				frmEdit.ReadOnlyLists = colReadOnlyLists;

				frmEdit.ShowDialog();
				enumDialogResult = frmEdit.DialogResult;
				if( enumDialogResult == DialogResult.OK )
				{
					if ( bMultiSelected )
					{
						oVar = frmEdit.Variable;

						foreach (int i in alIndices)
						{
							// A type change counts only when the dialog marks the type as CHANGED
							// and this item's type differs from it. Example: a Select item and a
							// Numeric item both set to Ranking are each replaced by a new Ranking
							// that copies the old item's settings.
							if (oVar.VariableTypeMEVStatus == EMultiEditValueStatus.Enum.CHANGED
								&& oVar.VariableType != m_aoVars[i].VariableType)
							{
								// The variable type has been changed.
								// Replace the variable with the same variable type 
								//   and carryover the settings from this variable type to the new one.
								IGridVariable oOldVariable = m_aoVars[i];
								m_aoVars[i] = GetNewVariable(oVar.VariableType);
								m_aoVars[i].CopySettings(oOldVariable);
							}
							// The multi-edit values are applied to every selected index, whether
							// or not its variable was just replaced.
							m_aoVars[i].SaveFromMultiEdit(oVar);
						}
					}
					else
					{
						// Single edit: text and label go back to the caller, the template is
						// refreshed, and the list slot takes the dialog's variable object itself.
						strItemText = frmEdit.ListItemText;
						strItemLabel = frmEdit.ListItemLabel;
						m_oLastAddedVar = frmEdit.Variable.Clone();
						m_aoVars[alIndices[0]] = frmEdit.Variable;
					}
				}
				// Returns true on both OK and cancel; the outcome travels in enumDialogResult.
				return true;
			}
			finally
			{
				if ( frmEdit != null )
					frmEdit.Dispose();
			}
		}

		/// <summary>
		/// Returns true regardless of bCtrlEnabled.
		/// </summary>
		public bool IsEditAllowed(bool bCtrlEnabled)
		{
			return( true );
		}

		public bool IsMultiEditAllowed()
		{
			return( true );
		}

		public void ListClick(IEnumerable<int> colIndices)
		{
			//* Do Nothing.
		}

		public void MoveDownItem(int lIndex)
		{
			this.MoveDown(lIndex);
		}

		public void MoveUpItem(int lIndex)
		{
			this.MoveUp(lIndex);
		}

		/// <summary>
		/// Returns an empty collection with constructor defaults; it copies no items, ListManager
		/// or QuestName.
		/// </summary>
		public IPredefinedListCtrlExtender New()
		{
			return( (IPredefinedListCtrlExtender)(new CGridVariableCollection()) );
		}

		#endregion

		public void AddExtenderItem(IExtenderItem oExtenderItem) 
        {
            // Appending at Count means that a null item becomes a clone of the current last
            // variable, or a Select when the list is empty.
            this.InsertExtenderItem(this.Count, oExtenderItem);
        }

		public IExtenderItem GetExtenderItem(int lIndex) { return this.m_aoVars[lIndex]; }

        /// <summary>
        /// A non-null item is cast to IGridVariable and inserted; an item of another type throws
        /// InvalidCastException. A null item inserts a clone of the variable just before iIndex, or
        /// a new CGridVarSelect when iIndex is 0 or less. Example: iIndex 3 inserts a clone of item
        /// 2 at position 3.
        /// </summary>
        public void InsertExtenderItem(int iIndex, IExtenderItem oExtenderItem)
		{
            if (oExtenderItem != null)
            {
                this.Insert((IGridVariable)oExtenderItem, iIndex);
            }
            else
            {
                IGridVariable oInsertVar = null;
                if (iIndex <= 0)
                {
                    oInsertVar = new CGridVarSelect();
                }
                else
                {
                    oInsertVar = m_aoVars[iIndex - 1].Clone();
                }
                this.Insert(oInsertVar, iIndex);
            }
		}

		/// <summary>
		/// Gets the XML name of the element.
		/// </summary>
        public override string ElementName
        {
            get { return ClipboardXmlElementName; }
        }

        /// <summary>
        /// Gets the XML name of the element.
        /// </summary>
        /// <remarks>
        /// This is the root name used in clipboard xml.
        /// </remarks>
        public const string ClipboardXmlElementName = "gridVariables";
        /// <summary>
        /// Written as the version attribute; SetElement ignores a root element carrying any other
        /// value.
        /// </summary>
        const string ClipboardXmlCurrentVersion = "1";

        /// <summary>
        /// Get the <see cref="XElement"/> of the object.
        /// </summary>
        /// <returns>The object represented as a clipboard xml element.</returns>
        public override XElement GetElement()
        {
            // Root element with a version attribute; its children are each variable's own element,
            // in list order.
            var el = new XElement(ClipboardXmlElementName,
                new XAttribute("version", ClipboardXmlCurrentVersion));
            foreach (var v in m_aoVars)
            {
                el.Add(v.GetElement());
            }
            return el;
        }

		/// <summary>
		/// Attempt to set the values of the object from the <paramref name="xml"/>.
		/// </summary>
		/// <param name="xml">The <see cref="XElement"/> fragment.</param>
        public override void SetElement(XElement xml)
        {
            // Nothing is read unless both the root name and the version match. Parsed variables
            // are appended to the existing list, which is not cleared first.
            if (xml.Name == ClipboardXmlElementName && xml.Attribute("version").Value == ClipboardXmlCurrentVersion)
            {
                foreach (var oGridOptionsXml in xml.Nodes())
                {
                    IGridVariable oGridOptions = null;
					// The child element's local name selects the concrete variable class, which
					// then reads its own settings from that element.
					switch (((XElement)oGridOptionsXml).Name.LocalName)
                    {
                        case "gridVarSelect":
                            oGridOptions = new CGridVarSelect();
                            break;
                        case "gridVarNumeric":
                            oGridOptions = new CGridVarNumeric();
                            break;
                        case "gridVarOpenEnd":
                            oGridOptions = new CGridVarOpenEnd();
                            break;
                        case "gridVarConstSum":
                            oGridOptions = new CGridVarConstantSum();
                            break;
                        case "gridVarRanking":
                            oGridOptions = new CGridVarRanking();
                            break;
                        default:
                            break;
                    }
                    oGridOptions.SetElement((XElement)oGridOptionsXml);
                    Add(oGridOptions);
                }
            }
		}

		#region IStudySupport Members

		/// <summary>
		/// Reads the version line first; only version 1 is accepted, and any other value throws
		/// with the stream's current line in the message. The version-1 reader replaces the whole
		/// list.
		/// </summary>
		public override void Load(CStudyFile oStudyFile)
		{
			int lStudyVersion = oStudyFile.Stream.ReadLineInt32();
			bool bMustConvert = true;
			Action<CStudyFile> action;

			if (lStudyVersion == 1)
			{
				action = ReadStudyFileCurrentVersion;
				bMustConvert = false;
			}
			else
			{
				throw new Exception( string.Format("Invalid study file version on line {0}.", oStudyFile.Stream.Line) );
			}

			if (bMustConvert && !oStudyFile.ShouldConvert())
				throw new StudyConversionCancelException("The study load has been canceled.");

			action(oStudyFile);
			return;
		}

		public override void Save(CStudyFile oStudyFile)
		{
			// File layout: the version, the count, then for each variable its type as an int
			// followed by the variable's own saved lines. ReadStudyFileCurrentVersion reads in
			// exactly this order.
			oStudyFile.Stream.WriteLine( CurrentVersion );
			oStudyFile.Stream.WriteLine( m_aoVars.Count );
			foreach ( IGridVariable oGridVar in m_aoVars )
			{
				oStudyFile.Stream.WriteLine( (int) oGridVar.VariableType );
				oGridVar.Save(oStudyFile);
			}
		}

		private void ReadStudyFileCurrentVersion(CStudyFile oStudyFile)
		{
			int lIteratorCount = oStudyFile.Stream.ReadLineInt32();

			if( lIteratorCount > 0 )
			{
				// Filled with count null slots so the loop below can assign by index. Example: a
				// count of 3 gives [null, null, null].
				m_aoVars = new List<IGridVariable>((IGridVariable[])new IGridVariable[lIteratorCount]);
			}
			else
			{
				m_aoVars = new List<IGridVariable>();
			}

			for( int i = 0; i < lIteratorCount; i++ )
			{
				int lVariableType = oStudyFile.Stream.ReadLineInt32();

				// The type code picks the class to create, and the new object then reads its own
				// data from the same stream.
				switch( (EGridVariableType.Enum)lVariableType )
				{
					case EGridVariableType.Enum.SELECT:
						m_aoVars[i] = new CGridVarSelect();
						break;
					case EGridVariableType.Enum.NUMERIC:
						m_aoVars[i] = new CGridVarNumeric();
						break;
					case EGridVariableType.Enum.OPEN_END:
						m_aoVars[i] = new CGridVarOpenEnd();
						break;
					case EGridVariableType.Enum.CONSTANT_SUM:
						m_aoVars[i] = new CGridVarConstantSum();
						break;
					case EGridVariableType.Enum.RANKING:
						m_aoVars[i] = new CGridVarRanking();
						break;
				}
				m_aoVars[i].Load(oStudyFile);
			}
		}

		public void StudyVerify(CStudy oStudy, CSymbolTables oSymbolTables,
			int lPage, CVerifyResultCollection oResults, EGridDirection.Enum enumVariableDir,
			EListType.Enum enumSubVarListType, int lNumSubVars, string strErrorPrefix)
		{
			// Example: the prefix "Q1: " with rows gives "Q1: Row 1 Settings - " for the first
			// variable, "Q1: Row 2 Settings - " for the second, and so on.
			string strVariableError = strErrorPrefix;
			
			strVariableError += (enumVariableDir == EGridDirection.Enum.ROWS ? "Row " : "Column ");

			for (int i = 0; i < m_aoVars.Count; i++)
			{
				m_aoVars[i].StudyVerify(oStudy, oSymbolTables, lPage, oResults, enumVariableDir,
					enumSubVarListType, lNumSubVars, strVariableError + (i + 1) + " Settings - ", QuestName );
			}
		}

		#endregion

		/// <summary>
		/// Add the given object to the collection.
		/// </summary>
		/// <param name="oGridVariable">Variable to add to the collection.</param>
		public void Add(IGridVariable oGridVariable)
		{
			m_aoVars.Add(oGridVariable);
		}

		/// <summary>
		/// Copies only the variables, each through its Clone. AllowItemTextEdit, the template,
		/// ListManager and QuestName take the constructor defaults.
		/// </summary>
		public override CGridVariableCollection Clone()
		{
			CGridVariableCollection oColl = new CGridVariableCollection();
			foreach ( IGridVariable oVar in m_aoVars )
				oColl.Add( oVar.Clone() );
			return oColl;
		}

		/// <summary>
		/// Returns null for a type value that no case matches.
		/// </summary>
		public IGridVariable GetNewVariable(EGridVariableType.Enum enumVariableType)
		{
			IGridVariable oVariable = null;

			switch (enumVariableType)
			{
				case EGridVariableType.Enum.CONSTANT_SUM:
					oVariable = new CGridVarConstantSum();
					break;
				case EGridVariableType.Enum.NUMERIC:
					oVariable = new CGridVarNumeric();
					break;
				case EGridVariableType.Enum.OPEN_END:
					oVariable = new CGridVarOpenEnd();
					break;
				case EGridVariableType.Enum.RANKING:
					oVariable = new CGridVarRanking();
					break;
				case EGridVariableType.Enum.SELECT:
					oVariable = new CGridVarSelect();
					break;
			}

			return oVariable;
		}

		/// <summary>
		/// Get the qst objects that represent the items in the grid question.
		/// </summary>
		/// <param name="strQuestionName">The question name.</param>
		/// <param name="enumVariableDirection">The variable line being printed.</param>
		/// <param name="oSymbolTables">The symbol tables object.</param>
		public IQstItem GetQstObject(string strQuestionName, EGridDirection.Enum enumVariableDirection, CSymbolTables oSymbolTables)
		{
			// Names follow the question name, the line and a 1-based position. Example: question
			// "Q5" with rows gives Q5_r1, Q5_r2, and so on.
			string strVarLine = (enumVariableDirection == EGridDirection.Enum.ROWS ? "_r" : "_c");
			CQstItemList colQstObjects = new CQstItemList();

			for (int i = 0; i < m_aoVars.Count; i++)
			{
				string strNewName = strQuestionName + strVarLine + (i + 1);

				colQstObjects.AddItem(m_aoVars[i].GetQstObject(strNewName, oSymbolTables));
			}

			return colQstObjects;
		}

		/// <summary>
		/// Insert a new element into the collection at the given index.
		/// </summary>
		/// <param name="oGridVariable">Variable to insert into the collection.</param>
		/// <param name="lIndex">Index to insert variable into.</param>
		public void Insert(IGridVariable oGridVariable, int lIndex)
		{
			m_aoVars.Insert(lIndex, oGridVariable);
		}

		public void MoveDown(int lIndex)
		{
			m_aoVars.MoveDown(lIndex);
		}

		public void MoveUp(int lIndex)
		{
			m_aoVars.MoveUp(lIndex);
		}

		public void PreparePreviewStudy(CStudy oOrigStudy, CStudy oPreviewStudy)
		{
			foreach ( IGridVariable oGridVar in m_aoVars )
			{
				oGridVar.PreparePreviewStudy(oOrigStudy, oPreviewStudy);
			}
		}

		/// <summary>
		/// Remove the element from the collection at the given index.
		/// </summary>
		/// <param name="lIndex">Index of variable to remove from the collection.</param>
		public void Remove(int lIndex)
		{
			m_aoVars.RemoveAt( lIndex );
		}

		#endregion

		#region ISerializable Members

		/// <summary>
		/// These keys must match those read by the serialization constructor below.
		/// </summary>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			info.AddValue( "m_aoVars", m_aoVars );
			info.AddValue( "AllowItemTextEdit", AllowItemTextEdit );
			info.AddValue( "m_oLastAddedVar", m_oLastAddedVar );
			info.AddValue( "ListManager", ListManager );
			info.AddValue( "QuestName", QuestName );
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="CGridVariableCollection"/> class.
		/// </summary>
		public CGridVariableCollection()
		{
			// Defaults: empty list, text editing on, a Select template, no list manager and an
			// empty question name.
			m_aoVars = new List<IGridVariable>();
			AllowItemTextEdit = true;
			m_oLastAddedVar = new CGridVarSelect();
			ListManager = null;
			QuestName = "";
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="CGridVariableCollection"/> class from the
		/// specified <see cref="System.Runtime.Serialization.SerializationInfo"/> and <see cref="System.Runtime.Serialization.StreamingContext"/>.
		/// </summary>
		/// <param name="info">The serialized object data.</param>
		/// <param name="context">The source for this deserialization.</param>
		public CGridVariableCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			m_aoVars = (List<IGridVariable>)info.GetValue("m_aoVars", typeof(List<IGridVariable>));
			AllowItemTextEdit = info.GetBoolean( "AllowItemTextEdit" );
			m_oLastAddedVar = (IGridVariable)info.GetValue( "m_oLastAddedVar", typeof(IGridVariable) );
			ListManager = (CListManager)info.GetValue("ListManager", typeof(CListManager));
			QuestName = info.GetString("QuestName");
		}

		#endregion

		#region IEnumerable<IGridVariable> Members

		public IEnumerator<IGridVariable> GetEnumerator()
		{
			// Returns the list's own enumerator, so changing the collection during a foreach
			// throws InvalidOperationException.
			return m_aoVars.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion
	}
}
