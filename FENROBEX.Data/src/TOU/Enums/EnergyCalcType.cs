/*
 * Energy calculation kinds with explicit values. None is 0, consumption kinds are 1 to 3, demand
 * kinds are 4 to 6, PF is 7, and further members run from 8 to 13.
 */
namespace FENROBEX.Data.TOU.Enums
{
    public enum EnergyCalcType
    {
        None = 0,
        ConsuptionAct = 1,
        ConsumtionReact = 2,
        ConsumptionApp = 3,
        DemandAct = 4,
        DemandReact = 5,
        DemandApp = 6,
        PF = 7,
        // Names the server and other parts use.
        Active = 8,
        Reactive = 9,
        Apparent = 10,
        ActiveDemand = 11,
        ReactiveDemand = 12,
        ApparentDemand = 13
    }
}
