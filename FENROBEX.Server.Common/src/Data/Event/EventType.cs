/*
 * Lists event kinds as plain enum values numbered 0 through 7 in declaration order.
 */
namespace FENROBEX.Server.Common.Data.Event
{
    public enum EventType
    {
        G4K_SYSTEM,
        G4K_PQ,
        User,
        Initialization,
        MeteringEnergy,
        MeteringFlickering,
        MeteringTemperature,
        MeteringCompliance
    }
}
