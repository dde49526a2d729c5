/*
 * Serializable description of one data item: its name, data type, owning object and DataColumn
 * schema. Serialization is written by hand through ISerializable, so GetObjectData and the (info,
 * context) constructor must use the same four keys, "Name", "DataType", "Owner" and "DBInfo";
 * renaming a key on one side only breaks reading of data stored with the other.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace BRASATEC.ZaldeVia
{
    [Serializable]
    public class CDataInfo : ISerializable
    {
        public string Name { get; set; }
        public EDataType.Enum DataType { get; set; }
        public IDataOwner Owner { get; set; }
        public DataColumn DBInfo { get; set; }

        public CDataInfo() { }

        public CDataInfo(SerializationInfo info, StreamingContext context)
        {
            Name = (string)info.GetString("Name");
            DataType = (EDataType.Enum)info.GetValue("DataType", typeof(EDataType.Enum));
            Owner = (IDataOwner)info.GetValue("Owner", typeof(IDataOwner));
            DBInfo = (DataColumn)info.GetValue("DBInfo", typeof(DataColumn));
        }

        /// <summary>
        /// Readable dump for debugging; DataType is shown through ToDescription, Owner and DBInfo
        /// through their own ToString.
        /// </summary>
        public override string ToString()
        {
            return string.Format("CDataInfo(Name = {0}, DataType = {1}, Owner = {2}, DBInfo = {3})", Name, DataType.ToDescription(), Owner, DBInfo);
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", Name);
            info.AddValue("DataType", DataType);
            info.AddValue("Owner", Owner);
            info.AddValue("DBInfo", DBInfo);
        }
    }
}
