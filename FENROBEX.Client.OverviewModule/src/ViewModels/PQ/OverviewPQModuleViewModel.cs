/*
 * Groups the three widget view models of the Overview PQ section. Each one is created here with
 * new and resolves its own services. ComplianceViewModel captures the dispatcher of the thread
 * that runs this constructor.
 */
using FENROBEX.Client.OverviewModule.ViewModels.PQ.Modules;

namespace FENROBEX.Client.OverviewModule.ViewModels.PQ
{
    public class OverviewPQModuleViewModel
    {       
        public OverviewPQModuleViewModel()
        {            
            ComplianceModule = new ComplianceViewModel();
            SystemFaultsModel = new SystemFaultsViewModel();
            FaultsModel = new FaultsViewModel();           
        }       

        public ComplianceViewModel ComplianceModule { get; set; }
        public SystemFaultsViewModel SystemFaultsModel { get; set; }
        public FaultsViewModel FaultsModel { get; set; }
    }
}
