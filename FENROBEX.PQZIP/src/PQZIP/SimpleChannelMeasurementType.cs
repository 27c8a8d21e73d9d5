namespace FENROBEX.PQZIP
{
    /// <summary>
    /// Kind of a simple-parameter channel, stored as a byte in the channel's recorded-type and
    /// measurement-type configurations.
    /// </summary>
    public enum SimpleChannelMeasurementType : byte
    {
        AnalogInput,
        AnalogOutput,
        CustomParameter,
        LowVoltageDC
    }
}
