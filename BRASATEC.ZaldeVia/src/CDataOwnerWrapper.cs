/*
 * Stands in for a data owner by holding a category and two delegates, and makes that state
 * binary-serializable. GetObjectData writes the category as an int and wraps each non-null
 * delegate in a SerializeDelegate. The serialization constructor reads the same three keys and
 * casts the wrapped delegates back to their function types. The IDataOwner methods forward their
 * arguments to those delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using BRASATEC.Application;

namespace BRASATEC.ZaldeVia
{
    //This class assists serialization of the data owner
    [Serializable]
    public class CDataOwnerWrapper : IDataOwner, ISerializable
    {
        #region Constructors
        public CDataOwnerWrapper()
            : base()
        { 
        }

        /// <summary>
        /// Keys and types must mirror GetObjectData; a null entry restores a null delegate.
        /// </summary>
        public CDataOwnerWrapper(SerializationInfo info, StreamingContext context)
        {
            //Retreive the dataowner category
            this.Category = (EDataCategory.Enum)info.GetInt32("Category");

            //Retreive the serialized delegates from the info
            var serializeDelegate = (SerializeDelegate)info.GetValue("ValueLabelsDelegate", typeof(SerializeDelegate));
            // The cast back throws InvalidCastException if the stored delegate has a different
            // signature.
            if (serializeDelegate != null)
            {                
                //Convert the serialize delegate back to the orginal function type and set the internal function
                ValueLabelsDelegate = 
                    (Func<string,List<CExportSymbol.SValueLabel>>)serializeDelegate.Delegate;
            }
            else
            {
                ValueLabelsDelegate = null;
            }

            serializeDelegate = (SerializeDelegate)info.GetValue("ExportSymbolDelegate", typeof(SerializeDelegate));
            if (serializeDelegate != null)
            {
                //Convert the serialize delegate back to the orginal function type and set the internal function
                ExportSymbolDelegate =
                    (Func<string, ICreateExportSymbols, CRecodeMap, CExportSymbol>)serializeDelegate.Delegate;
            }
            else
            {
                ExportSymbolDelegate = null;
            }
        }
        #endregion Constructors

        #region ISerializable Members
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Category", (int)this.Category); 
            // Null delegates are stored as null rather than wrapped, which the constructor relies
            // on to restore them as null.
            info.AddValue("ValueLabelsDelegate", this.ValueLabelsDelegate == null ? null : new SerializeDelegate(ValueLabelsDelegate));
            info.AddValue("ExportSymbolDelegate", this.ExportSymbolDelegate == null ? null : new SerializeDelegate(ExportSymbolDelegate));
        }
        #endregion
       
        #region Public Properties
        public EDataCategory.Enum Category { get; set; }
        public Func<String,List<CExportSymbol.SValueLabel>> ValueLabelsDelegate { get; set; }
        public Func<string, ICreateExportSymbols, CRecodeMap, CExportSymbol> ExportSymbolDelegate { get; set; }
        /// <summary>
        /// Explicit IDataOwner implementation that exposes the settable Category as read-only.
        /// </summary>
        EDataCategory.Enum IDataOwner.Category { get { return this.Category; } }
	    #endregion Public Properties

        #region IDataOwner Members

        /// <summary>
        /// Invokes the delegate directly, so it must be set before the call; with a null delegate
        /// this throws NullReferenceException.
        /// </summary>
        public List<CExportSymbol.SValueLabel> GetValueLabels(string strExportName)
        {
            return ValueLabelsDelegate(strExportName);
        }

        /// <summary>
        /// Forwards all three arguments unchanged; the delegate must be set, as in GetValueLabels.
        /// </summary>
        public CExportSymbol GetExportSymbol(string strSymbolName, ICreateExportSymbols oExportType, CRecodeMap oRecodeMap)
        {
            return ExportSymbolDelegate(strSymbolName, oExportType, oRecodeMap);
        }

        #endregion
    }
}
