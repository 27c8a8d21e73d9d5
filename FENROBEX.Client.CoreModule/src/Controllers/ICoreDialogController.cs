/*
 * Declares the core module's dialog commands as delegate properties. Callers invoke a Func to open
 * a dialog and get a PQZStatus back, and an implementer supplies each Func.
 */
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.CoreModule.Enums;
using IoC = Microsoft.Practices.ServiceLocation.ServiceLocator;
using System;
using FENROBEX.Client.CoreModule.ViewModels.InstallLicenseWizard;
using TelroLor;
using FENROBEX.Data.Common;
using System.Windows.Controls;
using FENROBEX.Client.Infrastructers.View.Dialogs;

namespace FENROBEX.Client.CoreModule.Controllers
{
    public interface ICoreDialogController
    {
        Func<bool, string, PQZStatus> OpenInstallLicenseWizardCommand { get; }
        Func<PQZStatus> OpenAboutDialogCommand { get; }
        Func<Version, PQZDateTime, string, string, int, int, bool, string, string, PQZStatus> OpenDownloadClientNewVersionCommand { get; }
    }
}
