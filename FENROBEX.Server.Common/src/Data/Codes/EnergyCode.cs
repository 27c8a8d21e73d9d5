using System;

namespace FENROBEX.Server.Common.Data.Codes
{
    /// <summary>
    /// Energy parameter code - stores the energy type (P/Q in or out, S) and the aggregation of the
    /// energy values. Both take part in equality.
    /// </summary>
    public class EnergyCode : ParameterCode
    {
        private CodeEnergyType _EnergyType;
        private CodesAggregationType _AggregationType;

        public EnergyCode(string CodeName, CodesGroup CodeGroup, CodesAttribute CodeAvailableAttribute,
            CodesQuantityUnit CodeQuantityUnit, CodeEnergyType EnergyType, CodesAggregationType AggregationType,
            AvgCalculationType AvgType)
            : base(CodeName, CodeGroup, CodeAvailableAttribute, CodeQuantityUnit, AvgType)
        {
            _EnergyType = EnergyType;
            _AggregationType = AggregationType;
        }

        /// <summary>
        /// Returns the energy type of the code
        /// </summary>
        public CodeEnergyType EnergyType { get { return _EnergyType; } }

        /// <summary>
        /// Returns the aggregation type of the code
        /// </summary>
        public CodesAggregationType AggregationType { get { return _AggregationType; } set { _AggregationType = value; } }

        public override bool Equals(object obj)
        {
            if (!(obj is EnergyCode))
                return false;

            EnergyCode otherCode = (EnergyCode)obj;
            if (otherCode.EnergyType != EnergyType)
                return false;
            if (otherCode.AggregationType != AggregationType)
                return false;

            return base.Equals(obj);
        }

        public override object Clone()
        {
            return new EnergyCode(CodeName, Group, ParameterAttribute, QuantityUnit, EnergyType, AggregationType, AvgType);
        }
    }
}
