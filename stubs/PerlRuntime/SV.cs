// Stands in for PerlNET's SV (PerlRuntime.dll of the Perl Dev Kit): a Perl value held by the perl
// process behind Interpreter, known here by its handle (Address) and its string value.
using System;

namespace PerlRuntime
{
    public class SV : IDisposable
    {
        private readonly Interpreter m_oInterp;
        private readonly string m_strValue;

        internal SV(Interpreter interp, int address, object value)
        {
            m_oInterp = interp;
            Address = address;
            m_strValue = (string)value;
        }

        /// <summary>The Perl side's handle of the value; 0 once disposed.</summary>
        public int Address { get; private set; }

        /// <summary>The value as a Perl string, or null when it is undef.</summary>
        public static string ToString(SV sv)
        {
            return sv == null ? null : sv.m_strValue;
        }

        public void Dispose()
        {
            if (Address != 0)
            {
                m_oInterp.Free(Address);
                Address = 0;
            }
        }
    }
}
