// Stands in for DAO.UpdateTypeEnum of the Microsoft DAO library: how Recordset.Update saves a row.
namespace DAO
{
    public enum UpdateTypeEnum
    {
        dbUpdateRegular = 1
    }
}
