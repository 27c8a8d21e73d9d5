/*
 * Lists three configuration kinds, each tagged with a LocalizedDescription that holds a resource
 * key and an English text.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public enum ConfigurationType
    {
        
        [LocalizedDescription("System_Units_Downloading", "Data acquisition")]
        DataAcqusition,
        
        [LocalizedDescription("System_Units_Parse", "File processing")]
        FileProcess,
        
        [LocalizedDescription("System_Units_HistoricalData", "historical Data")]
        HistoricalDataCalculation

    }
}
