/*
 * Holds a report parameter's name, type and value as one data-contract object; the readonly fields
 * are set once by the constructor and cannot change afterwards.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace FENROBEX.Server.Common.Reports
{
    [DataContract]
    public class ReportParamValue
    {
        [DataMember]
        public readonly string Name;
        [DataMember]
        public readonly ParameterType Type;
        [DataMember]
        public readonly object Value;

        public ReportParamValue(string name, ParameterType type, object value)
        {
            Name = name;
            Type = type;
            Value = value;
        }
    }
}
