/*
 * Cancel-detection state: adds reload flags and a low-resolution container to the base detection
 * details. New instances start set to load the reference parameter, with saving of last cancel
 * samples off.
 */
using FENROBEX.Server.DataBase.Data;

namespace FENROBEX.Server.Common.EventDetectionModule.EventConfigData
{
    public class CancelDetectionDetails : EventDetectionDetails
    {
        public bool IsNeedToLoadRefMsrPrm { get; set; }
        public bool IsNeedToSaveLastCancelMsrPrmSamples { get; set; }
        public bool IsNeedToLoadMsrPrm { get; set; }
        public FENROBEX.Server.DataBase.Data.ParameterDataContainer<float> ParameterDataContainerInCancelLowRes { get; set; }

        public CancelDetectionDetails()
        {
            IsNeedToLoadRefMsrPrm = true;
            IsNeedToSaveLastCancelMsrPrmSamples = false;
        }
    }
}
