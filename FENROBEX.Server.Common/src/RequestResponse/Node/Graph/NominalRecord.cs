/*
 * Plain holder for a node's nominal phase and neutral voltages, currents and frequency, plus its
 * network topology, with public fields and no behaviour or validation.
 */
namespace FENROBEX.Server.Common.RequestResponse.Node.Graph
{
    using FENROBEX.Server.Common.Data.Enums;

    public class NominalRecord
    {
        public float NominalV1;
        public float NominalV2;
        public float NominalV3;
        public float NominalVN;

        public float NominalI1;
        public float NominalI2;
        public float NominalI3;
        public float NominalI5;
        public float NominalIN;

        public float NominalFrequency;

        public NetworkTopology Topology;
    }
}
