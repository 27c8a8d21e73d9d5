namespace FENROBEX.Data.Measurements.Enums
{
    /// <summary>
    /// Specifies which channels are the Parameters pertains.
    /// The correct channel list should be attacted to the method (i.e GetParameterIdByTemplateId(SupportChannelTypeEnum))
    /// </summary>

    public enum SupportChannelTypeEnum : byte
    {
        /// <summary>
        /// VoltageCurrent marks parameters that apply to both channel kinds. None is last, at value
        /// 4.
        /// </summary>
        Voltage, 
        Current,
        VoltageCurrent,
        Frequency,
        None,
        // Names the server and other parts use.
        All,
        CurrentChannels,
        VoltageAndCurrentChannels,
        NoSupport,
        UAndIChannels,
        IChannels,
        AllChannels,
        AuxChannels,
        Unsupport,
        AD,
        State,
        Status,
        DD,
        Calc,
        STATION
    }
}
