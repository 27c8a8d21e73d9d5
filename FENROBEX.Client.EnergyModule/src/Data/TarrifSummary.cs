/*
 * Pairs a summary amount with a display color that defaults to empty.
 */
namespace FENROBEX.Client.EnergyModule.Data
{
    public class TarrifSummary
    {
        public double Summary { get; set; }
        public string Color { get; set; } = string.Empty;
    }
}
