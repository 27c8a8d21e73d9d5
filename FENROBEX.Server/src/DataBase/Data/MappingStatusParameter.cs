/*
 * Keys a status-table mapping by table name. The table type is always _Status, set in the
 * constructor with no way to change it. Equality needs the same name and type, and the hash sums
 * the name's and the type's hashes to stay consistent with that.
 */
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Server.DataBase.Data
{
    public class MappingStatusParameter : MappingParameterBase
    {

        protected string _TableName;

        public MappingStatusParameter(string tableName) 
            :base(FENROBEX.Data.Configurations.Enums.TableType._Status)
        {
            _TableName = tableName;

        }

        public string TableName
        {
            get { return _TableName; }
        }


        public override bool Equals(object obj)
        {
            if (!(obj is MappingStatusParameter))
            {
                return false;
            }

            MappingStatusParameter mdp = (MappingStatusParameter)obj;

            if (mdp.TableName == _TableName && mdp.TableType == _tableType)
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return _TableName.GetHashCode() + _tableType.GetHashCode();
        }

        public override string ToString()
        {
            // Prints only the table name, since the type is always _Status.
            return "TableName: " + _TableName.ToString();
        }

    }
}
