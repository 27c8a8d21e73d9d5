/*
 * Intercepts paste on a TextBox and, when the clipboard text is a GUID, writes it into the
 * LicenseKey of a ProvideLicenseKeyPageViewModel. Two routes lead into TryPaste. PreviewKeyDown
 * catches V pressed with a modifier and reads the system clipboard. The DataObject pasting handler
 * reads the Unicode text of the pasted data. Both routes log any exception and then mark the event
 * handled. OnAttached and OnDetaching add and remove the same pair of handlers, so a detached
 * behavior no longer reacts.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using FENROBEX.Client.CoreModule.Controllers;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.CoreModule.ViewModels.InstallLicenseWizard;
using FENROBEX.Client.CoreModule.Views;

namespace FENROBEX.Client.CoreModule.Behaviors
{
    public class CntrlVTextBoxBehaivior : Behavior<TextBox>
    {
        const int GUID_LENGHT = 32;
        protected override void OnAttached()
        {
            AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;  
            DataObject.AddPastingHandler(AssociatedObject, OnPaste);
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
            DataObject.RemovePastingHandler(AssociatedObject, OnPaste);
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.V || Keyboard.Modifiers == ModifierKeys.None)
                return;

            try
            {
                var clipBoardContentStr = Clipboard.GetText();
                TryPaste(clipBoardContentStr);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

            // Marking the key press handled stops the TextBox from running its own paste for this
            // gesture, so only TryPaste acts on the clipboard text.
            e.Handled = true;
        }

        private void TryPaste(string guidStr)
        {
            // The view model is found through the DataContext of the Grid that
            // Common.FindVisualParent returns for the TextBox. If there is no such Grid, or its
            // DataContext is another type, nothing is changed and no error is raised.
            var provideLicenseKeyPageFrameworkElement = Common.FindVisualParent<Grid>(AssociatedObject);
            if (provideLicenseKeyPageFrameworkElement == null)
                return;
            var provideLicenseKeyPageViewModel = provideLicenseKeyPageFrameworkElement.DataContext as ProvideLicenseKeyPageViewModel;
            if (provideLicenseKeyPageViewModel == null)
                return;

            // A null argument throws here, and both callers catch and log it. Text that
            // Guid.TryParse rejects leaves LicenseKey unchanged. For example, a hyphenated
            // 36-character GUID with surrounding spaces becomes the same value as 32 lowercase hex
            // digits with no hyphens.
            guidStr = guidStr.Trim();
            Guid guid;
            if (Guid.TryParse(guidStr, out guid))
            {
                string licenseKey = guid.ToString("N");
                provideLicenseKeyPageViewModel.LicenseKey = licenseKey;
            }
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Passing true lets data that can be converted to Unicode text qualify as well.
            // Anything else returns early without marking the event handled.
            if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
                return;
            

            var clipBoardContentStr = e.SourceDataObject.GetData(DataFormats.UnicodeText) as string;

            try
            {
                TryPaste(clipBoardContentStr);
            }
            catch(Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

            e.Handled = true;
        }
    }
}
