/*
 * Abstracts file selection as a callable that returns the chosen path.
 */
using System;
namespace FENROBEX.Tasks.UnitMaintenanceTaskUI.Controllers
{
    public interface IDialogController
    {
        Func<string> BrowseSourceFileCommand { get; }
    }
}
