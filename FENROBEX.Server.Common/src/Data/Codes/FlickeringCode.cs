using System;

namespace FENROBEX.Server.Common.Data.Codes
{
    /// <summary>
    /// Flickering (PST/PLT) parameter code - the group holds PST or PLT and the code stores the
    /// voltage phase, which takes part in equality.
    /// </summary>
    public class FlickeringCode : ParameterCode
    {
        private CodesPhase _Phase;

        public FlickeringCode(string CodeName, CodesGroup CodeGroup, CodesAttribute CodeAvailableAttribute,
            CodesQuantityUnit CodeQuantityUnit, CodesPhase Phase, AvgCalculationType AvgType)
            : base(CodeName, CodeGroup, CodeAvailableAttribute, CodeQuantityUnit, AvgType)
        {
            _Phase = Phase;
        }

        public CodesPhase Phase { get { return _Phase; } }

        public override bool Equals(object obj)
        {
            if (!(obj is FlickeringCode))
                return false;

            if (((FlickeringCode)obj).Phase != Phase)
                return false;

            return base.Equals(obj);
        }

        public override object Clone()
        {
            return new FlickeringCode(CodeName, Group, ParameterAttribute, QuantityUnit, Phase, AvgType);
        }
    }
}
