namespace FENROBEX.Server.Common.Data.Enums
{
    /// <summary>
    /// Each value equals the numeric part of its name, so the model number converts straight to the
    /// member.
    /// </summary>
    public enum Technology:int
    {
        G4500 = 4500,
        G3500 = 3500,
        G4430 = 4430,
        G4420 = 4420,
        G4410 = 4410
    }
}
