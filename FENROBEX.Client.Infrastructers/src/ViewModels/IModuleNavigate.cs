/*
 * Contract to navigate a module using an untyped configuration object.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.Infrastructers.ViewModels
{
    public interface IModuleNavigate
    {
        void Navigate(object navigateConfiguration);
    }
}
