// Stands in for DAO.Indexes of the Microsoft DAO library: the indexes of a table (the interface
// only).
using System.Collections;

namespace DAO
{
    public interface Indexes : IEnumerable
    {
        void Append(object oIndex);

        void Delete(string bstrName);
    }
}
