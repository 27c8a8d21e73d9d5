namespace FENROBEX.Data.Synchronize
{
    /// <summary>
    /// Members without explicit values are numbered in order from Min = 0 up to
    /// AVGAngleAndAmpVecSummup = 24. Stored or transmitted bytes depend on this order, so add new
    /// members only at the end.
    /// </summary>
    public enum SyncAction : byte
    {
        Min = 0,
        Max,
        AvgRMS,
        AvgAritmetic,
        AvgAritmeticWitoutWeights,
        AvgAngle,
        AvgAngleAndAmp,
        AVGAngleSumSin,
        AVGAngleSumCos,
        AvgAngleSummup,
        AvgAngleAndAmpSummup,
        Sample,
        PLTSample,
        UnionWaveCycStat,
        Incremental,
        MinAngle,
        MaxAngle,
        MinPFLoad,
        MaxPFLoad,
        MinPFSource,
        MaxPFSource,
        AvgVecAmp,
        AVGAmpVecSummup,
        AVGAngleAndAmpVec,
        AVGAngleAndAmpVecSummup,
    }
}
