/*
 * Extends the channel key with a parameter name and an attribute, and redefines identity around
 * them. Equality and hashing use name, channel and attribute. The table type passed to the base
 * constructor is stored but not compared, so two instances that differ only in table type are
 * equal. The name and attribute have public setters, so changing them on an object already used as
 * a dictionary or set key changes its hash under that collection.
 */
using FENROBEX.Data.Configurations.Enums;
using System;

namespace FENROBEX.Server.DataBase.Data
{
    public class MappingHistoricalParameter : MappingChannelParameter
    {

        string _ParameterName;
        ParameterAttribute _Attribute;
        
        public MappingHistoricalParameter(string parameterName, short channel, ParameterAttribute attribute, FENROBEX.Data.Configurations.Enums.TableType tableType)
            : base(channel, tableType)
        {
            _ParameterName = parameterName;
            _Attribute = attribute;

        }

        public string ParameterName
        {
            get { return _ParameterName; }
            set { _ParameterName = value; }
        }

        public ParameterAttribute Attribute
        {
            get { return _Attribute; }
            set { _Attribute = value; }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is MappingHistoricalParameter))
            {
                return false;
            }

            MappingHistoricalParameter mdp = (MappingHistoricalParameter)obj;

            // String == compares ordinally and case-sensitively, so "Volt" and "volt" count as
            // different parameters.
            if (mdp.ParameterName == _ParameterName &&
                mdp.Channel == _channel &&
                mdp.Attribute == _Attribute)
            {
                return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return _ParameterName.GetHashCode()+_channel.GetHashCode()+_Attribute.GetHashCode();
        }

        public override string ToString()
        {
            return "Name : " + _ParameterName + " Channel: " + _channel.ToString() +
                " Attribute: " + _Attribute.ToString();
            
        }

    }

}
