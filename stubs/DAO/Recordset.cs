// Stands in for DAO.Recordset of the Microsoft DAO library: rows of a table or query with a current
// row (the interface only).
namespace DAO
{
    public interface Recordset
    {
        bool EOF { get; }

        Fields Fields { get; }

        void MoveFirst();

        void MoveNext();

        void AddNew();

        void Edit();

        void Update(int lUpdateType, bool bForce);

        void Close();
    }
}
