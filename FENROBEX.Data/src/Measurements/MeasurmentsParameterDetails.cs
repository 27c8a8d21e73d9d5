using System;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Measurements.Enums;

namespace FENROBEX.Data.Measurements
{
    /// <summary>
    /// What a measurement parameter carries beside its code: its unit, a description and a name to
    /// show.
    /// </summary>
    public class MeasurmentsParameterDetails : ICloneable
    {
        public MeasurmentsParameterDetails(UnitBase unit, string description = "", string displayName = "")
        {
            Units = unit;
            Description = description;
            Name = displayName;
        }

        public UnitBase Units { get; set; }

        public string Description { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Whether and how the device gives instant values of the parameter.
        /// </summary>
        public SupportInstantParameterEnum SupportInstantParam { get; set; }

        /// <summary>
        /// The unit is cloned too, so the copy can be changed on its own.
        /// </summary>
        public object Clone()
        {
            return new MeasurmentsParameterDetails(Units == null ? null : (UnitBase)Units.Clone(), Description, Name) { SupportInstantParam = SupportInstantParam };
        }

        /// <summary>
        /// One byte per character, as the parameters count their code, plus the unit's own size.
        /// </summary>
        public long GetSizeInBytes()
        {
            long size = 0;
            if (Units != null)
                size += Units.GetSizeInBytes();
            if (Description != null)
                size += Description.Length;
            if (Name != null)
                size += Name.Length;
            return size;
        }
    }
}
