/*
 * Holds a wizard view model and its view for the host: it binds the view to the model and
 * re-raises the model's wizard state changes with the wrapper as sender. Dispose undoes this by
 * unsubscribing, clearing the wizard's pages and unbinding the view.
 */
using System;
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.Tasks.ExportGenericTaskUI.ViewModels;


namespace FENROBEX.Tasks.ExportGenericReportTaskUI.Pipeline
{
  public class UIElementWrapper : IUIElementWrapper, IDisposable
  {
    public UIElementView FrameworkElement { get; set; }
    private ExportGenericReportWizardViewModel _wizardVM;

    public UIElementWrapper(ExportGenericReportWizardViewModel wizardVM, UIElementView frameworkElement)
    {
      _wizardVM = wizardVM;
      this.FrameworkElement = frameworkElement;
      FrameworkElement.DataContext = _wizardVM;
      _wizardVM.WizardStateChangedEvent += OnWizardStateChangedEvent;
    }

    public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;

    private void OnWizardStateChangedEvent(object sender, WizardStateChangedEventArgs e)
    {
      if (WizardStateChangedEvent != null)
      {
        // Exceptions from host handlers are caught and dropped, so they never reach the view model
        // that raised the change.
        try
        {
          WizardStateChangedEvent(this, e);
        }
        catch
        {
        }
      }
    }

    public void Dispose()
    {
      _wizardVM.WizardStateChangedEvent -= OnWizardStateChangedEvent;
      _wizardVM.Pages.Clear();
      FrameworkElement.DataContext = null;
    }
  }
}
