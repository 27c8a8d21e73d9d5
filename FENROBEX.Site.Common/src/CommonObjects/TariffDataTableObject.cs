namespace FENROBEX.Site.Common.CommonObjects
{
    /// <summary>
    /// One row of a tariff energy table, as the report shows it: the period (left blank on the
    /// following rows of the same period), the tariff name and the energy.
    /// </summary>
    public class TariffDataTableObject
    {
        public string Date { get; set; }
        public string TariffName { get; set; }
        public string EnergyValue { get; set; }
    }
}
