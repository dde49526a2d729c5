using System;
using System.Collections;
using System.Collections.Generic;


namespace BRASATEC.ZaldeVia
{
    /// <summary>
    /// The Symbol Table used to store the variables and functions
    /// that are created by the user.
    /// </summary>
    public class CSymbolTable : IEnumerable<ISymbol>
    {
        /// <summary>
        /// Each symbol has a unique name and can be defined multiple times
        /// </summary>
        private Dictionary<string, ArrayList> m_oSymbolDictionary;
        /// <summary>
        /// We need to keep track of multiple symbols with the same name
        /// </summary>
        private ArrayList m_oCurrentSymbol;
        /// <summary>
        /// Keep track of the current symbol we're looking at.
        /// </summary>
        private int m_lCurrentSymbolDefinition = -1;

        /// <summary>
        /// Contructor
        /// </summary>
        public CSymbolTable()
        {
            // Set to 0 here, while the field initializer gives -1; GetFirstSymbol resets it to -1
            // before any read, so this starting value is never used for indexing.
            this.m_lCurrentSymbolDefinition = 0;
            this.m_oCurrentSymbol = null;
            // Case-insensitive keys mean "Total" and "TOTAL" share one definition list in Add and
            // in every lookup.
            m_oSymbolDictionary = new Dictionary<string, ArrayList>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Add a symbol to the table. If there is already a symbol with that name, it
        /// is added to the existing list.
        /// </summary>
        /// <param name="oSymbol">Symbol instance to be added</param>
        public void Add(ISymbol oSymbol)
        {
            // A duplicate name is not rejected; each further definition is appended after the
            // earlier ones, so lists keep insertion order.
            if (m_oSymbolDictionary.ContainsKey(oSymbol.Name))
            {
                m_oSymbolDictionary[oSymbol.Name].Add(oSymbol);
            }
            else
            {
                ArrayList Temp = new ArrayList();
                Temp.Add(oSymbol);
                m_oSymbolDictionary.Add(oSymbol.Name, Temp);
            }
        }

        /// <summary>
        /// Returns null, not an empty array, when the name has no definitions.
        /// </summary>
        public ISymbol[] GetSymbolsFor(string strSymbolName)
        {
            ISymbol[] results = null;
            if (m_oSymbolDictionary.ContainsKey(strSymbolName))
            {
                results = new ISymbol[m_oSymbolDictionary[strSymbolName].Count];

                m_oSymbolDictionary[strSymbolName].CopyTo(results);
            }

            return results;
        }

        /// <summary>
        /// Get the first instance of a symbol with the given name.
        /// </summary>
        /// <param name="strSymbolName">The name of the symbol we're looking for.</param>
        public ISymbol GetFirstSymbol(string strSymbolName)
        {
            // Starts one before the list so the increment in GetNextSymbol lands on index 0.
            m_lCurrentSymbolDefinition = -1;

            if (m_oSymbolDictionary.ContainsKey(strSymbolName))
            {
                this.m_oCurrentSymbol = m_oSymbolDictionary[strSymbolName];
            }
            else
            {
                this.m_oCurrentSymbol = null;
            }

            // An unknown name leaves the cursor list null, so this returns null.
            return (GetNextSymbol());
        }

        /// <summary>
        /// Retrieves the next instance of a symbol.
        /// </summary>
        public ISymbol GetNextSymbol()
        {
            ISymbol oNextSymbol = null;

            // The cursor is shared per table instance, so interleaved GetFirstSymbol calls for
            // different names restart each other's walks.
            if (this.m_oCurrentSymbol != null)
            {
                ++m_lCurrentSymbolDefinition;

                // Past the last definition this keeps returning null; with two definitions, calls
                // yield index 0, 1, then null.
                if (m_lCurrentSymbolDefinition < this.m_oCurrentSymbol.Count)
                {
                    oNextSymbol = (ISymbol)this.m_oCurrentSymbol[m_lCurrentSymbolDefinition];
                }
            }

            return (oNextSymbol);
        }
        


        #region IEnumerable<Symbol> Members

        public IEnumerator<ISymbol> GetEnumerator()
        {
            // Dictionary value order is not guaranteed, so only definitions of one name come out
            // in insertion order.
            foreach (ArrayList oSymbols in this.m_oSymbolDictionary.Values)
            {
                foreach (ISymbol oSymbol in oSymbols)
                {
                    yield return oSymbol;
                }
            }
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return (GetEnumerator());
        }

        #endregion
    }
}
