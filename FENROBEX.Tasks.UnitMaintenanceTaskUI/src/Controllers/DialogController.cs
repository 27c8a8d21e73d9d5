/*
 * Exposes a single-file open dialog as a Func<string> that view models call to get the chosen
 * path.
 */
using System;
using FENROBEX.Translator;
using Microsoft.Win32;

namespace FENROBEX.Tasks.UnitMaintenanceTaskUI.Controllers
{
    public class DialogController : IDialogController
    {
               public DialogController()
        {
            BrowseSourceFileCommand = BrowseSourceFileCommandHandler;
        }

        public Func<string> BrowseSourceFileCommand { get; private set; }

        private string BrowseSourceFileCommandHandler()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Multiselect = false;
            openFileDialog.InitialDirectory = string.Empty;
            var dialogResult = openFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool, so both false and null (dialog cancelled or
            // closed) fall through to the empty-string result below.
            if (dialogResult == true)
            {
                return openFileDialog.FileName;
            }
            return "";
        }
    }
}
