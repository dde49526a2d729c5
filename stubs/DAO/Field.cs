// Stands in for DAO.Field of the Microsoft DAO library: a column of a table, index or row (the
// interface only).
namespace DAO
{
    public interface Field
    {
        string Name { get; set; }

        object Value { get; set; }

        object DefaultValue { get; set; }
    }
}
