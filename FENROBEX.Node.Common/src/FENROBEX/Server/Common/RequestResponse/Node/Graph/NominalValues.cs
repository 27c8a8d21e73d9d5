/*
 * Plain holder of seven public double fields for nominal quantities, all 0 until assigned.
 */
using FENROBEX.Server.Common.RequestResponse;

namespace FENROBEX.Server.Common.RequestResponse.Node.Graph
{
    public class NominalValues
    {
        public double NominalV1;
        public double NominalV2;
        public double NominalV3;
        public double NominalI1;
        public double NominalI2;
        public double NominalI3;
        public double NominalFrequency;

        public NominalValues()
        {
        }
    }
}
