// Stands in for DAO.TableDef of the Microsoft DAO library: the definition of a table (the interface
// only).
namespace DAO
{
    public interface TableDef
    {
        string Name { get; }

        Fields Fields { get; }

        Indexes Indexes { get; }

        Field CreateField(string bstrName, DataTypeEnum enumType, int lSize = 0);

        Index CreateIndex(string bstrName);
    }
}
