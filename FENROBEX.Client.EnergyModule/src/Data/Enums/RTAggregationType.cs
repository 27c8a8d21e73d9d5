/*
 * Energy quantities a real-time view can aggregate by: active and reactive energy, each split into
 * In and Out, plus apparent energy. IRTDataSource.AggregateBy reports the one in use, and
 * IEnergyService.GetRTData takes it as a request argument.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.EnergyModule.Data.Enums
{
    public enum RTAggregationType
    {
        [LocalizedDescription("Energy_RTAggregationType_ActiveEnergyIn", "Active energy In")]
        ActiveEnergyIn, 
        [LocalizedDescription("Energy_RTAggregationType_ActiveEnergyOutIn", "Active energy Out")]
        ActiveEnergyOut,
        [LocalizedDescription("Energy_RTAggregationType_ReactiveEnergyIn", "Reactive energy In")]
        ReactiveEnergyIn, 
        [LocalizedDescription("Energy_RTAggregationType_ReactiveEnergyOut", "Reactive energy Out")]
        ReactiveEnergyOut,
        [LocalizedDescription("Energy_RTAggregationType_ApparentEnergy", "Apparent energy")]
        ApparentEnergy,              
    }
}
