namespace FENROBEX.Client.OverviewModule.Controllers
{
    /// <summary>
    /// The module's controller (ModuleController): it opens the floating map windows on the
    /// CreateFloatingWindowEvent; the main view model imports it so that it is created.
    /// </summary>
    public interface IModuleController
    {
    }
}
