/*
 * Lets a host refresh, clean up, or focus a section by group code.
 */
namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public interface ISectionViewModel
    {
        void RefreshViewModel();

        void CleanUp();

        void SelectConfigurationGroup(string groupCode);
    }
}
