/*
 * Identifies a mapping by channel number plus table type, so two instances built from the same
 * pair act as one key in hash-based collections. The one-argument constructor defaults the table
 * type to _24HR.
 */
namespace FENROBEX.Server.DataBase.Data
{
    public class MappingChannelParameter : MappingParameterBase
    {
        protected short _channel;

        public MappingChannelParameter(short channel):base(FENROBEX.Data.Configurations.Enums.TableType._24HR)
        {
            _channel = channel;
        }

        public MappingChannelParameter(short channel, FENROBEX.Data.Configurations.Enums.TableType tableType):base(tableType)
        {
            _channel = channel;
        }
        
        public short Channel
        {
            get { return _channel; }
        }

        /// <summary>
        /// True only when the other object is a MappingChannelParameter, or a subclass of it, with
        /// the same channel and the same table type.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is MappingChannelParameter))
            {
                return false;
            }

            MappingChannelParameter mdp = (MappingChannelParameter)obj;

            if (mdp.Channel == _channel && mdp.TableType == _tableType)
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // Sums the hashes of the two fields Equals compares, so equal objects always get equal
            // hashes.
            return _channel.GetHashCode()+_tableType.GetHashCode();
        }

        public override string ToString()
        {
            return "Channel: " + _channel.ToString() +
                " TableType: " + _tableType.ToString();
            
        }

    }
}
