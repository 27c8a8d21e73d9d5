/*
 * Table-and-column pair used as a lookup key. The setters are private and only the constructor
 * assigns them, so a pair cannot change after it is built. Equality compares both names ordinally
 * and case-sensitively.
 */
namespace FENROBEX.Server.DataBase.Data
{
    public class TableNameAndColumnName
    {
        string _tableName;
        string _columnName;
        public TableNameAndColumnName( string TableName, string ColumnName)
        {
            this.TableName = TableName;
            this.ColumnName = ColumnName;
        }

        public string TableName
        {
            get { return _tableName; }
            private set { _tableName = value; }
        }

        public string ColumnName
        {
            get { return _columnName; }
            private set { _columnName = value; }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TableNameAndColumnName))
            {
                return false;
            }

            TableNameAndColumnName tncp = (TableNameAndColumnName)obj;

            if (tncp.TableName == _tableName && tncp.ColumnName == _columnName)
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // The sum ignores order, so ("A","B") and ("B","A") share a hash. Equals still tells
            // them apart because it compares table to table and column to column.
            return _tableName.GetHashCode() + _columnName.GetHashCode();
        }

        public override string ToString()
        {
            return "Table Name: "+_tableName+" Column Name: "+_columnName;            
        }


    }
}
