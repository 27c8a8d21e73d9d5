namespace FENROBEX.Client.Infrastructers.Enums.MeasurementParameters
{
    /// <summary>
    /// Which aggregate quantities a measurement parameter offers.
    /// </summary>
    public enum AvailableParameterQuantityFilter
    {
        MinMaxAvg, //is for those parameters that have min max and avarage
        SampleOnly,
        SampleAvg,
        Sum,
        MinMaxAvgSum, //all of those like SAG and SOG
        // Names the server and other parts use.
        RealTime,
        TopLevelOnly,
        All,
        OneParameterPerRow,
        OnlyValues,
        OnlySpectrum,
        OnlyHarmonicsAndInterharmonics
    }
}
