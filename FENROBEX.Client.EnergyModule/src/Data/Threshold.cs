/*
 * Holds a minimum and a maximum value with no ordering check.
 */
namespace FENROBEX.Client.EnergyModule.Data
{
    public class Threshold
    {
        public double Min { get; set; }
        public double Max { get; set; }
    }
}
