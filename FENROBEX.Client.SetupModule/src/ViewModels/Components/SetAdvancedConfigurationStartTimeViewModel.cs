/*
 * Bindable start-time choice for an advanced configuration. It starts at the current moment with
 * the now option selected and synchronisation off, and its properties raise no change
 * notifications.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using System;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public class SetAdvancedConfigurationStartTimeViewModel : NotificationObject
    {
        public SetAdvancedConfigurationStartTimeViewModel()
        {
            StartTime = DateTime.Now;
            IsNowSelected = true;
        }

        #region Bindings

        public DateTime StartTime { get; set; }

        public bool IsNowSelected { get; set; }

        public bool IsSynchronised { get; set; }

        #endregion
    }
}
