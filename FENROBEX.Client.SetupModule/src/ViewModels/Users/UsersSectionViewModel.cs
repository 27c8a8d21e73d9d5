/*
 * Declares the base for user-setup sections, each of which must refresh itself on request, and a
 * holder of two selection indexes (section and permission tab) that both start at zero.
 */
using FENROBEX.CommonUI.ViewModels;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public abstract class UsersSectionViewModel : BaseNamedViewModel
    {
        public abstract void RefreshViewModel();
      
        public UsersSectionViewModel(string displayName) : base(displayName) { }
    }



    public class UserGroupWorkspaceSelectionIdexes
    {
        public int SelectedSectionIndex;
        public int SelectedPermissionTabIndex;

        public UserGroupWorkspaceSelectionIdexes()
        {
            SelectedSectionIndex = 0;
            SelectedPermissionTabIndex = 0;
        }
    }
}
