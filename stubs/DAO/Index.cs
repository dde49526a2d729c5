// Stands in for DAO.Index of the Microsoft DAO library: an index of a table (the interface only).
namespace DAO
{
    public interface Index
    {
        string Name { get; }

        Fields Fields { get; }

        Field CreateField(string bstrName, DataTypeEnum enumType, int lSize = 0);
    }
}
