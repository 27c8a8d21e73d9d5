/*
 * Describes a device parameter by its value type, its address and whether it can be written.
 */
using FENROBEX.Telbetec.Gateway.Enums;
using System;

namespace FENROBEX.Telbetec.Gateway.Models
{
    public class TelbetecParameter : ICloneable
    {
        public TelbetecParameter(TelbetecParameterTypeEnum type, ushort address, bool isWritable)
        {
            ParameterValueType = type;
            Address = address;
            IsWritable = isWritable;
        }

 

     
        public TelbetecParameterTypeEnum ParameterValueType { get; }
        public ushort Address { get; }
     
        public bool IsWritable { get; }

        /// <summary>
        /// All three properties are get-only, so a new instance built from the same values is a
        /// full, independent copy.
        /// </summary>
        public object Clone()
        {
            return new TelbetecParameter(ParameterValueType, Address, IsWritable);
        }
    }
}
