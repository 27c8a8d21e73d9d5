/*
 * Lets an EventsLogViewModel found in the grid's Tag ask for the field names of the visible
 * columns in on-screen order, by registering the behavior as its ColumnsProvider when the grid
 * loads.
 */
using DevExpress.Xpf.Grid;
using FENROBEX.Client.SystemModule.Data;
using FENROBEX.Client.SystemModule.Enums;
using FENROBEX.Client.SystemModule.ViewModules;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace FENROBEX.Client.SystemModule.Behaviors
{
    public class LogChangeColumnsBehavior : Behavior<GridControl>, IGetColumns
    {
        protected override void OnAttached()
        {
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            base.OnAttached();
        }
        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            base.OnDetaching();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            EventsLogViewModel vm = AssociatedObject.Tag as EventsLogViewModel;
            if(vm != null)
            {
                vm.ColumnsProvider = this;
            }
        }

        public IEnumerable<string> GetColumns()
        {
            // Hidden columns are dropped and the rest are sorted by VisibleIndex, so Time at 1,
            // Source at 0 and a hidden Notes give Source, Time.
            return AssociatedObject.Columns.Where(column => column.Visible).OrderBy(column => column.VisibleIndex).Select(column => column.FieldName).ToList();
        }
    }
}
