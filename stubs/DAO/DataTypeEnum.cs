// Stands in for DAO.DataTypeEnum of the Microsoft DAO library: the column types the program uses.
namespace DAO
{
    public enum DataTypeEnum
    {
        dbLong = 4,
        dbText = 10,
        dbMemo = 12
    }
}
