/*
 * Device model codes whose values equal the model numbers; for example, G4500 is 4500.
 */
namespace FENROBEX.Server.Common.Data.Enums
{
    public enum Technology
    {
        G4500 = 4500,
        G3500 = 3500,
        G4430 = 4430,
        G4420 = 4420,
        G4410 = 4410
    }
}
