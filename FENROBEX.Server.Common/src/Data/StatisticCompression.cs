namespace FENROBEX.Server.Common.Data
{
    /// <summary>
    /// Provides names of available compressions that are
    /// supported for computing Statistcs
    /// </summary>
    public enum StatisticCompression:byte
    {
        /// <summary>
        /// Generates curve with Values and Keys according to step
        /// </summary>
        ValuesAndKeys,

        /// <summary>
        /// Generates curve with Fixed Step increase between consecutive Keys
        /// </summary>
        FixedStep
    }

    /// <summary>
    /// Provides available Inserting steps that are supported
    /// for computing Statistics
    /// </summary>
    public enum StatisticDataStep:byte
    {
        /// <summary>
        /// Increase step of Statistics k domain vlaue by 10
        /// </summary>
        Step_10,
        /// <summary>
        /// Increase step of Statistics k domain vlaue by 5
        /// </summary>
        Step_5,
        /// <summary>
        /// Increase step of Statistics k domain vlaue by 1
        /// </summary>
        Step_1,
        /// <summary>
        /// Increase step of Statistics k domain vlaue by 0.5
        /// </summary>
        Step_05,
        /// <summary>
        /// Increase step of Statistics k domain vlaue by 0.1
        /// </summary>
        Step_01,
        /// <summary>
        /// Increase step of Statistics k domain vlaue by 0.05
        /// </summary>
        Step_005,
        /// <summary>
        /// Increase step of Statistics k domain vlaue by 0.01
        /// </summary>
        Step_001
    }
}
