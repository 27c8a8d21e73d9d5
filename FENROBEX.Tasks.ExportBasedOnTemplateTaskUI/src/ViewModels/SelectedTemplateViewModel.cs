/*
 * Represents one selected template file as a named item that carries its XML, an identifier and an
 * enabled flag, which starts as true. The unselect command hands this instance to the removal
 * callback supplied at construction.
 */
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI.ViewModels;
using System;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTaskUI.ViewModels
{
    public class SelectedTemplateViewModel : BaseNamedViewModel
    {
        private bool _isEnabled;

        public DelegateCommand UnselectGroupItemCommand { get; private set; }
        public string TemplateXML { get; private set; }
        public Guid TemplateID { get; private set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged(nameof(IsEnabled));
            }
        }

        public SelectedTemplateViewModel(Guid templateID, string templateName, string templatesXMLStr, Action<SelectedTemplateViewModel> removeTemplate) : base (templateName)
        {
            TemplateXML = templatesXMLStr;
            TemplateID = templateID;
            IsEnabled = true;
            // The lambda captures this instance, so the callback receives the exact item to remove
            // from the owner's collection and the container.
            UnselectGroupItemCommand = new DelegateCommand(() => removeTemplate(this));
        }

        internal void FireChanges()
        {
            RaisePropertyChanged("DisplayName");
        }
    }
}
