namespace FENROBEX.Data.Measurements.Enums
{
    /// <summary>
    /// The numeric values do not follow the required calculation order noted below. For example,
    /// VecAmp is 7 but must run before the angle types that reuse vectors.
    /// </summary>
    public enum AvgCalculationType : byte
    {
        /// <summary>
        /// Arithmetic
        /// </summary>
        Arithmetic = 0,
        /// <summary>
        /// RMS
        /// </summary>
        RMS = 1,
        /// <summary>
        /// Angle
        /// </summary>
        Angle = 2, // Need to be after Arithmentic, RMS, and Vector
        /// <summary>
        /// AngleAmp
        /// </summary>
        AngleAmp = 3, // Need to be after Vector, VecAmp - Since we use already calculated vectors
        /// <summary>
        /// AngleAmpVec
        /// </summary>
        AngleAmpVec = 4,
        /// <summary>
        /// AngleSinSum
        /// </summary>
        AngleSinSum = 5,
        /// <summary>
        /// AngleCosSum
        /// </summary>
        AngleCosSum = 6,
        /// <summary>
        /// VecAmp
        /// </summary>
        VecAmp = 7, // Need to be before Vector - Since we use already calculated vectors
        None = 8
    }
}
