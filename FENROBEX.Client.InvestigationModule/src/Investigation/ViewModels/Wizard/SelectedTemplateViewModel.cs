/*
 * A list entry for a chosen template that shows the template's name and an enabled flag. Its
 * command passes the template back to the removal callback that the caller supplies.
 */
using System;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.Template;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class SelectedTemplateViewModel : BaseNamedViewModel
    {
        private bool _isEnabled;
        private TemplateBase _template;
        public DelegateCommand UnselectGroupItemCommand { get; private set; }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

        public SelectedTemplateViewModel(TemplateBase template, bool isEnabled, Action<TemplateBase> removeTemplate) : base("")
        {
            _template = template;
            IsEnabled = isEnabled;
            InitData();
            // The lambda captures the template, so running the command calls removeTemplate with
            // the same template this entry was built for.
            UnselectGroupItemCommand = new DelegateCommand(() => { removeTemplate.Invoke(_template); });

        }

        void InitData()
        {
            // The display name is set once from the template. The base was built with an empty
            // name, and later renames of the template are not picked up.
            DisplayName = _template.Name;
        }
    }
}
