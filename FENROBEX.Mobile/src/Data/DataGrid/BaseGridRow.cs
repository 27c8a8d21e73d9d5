/*
 * Base for grid row objects that tell bound listeners when a named property changes; subclasses
 * raise the event and may override an empty row-clearing hook.
 */
using System.ComponentModel;

namespace FENROBEX.Mobile.Data.DataGrid
{
    public class BaseGridRow : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
        {
            // With no subscribers the event is null, so the call is skipped.
            if (this.PropertyChanged != null)
                this.PropertyChanged((object)this, new PropertyChangedEventArgs(name));
        }

        public virtual void ClearRowData()
        {
        }
    }
}
