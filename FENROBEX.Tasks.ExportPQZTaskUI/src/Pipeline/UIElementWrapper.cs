/*
 * Wraps the wizard view model and its control for the host, and re-raises the view model's
 * wizard-state changes through its own event with the wrapper as sender. Dispose detaches that
 * forwarding, empties the view model's page list and clears the control's binding, after which no
 * further state changes are forwarded.
 */
using System;
 using FENROBEX.AddOn.TaskUI.AddOnView;
 using FENROBEX.AddOn.TaskUI.AddOnView.Events;
 using FENROBEX.Tasks.ExportPQZTaskUI.View;
 using FENROBEX.Tasks.ExportPQZTaskUI.ViewModels;
 namespace FENROBEX.Tasks.ExportPQZTaskUI.Pipeline
 {
     public class UIElementWrapper : IUIElementWrapper, IDisposable
     {
         private ExportPQZWizardViewModel _wizardVM;
        
         public UIElementView FrameworkElement { get; set; }
         public UIElementWrapper(ExportPQZWizardViewModel wizardVM,PQZWizardControl frameworkElement)
         {
             _wizardVM = wizardVM;
             FrameworkElement = frameworkElement;
             // The factory already set this DataContext, and setting it again ties the control to
             // exactly the view model this wrapper listens to.
             FrameworkElement.DataContext = _wizardVM;
             _wizardVM.WizardStateChangedEvent += OnWizardStateChangedEvent;
         }
         public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent;
         private void OnWizardStateChangedEvent(object sender, WizardStateChangedEventArgs e)
         {
             if (WizardStateChangedEvent != null)
             {
                 try
                 {
                     // Any exception thrown by a subscriber is swallowed here, so it never reaches
                     // the view model that raised the change.
                     WizardStateChangedEvent.Invoke(this, e);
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
              FrameworkElement.DataContext=null;
         }
     }
}
