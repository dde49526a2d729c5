// Stands in for DAO.Fields of the Microsoft DAO library: the columns of a table, index or row, by
// name or position (the interface only).
using System.Collections;

namespace DAO
{
    public interface Fields : IEnumerable
    {
        Field this[object oItem] { get; }

        void Append(object oField);

        void Delete(string bstrName);
    }
}
