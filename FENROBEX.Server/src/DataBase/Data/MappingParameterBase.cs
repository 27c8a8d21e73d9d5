/*
 * Common root for mapping keys, storing only the table type that each subclass fixes through its
 * constructor. Its own Equals and GetHashCode consider the table type alone.
 * MappingChannelParameter and MappingStatusParameter override both to add their own fields.
 */
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Server.DataBase.Data
{
    public abstract class MappingParameterBase
    {

        protected FENROBEX.Data.Configurations.Enums.TableType _tableType;

        public FENROBEX.Data.Configurations.Enums.TableType TableType
        {
            get { return _tableType; }
        }

        public MappingParameterBase(FENROBEX.Data.Configurations.Enums.TableType tableType) { _tableType = tableType; }

        /// <summary>
        /// Any MappingParameterBase with the same table type counts as equal here, whatever its
        /// concrete subclass.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is MappingParameterBase))
            {
                return false;
            }

            if (((MappingParameterBase)obj).TableType == _tableType)
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return _tableType.GetHashCode();
        }

        public override string ToString()
        {
            return _tableType.ToString();
        }

    }
}
