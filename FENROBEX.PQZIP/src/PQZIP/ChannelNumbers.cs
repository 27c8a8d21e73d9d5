namespace FENROBEX.PQZIP
{
    /// <summary>
    /// Channels a device event points at: the virtual phase channels 1 to 3, the line-to-line
    /// channels 12 to 14 and the frequency channel 194, as the reader numbers them.
    /// </summary>
    public enum ChannelNumbers
    {
        VRMS_I = 1,
        VRMS_II = 2,
        VRMS_III = 3,
        VLL_PH_I = 12,
        VLL_PH_II = 13,
        VLL_PH_III = 14,
        FREQ_GRID = 194
    }
}
