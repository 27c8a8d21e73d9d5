/*
 * Shows or hides grid columns when a ShowHideFieldsEvent is published: each column whose FieldName
 * is in the event's field list takes the event's ShowFields value, and unlisted columns keep their
 * visibility.
 */
using DevExpress.Xpf.Grid;
using FENROBEX.Client.SystemModule.Events;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using System.Linq;
using System.Windows.Interactivity;

namespace FENROBEX.Client.SystemModule.Behaviors
{
    public class HideColumnsBehavior : Behavior<GridControl>
    {
        private IEventAggregator _eventAggregator;

        public HideColumnsBehavior()
        {
            // Subscribes in the constructor, so events published before a grid is attached are
            // dropped by the null check.
            this._eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            this._eventAggregator.GetEvent<ShowHideFieldsEvent>().Subscribe(this.OnShowHideEvents);
        }
        private void OnShowHideEvents(ShowHideFieldsEventArgs args)
        {
            if (this.AssociatedObject != null && this.AssociatedObject.Columns.Count > 0)
            {
                for (int i = 0; i < this.AssociatedObject.Columns.Count; i++)
                {
                    var column = this.AssociatedObject.Columns[i];
                    if (args.Fileds.Contains(column.FieldName))
                    {
                        column.Visible = args.ShowFields;
                    }
                }
            }
        }
    }
}
