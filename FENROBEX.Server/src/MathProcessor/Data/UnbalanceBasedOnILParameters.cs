namespace FENROBEX.Server.MathProcessor.Data
{
    using FENROBEX.Data.Measurements;

    /// <summary>
    /// This structure holds the input parameters of the unbalance calculation based on IL.
    /// </summary>
    public class UnbalanceBasedOnILParameters
    {
        /// <summary>
        /// Feeder the unbalance calculation belongs to.
        /// </summary>
        public uint FeeredID { get; set; }
        /// <summary>
        /// The remaining parameters are the measurements that the IL-based unbalance calculation
        /// reads.
        /// </summary>
        public MeasurementParameterBase SequenceParameter { get; set; }

        public MeasurementParameterBase ActivePower { get; set; }

        public MeasurementParameterBase RMSI1 { get; set; }

        public MeasurementParameterBase RMSI2 { get; set; }

        public MeasurementParameterBase RMSI3 { get; set; }
    }
}
