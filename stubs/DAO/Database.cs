// Stands in for DAO.Database of the Microsoft DAO library: an open Access database (the interface
// only; DBEngine never opens one here).
namespace DAO
{
    public interface Database
    {
        TableDefs TableDefs { get; }

        TableDef CreateTableDef(string bstrName);

        Recordset OpenRecordset(string bstrSource);

        void Execute(string bstrQuery);

        void Close();
    }
}
