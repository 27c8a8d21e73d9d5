/*
 * Base view models for compliance results: each starts with status INSUFFICIENT under a display
 * name, and the workspace subclass adds a loading flag that notifies bindings whenever it is set.
 */
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.PowerQuality.Enums;
using System.ComponentModel.Composition;
using System.Xml.Serialization;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class BaseComplianceViewModel:BaseNamedViewModel
    {
        public BaseComplianceViewModel(string displayName):base(displayName)
        {
            // Stays INSUFFICIENT until a caller assigns a result.
            ComplianceStatus = ComplianceResultEnum.INSUFFICIENT;
        }

        public ComplianceResultEnum ComplianceStatus { get; set; }

        public string ComplianceStatusDesc { get; set; }

        public virtual string[] GetRuleValues()
        {
            // The default yields one element that is null; overrides can return real rule values.
            return new string[1];
        }
    }
    public class ComplianceParameterWorkspaceBase : BaseComplianceViewModel
    {
        private bool _isLoading = false;
        public ComplianceParameterWorkspaceBase(string displayName)
            : base(displayName)
        {
        }

        public bool IsDataLoading
        {
            get
            {
                return _isLoading;
            }
            set
            {
                // The field is written before the notification, so listeners read the new value;
                // it fires even when the value is unchanged.
                _isLoading = value;
                this.RaisePropertyChanged("IsDataLoading");
            }
        }


        
    }

}
