/*
 * Wraps one template as a selectable, deletable list item named after the template. Setting
 * IsSelected passes the new value and the item to the handler given at construction, but raises no
 * notification itself. Unselect clears the flag and notifies bindings without calling that
 * handler, so an owner can clear other items from inside the handler without re-entering it.
 */
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI.Template;
using FENROBEX.CommonUI.ViewModels;
using System;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard.Pages.SelectTemplatesPage
{
    public class AvailableTemplateViewModel : BaseNamedViewModel
    {
        private bool _isSelected;
        private Action<bool, AvailableTemplateViewModel> _onSelectHandler;
        public AvailableTemplateViewModel(TemplateBase template, Action<TemplateBase> deleteTemplate, Action<bool, AvailableTemplateViewModel> onSelectHandler) : base(template.Name)
        {
            Template = template;
            // The lambda captures the constructor argument, so assigning a different Template
            // later does not change which template gets deleted.
            DeleteTemplateCommand = new DelegateCommand(() => deleteTemplate(template));
            _onSelectHandler = onSelectHandler;
        }

        public DelegateCommand DeleteTemplateCommand { get; set; }

        public TemplateBase Template { get; set; }
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                _onSelectHandler(_isSelected, this);
            }
        }

        public void Unselect()
        {
            _isSelected = false;
            RaisePropertyChanged(() => IsSelected);
        }
    }
}
