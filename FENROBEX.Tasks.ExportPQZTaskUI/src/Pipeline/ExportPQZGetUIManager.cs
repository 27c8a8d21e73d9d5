/*
 * Acts as the add-in entry point that builds the export wizard UI. GetUI creates a wizard view
 * model from the supplied configuration text and the two request callbacks, binds it to a wizard
 * control, and returns both in a wrapper. Init only records the two configuration strings, and
 * Close is not supported.
 */
using System;
 using System.AddIn;
 using System.AddIn.Pipeline;
 using FENROBEX.AddOn.TaskUI.AddOnView;
 using FENROBEX.Tasks.ExportPQZTaskUI.View;
 using FENROBEX.Tasks.ExportPQZTaskUI.ViewModels;
 namespace FENROBEX.Tasks.ExportPQZTaskUI.Pipeline
 {
     /// <summary>
     ///     AddIn, which provides the view for the wizard
     /// </summary>
     [AddIn("ExportPQZ", Version = "1.0.0.48")]
     [QualificationData("Isolation", "ExportPQZAppDomain")]
     [QualificationData("AddOnCode", "ExportPQZ")]
     public class ExportPQZGetUIManager : TaskUIFactory_AddOnView, IDisposable
     {
         //configuration
         private string _commonConfigurationXml;
         private string _customConfigurationXml;
         private Func<byte[], byte[]> _binaryRequest;
         private Func<string, string> _xmlRequest;
         public void Init(string commonConfigurationXml, string customConfigurationXml)
         {
             _commonConfigurationXml = commonConfigurationXml;
             _customConfigurationXml = customConfigurationXml;
         }
         public IUIElementWrapper GetUI(string pqzConfiguration, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
         {
             // This stays null if building the view model or control throws, because the catch
             // below swallows every exception, so callers must check for null.
             UIElementWrapper retVal=null;
             // Each call replaces the callbacks stored by earlier calls.
             _binaryRequest = binaryRequest;
             _xmlRequest = xmlRequest;
             try
             {
                var wizardVM = new ViewModels.ExportPQZWizardViewModel(pqzConfiguration, _binaryRequest,_xmlRequest);
                 var frameworkElement = new PQZWizardControl()
                 {
                     DataContext = wizardVM,
                 };
                 retVal = new UIElementWrapper(wizardVM,frameworkElement);
             }
             catch (Exception)
             {
             }
             return retVal;
         }
 
         public void Close()
         {
             // Close always throws, so hosts cannot use it to shut the UI.
             throw new NotSupportedException();
         }
 
         public void Dispose()
         {
             //nothing to dispose
         }
     }
 }
