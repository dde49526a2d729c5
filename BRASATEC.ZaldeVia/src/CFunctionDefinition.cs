/*
 * Describes a function symbol: its name, result IL type and one IL type per argument, exposed to
 * ISymbol through explicit members that forward to the public properties.
 */
using System;

namespace BRASATEC.ZaldeVia
{
    public class CFunctionDefinition : ISymbol
    {
        private EIlType.Enum[] m_aoArgTypes;
        private int m_lNumArgs;

        EIlType.Enum ISymbol.ILType
        {
            get { return this.ILType; }
        }
        string ISymbol.Name
        {
            get { return this.Name; }
        }
        public EIlType.Enum GetArgType(int lIndex)
        {
            // Index 0 is valid even with no arguments, since the array keeps at least one slot.
            return m_aoArgTypes[lIndex];
        }
        public void SetArgType(int lIndex, EIlType.Enum value)
        {
            m_aoArgTypes[lIndex] = value;
        }
        public EIlType.Enum ILType { get; set; }
        public string Name { get; set; }
        public int NumArgs
        {
            get { return m_lNumArgs; }
            set
            {
                m_lNumArgs = value;
                if (m_lNumArgs > 0)
                {
                    // Array.Resize keeps existing entries: going from 2 to 3 keeps slots 0 and 1.
                    Array.Resize(ref (m_aoArgTypes), m_lNumArgs);
                }
                else
                {
                    // A count of zero or less resets to one empty slot, discarding types set
                    // earlier.
                    m_aoArgTypes = new EIlType.Enum[1];
                }
            }
        }

        //constructor
        public CFunctionDefinition()
        {
            //set members
            Name = "";
            ILType = EIlType.Enum.UNDEFINED;
            m_lNumArgs = 0;
            m_aoArgTypes = new EIlType.Enum[1];
        }
    }
}
