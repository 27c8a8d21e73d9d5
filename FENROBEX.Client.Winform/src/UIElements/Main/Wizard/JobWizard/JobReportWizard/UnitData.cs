// Written from its callers (ucJobPageReportPriredorComponents, frmJobReportWizard; the original file is not in
// the sources): a unit picked for the Priredor report, by physical and virtual name.
namespace FENROBEX.Client.Winform.UIElements.Main.Wizard.JobWizard.JobReportWizard
{
    public class UnitData
    {
        public string PhysicalName { get; set; }
        public string VirtualName { get; set; }
    }
}
