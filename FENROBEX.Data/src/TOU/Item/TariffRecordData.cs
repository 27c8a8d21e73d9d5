namespace FENROBEX.Data.TOU.Item
{
    /// <summary>
    /// The tariff that applies from Start (in ticks) until the next record's Start.
    /// </summary>
    public class TariffRecordData
    {
        public TariffRecordData(long start, TariffData tariff)
        {
            Start = start;
            Tariff = tariff;
        }

        public long Start { get; set; }

        /// <summary>
        /// Where the record ends (in ticks), for the client's calendar preview.
        /// </summary>
        public long End { get; set; }

        public TariffData Tariff { get; set; }

        public override string ToString()
        {
            return Start + " " + Tariff;
        }
    }
}
