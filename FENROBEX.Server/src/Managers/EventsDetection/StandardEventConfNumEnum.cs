namespace FENROBEX.Server.Managers.EventsDetection
{
    /// <summary>
    /// Resolution numbers under which the historical calc table (RecalcGroup 250) records the time
    /// ranges where the voltage-change and current-change calculations of pushed data are done;
    /// FENROBEXEventDetectionManager skips regular detection where they cover a whole interval.
    /// The original numbers are not known and no code in this tree writes such rows yet: the values
    /// lie outside the resolutions the server writes (1..3, 100..400, 1000..1400), so the coverage
    /// reads 0% and detection runs over every interval until a writer uses these numbers.
    /// </summary>
    public enum StandardEventConfNumEnum
    {
        VOLTAGE_CHANGE = 1500,
        CURRENT_CHANGE = 1600
    }
}
