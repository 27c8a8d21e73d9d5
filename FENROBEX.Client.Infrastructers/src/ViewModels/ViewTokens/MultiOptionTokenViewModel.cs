/*
 * View model for a token with submodules. The base wraps the token itself, and Submodules gets one
 * plain ViewTokenViewModel per submodule, in the token's order.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels.ViewTokens
{
    using FENROBEX.Client.Infrastructers.Data;
    using System.Collections.ObjectModel;

    public class MultiOptionTokenViewModel : ViewTokenViewModel
    {
        public MultiOptionTokenViewModel(MultiSubmodulesViewToken vt)
            : base(vt)
        {
            Submodules = new ObservableCollection<ViewTokenViewModel>();

            foreach (ViewToken sModule in vt.Submodules)
            {
                Submodules.Add(new ViewTokenViewModel(sModule));
            }
        }
    }
}
