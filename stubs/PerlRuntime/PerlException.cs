// Stands in for PerlNET's PerlException (PerlRuntime.dll of the Perl Dev Kit): a Perl die, with
// Perl's message.
using System;

namespace PerlRuntime
{
    public class PerlException : Exception
    {
        public PerlException(string message) : base(message)
        {
        }
    }
}
