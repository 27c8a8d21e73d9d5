using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.Data;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Services
{
    /// <summary>
    /// Hold all tokens in 1 place
    /// Causes a dependency between all modules
    /// </summary>
    public interface IViewsControllerService
    {
        /// <summary>
        /// Tokens are looked up by region name.
        /// </summary>
        IEnumerable<ViewToken> GetViewTokens(string regionName);
        void AddViewToken(ViewToken token);
        void RemoveViewToken(ViewToken token);
        /// <summary>
        /// 2 phase - Opens a wizard first, then a module upon completion.
        /// Parameters are navigaiton module code, and the configuration that needs to be passed to the new module 
        /// </summary>
        DelegateCommand<ViewToken> SwitchViewCommand { get; }

        /// <summary>
        /// Switches or opens a view, filling the new module with the requested context
        /// </summary>
        /// <param name="moduleCode"></param>
        /// <param name="navigateModuleConfiguration"></param>
        void SwitchView(string moduleCode, object navigateModuleConfiguration);
    }
}
