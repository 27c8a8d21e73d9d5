namespace FENROBEX.Node.DAL.Shared
{
    /// <summary>
    /// The values are numbered explicitly, so they must not be renumbered.
    /// </summary>
    public enum IndexType
    {
        General = 1,
        TenMin = 2,
        Statistic = 3
    }

    /// <summary>
    /// Enum about Parameter Class
    /// </summary>
    public enum ParameterClass
    {
        /// <summary>
        /// Simple parameter class
        /// </summary>
        SimpleParameter = 1,
        /// <summary>
        /// MultiChannel parameter class
        /// </summary>
        MultiChannelParameter = 2,
        /// <summary>
        /// ClsA parameter class
        /// </summary>
        ClsA_SimpleParameter = 3,
        /// <summary>
        ///  ClsA MultiChannel parameter class
        /// </summary>
        ClsA_MultiChannelParameter = 4,

        /// <summary>
        /// The 3-second and 10-minute classes continue the explicit numbering after the class A
        /// values.
        /// </summary>
        ThreeSec_SimpleParameter = 5,
        ThreeSec_MultiChannelParameter = 6,
        TenMin_SimpleParameter = 7,
        TenMin_MultiChannelParameter = 8,

        Statistic = 9,
    }

}
