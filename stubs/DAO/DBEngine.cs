// Stands in for DAO.DBEngine of the Microsoft DAO library (the Jet/Access database engine), which is
// Windows-only. No Access database can be opened, created or compacted here: each of these calls
// throws an error that says so, and CPasswordDatabase reports it.
using System;

namespace DAO
{
    public class DBEngine
    {
        public Database OpenDatabase(string bstrName)
        {
            throw Unavailable(bstrName);
        }

        public Database CreateDatabase(string bstrName, string bstrLocale)
        {
            throw Unavailable(bstrName);
        }

        public void CompactDatabase(string bstrSource, string bstrDestination)
        {
            throw Unavailable(bstrSource);
        }

        private static NotSupportedException Unavailable(string strFile)
        {
            return new NotSupportedException("The Access database \"" + strFile + "\" cannot be opened: the DAO (Jet) database engine is not available on this system.");
        }
    }
}
