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
        None = 8,
        // Names the server and other parts use.
        Instantaneous = 9,
        Minimum = 10,
        Maximum = 11,
        Average = 12,
        Sum = 13,
        First = 14,
        Last = 15,
        Median = 16,
        EACH_PERIOD_LATEST_AVG = 17,
        MULTI_CHANNEL_AVG_ANGLE = 18,
        VECTOR_ALGEBRAIC_TRIG_AVG = 19,
        VECTOR_TRIG_AVG = 20,
        Avg15MIN = 21,
        Immediate = 22,
        CiclycHistogramStat = 23,
        AvgWithEmbeded = 24,
        Simple = 25,
        MinimumOfAggregate = 26,
        Avg10minuts = 27,
        Harmonic = 28,
        Linear = 29,
        Aritmetic = 30,
        Calculate = 31,
        Arithmethic = 32,
        SUM_Avg = 33,
        RMS_Avg = 34,
        Mathematic = 35,
        Quadratic = 36,
        CalculationByMean = 37,
        CalculationByRMS = 38,
        AvgOfAvg = 39,
        Default = 40,
        Mean = 41,
        RootMeanSquare = 42,
        AngleDegree = 43,
        Unkwown = 44,
        SimpleNumber = 45,
        AngularAverange = 46,
        Magnitude = 47,
        Real = 48,
        Inst = 49,
        NoCalc = 50,
        NotAvailable = 51,
        Min = 52,
        Avg95Value14AndNumOfWeeks4 = 53,
        Weighted = 54,
        Aggregated = 55,
        NotCalculated = 56,
        Percentile95 = 57
    }
}
