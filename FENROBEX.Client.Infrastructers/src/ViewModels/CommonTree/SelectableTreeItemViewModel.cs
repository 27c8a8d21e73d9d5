/*
 * Adds a selection flag to the common tree node and implements property change notification
 * itself, because the base is a DependencyObject rather than a notification object. The
 * constructor writes the initial flag straight to the field, so no event fires. The setter always
 * stores the value and raises the event, even when the value is unchanged.
 */
namespace FENROBEX.Client.Infrastructers.ViewModels.CommonTree
{
    using System.ComponentModel;
    using Microsoft.Practices.Prism.ViewModel;

    public class SelectableTreeItemViewModel : CommonTreeItemViewModel, System.ComponentModel.INotifyPropertyChanged
    {

        protected bool _isSelected;

        public SelectableTreeItemViewModel(string displayName, bool isSelected = false)
            : base(displayName)
        {
            this._isSelected = isSelected;
        }

        public virtual bool IsSelected
        {
            get
            {
                return this._isSelected;
            }

            set
            {
                this._isSelected = value;
                this.RaisePropertyChanged("IsSelected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises one event per given name, in the given order; with no subscribers it does
        /// nothing.
        /// </summary>
        public void RaisePropertyChanged(params string[] properyNames)
        {
            if (this.PropertyChanged != null)
            {
                foreach (var properyName in properyNames)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(properyName));
                }
            }
        }
    }
}
