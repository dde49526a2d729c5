// Stands in for DAO.TableDefs of the Microsoft DAO library: the tables of a database (the interface
// only).
using System.Collections;

namespace DAO
{
    public interface TableDefs : IEnumerable
    {
        TableDef this[object oItem] { get; }

        void Append(object oTableDef);
    }
}
