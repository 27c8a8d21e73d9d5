/*
 * Bindable holder for a single startup State string that raises a change notification whenever it
 * is set.
 */
using Microsoft.Practices.Prism.ViewModel;

namespace FENROBEX.Client.CoreModule.ViewModels
{
    public class StartUpViewModel : NotificationObject
    {
        private string _State;
        public string State
        {
            get { return _State; }
            set { _State = value; RaisePropertyChanged(nameof(State)); }
        }
    }
}
