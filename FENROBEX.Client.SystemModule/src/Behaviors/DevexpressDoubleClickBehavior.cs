/*
 * Customizes a DevExpress grid of component statuses: columns past the first three get custom
 * sorting and a shared display-text converter, sort and group comparisons use IComparable when
 * both values support it, and group rows take their text from IConfigurationViewModel values. A
 * StatusesViewModel read from Tag or DataContext receives the column order whenever columns
 * change, and its ValuesAdded event re-sorts the grid by the name column. Row handlers attach on
 * Loaded because they need the TableView, and a row double-click publishes a
 * SelectComponentBaseEvent with the row's server key and component ID.
 */
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Infrastructers.Events.SelectionEvents;
using FENROBEX.Client.SystemModule.ViewModules;
using FENROBEX.CommonUI.Utils;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using FENROBEX.Client.SystemModule.Converters;

namespace FENROBEX.Client.SystemModule.Behaviors
{
    public class DevexpressDoubleClickBehavior : System.Windows.Interactivity.Behavior<DevExpress.Xpf.Grid.GridControl>
    {
        /// <summary>
        /// Subscribes the grid events once, while handlers that need the view or the view model
        /// wait for Loaded and DataContextChanged.
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;

            AssociatedObject.CustomColumnGroup += AssociatedObject_CustomColumnGroup;
            AssociatedObject.CustomGroupDisplayText += AssociatedObject_CustomGroupDisplayText;
            AssociatedObject.DataContextChanged += AssociatedObject_DataContextChanged;
            AssociatedObject.Columns.CollectionChanged += Columns_CollectionChanged;
            AssociatedObject.CustomColumnSort += AssociatedObject_CustomColumnSort;
        }

        /// <summary>
        /// Sorts by IComparable when both cell values implement it, so 3 and 5 give a negative
        /// Result and 3 comes first; otherwise Handled stays false and the grid's own comparison
        /// applies.
        /// </summary>
        void AssociatedObject_CustomColumnSort(object sender, CustomColumnSortEventArgs e)
        {
            IComparable v1 = e.Value1 as IComparable;
            IComparable v2 = e.Value2 as IComparable;
            if(v1 != null && v2 != null)
            {
                e.Result = v1.CompareTo(v2);
                e.Handled = true;
            }
            
        }

        /// <summary>
        /// Any column that is added, removed or moved reapplies the column settings before the new
        /// order is reported.
        /// </summary>
        private void Columns_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ApplySettingsToColumns();
            ApplyColumnChanges();
        }

        /// <summary>
        /// Maps each header caption from the fourth column on to its VisibleIndex and hands the map
        /// to the StatusesViewModel in Tag; duplicate captions keep the last index. With three or
        /// fewer columns an empty map is still sent.
        /// </summary>
        private void ApplyColumnChanges()
        {
            StatusesViewModel vm = AssociatedObject.Tag as StatusesViewModel;
            if (vm != null)
            {
                List<GridColumn> columns = AssociatedObject.Columns.ToList();
                Dictionary<string, int> order = new Dictionary<string, int>();
                for (int i = 3; columns.Count > i; i++)
                {
                    order[columns[i].ActualColumnChooserHeaderCaption.ToString()] = columns[i].VisibleIndex;
                }
                vm.SetNewColumnOrder(order);
            }
        }

        /// <summary>
        /// Reapplies the column settings, then moves the ValuesAdded subscription from the old view
        /// model to the new one so only the current one re-sorts the grid.
        /// </summary>
        private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ApplySettingsToColumns();

            StatusesViewModel vm = e.OldValue as StatusesViewModel;
            if (vm != null)
                vm.ValuesAdded -= Vm_ValuesAdded;

            vm = e.NewValue as StatusesViewModel;
            if (vm != null)
                vm.ValuesAdded += Vm_ValuesAdded;
        }

        void Vm_ValuesAdded(object sender, EventArgs e)
        {
            try
            {
                // Dispatcher.Invoke runs the column changes on the behavior's dispatcher thread
                // and blocks the raiser until they finish; any exception is discarded.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    List<GridColumn> columns = AssociatedObject.Columns.ToList();

                    GridColumn setAsc = null;
                    for (int i = 3; columns.Count > i; i++)
                    {
                        // Every matching column is set to Ascending, but SortBy is called only
                        // with the last match.
                        if (IsNameColumn(columns[i].ActualColumnChooserHeaderCaption.ToString()))
                        {
                            setAsc = columns[i];
                            setAsc.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
                        }
                    }
                    if (setAsc != null)
                        AssociatedObject.SortBy(setAsc);
                }));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Expects the View to be a TableView; removing the handlers before adding them keeps
        /// repeated Loaded events from attaching them twice.
        /// </summary>
        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            TableView view = AssociatedObject.View as TableView;

            view.RowDoubleClick -= View_RowDoubleClick;
            view.RowDoubleClick += View_RowDoubleClick;

            // Takes the StatusesViewModel from Tag, or from DataContext when Tag does not hold one.
            StatusesViewModel vm = AssociatedObject.Tag as StatusesViewModel ?? AssociatedObject.DataContext as StatusesViewModel;
            if (vm != null)
            {
                vm.ValuesAdded -= Vm_ValuesAdded;
                vm.ValuesAdded += Vm_ValuesAdded;
            }
        }

        private void View_ShowFilterPopup(object sender, FilterPopupEventArgs e)
        {
        }

        private void ApplySettingsToColumns(bool sortAscNameColumn = false)
        {
            List<GridColumn> columns = AssociatedObject.Columns.ToList();

            GridColumn setAsc = null;
            // first 3 column is commnon for Components and Statuses
            for (int i = 3; columns.Count > i; i++)
            {
                // Custom sort mode makes the grid raise CustomColumnSort for these columns.
                columns[i].SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom;
                columns[i].AllowSorting = DevExpress.Utils.DefaultBoolean.True;

                // Columns without EditSettings get a new TextEditSettings, so every column from
                // the fourth on ends up with the converter.
                if (columns[i].EditSettings != null)
                {
                    columns[i].EditSettings.DisplayTextConverter = DynamicValueConverter.Converter;
                }
                else
                {
                    columns[i].EditSettings = new DevExpress.Xpf.Editors.Settings.TextEditSettings();
                    columns[i].EditSettings.DisplayTextConverter = DynamicValueConverter.Converter;
                }

                if (sortAscNameColumn && IsNameColumn(columns[i].ActualColumnChooserHeaderCaption.ToString()))
                {
                    setAsc = columns[i];
                    setAsc.SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
                }
            }

            if (sortAscNameColumn && setAsc != null)
                AssociatedObject.SortBy(setAsc);


        }

        /// <summary>
        /// Reads only Tag, so a view model reachable only through DataContext gives false.
        /// </summary>
        private bool IsNameColumn(string name)
        {
            StatusesViewModel vm = AssociatedObject.Tag as StatusesViewModel;
            if (vm == null)
                return false;
            return vm.IsNameColumn(name);
        }


        /// <summary>
        /// Group rows holding an IConfigurationViewModel show its GetValue text; other values keep
        /// the default text.
        /// </summary>
        void AssociatedObject_CustomGroupDisplayText(object sender, CustomGroupDisplayTextEventArgs e)
        {
            IConfigurationViewModel vm = e.Value as IConfigurationViewModel;
            if (vm != null)
                e.DisplayText = vm.GetValue();
        }

        /// <summary>
        /// Grouping uses the same IComparable rule as sorting, so values that compare equal fall
        /// into one group.
        /// </summary>
        void AssociatedObject_CustomColumnGroup(object sender, CustomColumnSortEventArgs e)
        {
            IComparable v1 = e.Value1 as IComparable;
            IComparable v2 = e.Value2 as IComparable;
            if (v1 != null && v2 != null)
            {
                e.Result = v1.CompareTo(v2); 
                e.Handled = true;
            }
        }

        /// <summary>
        /// Finds the clicked row element, unwraps DataRowView to ExtendedDataRow and publishes its
        /// server key and component ID; rows of other types publish nothing, and any exception is
        /// logged.
        /// </summary>
        void View_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            try
            {
                var element = (AssociatedObject.View as TableView).GetRowElementByRowHandle(e.HitInfo.RowHandle);

                if (element == null)
                    return;

                var row = element.DataContext as RowData;
                if (row.Row is System.Data.DataRowView)
                {
                    ExtendedDataRow cdv = (row.Row as System.Data.DataRowView).Row as ExtendedDataRow;
                    if (cdv != null)
                    {
                        ServiceLocator.Current.GetInstance<IEventAggregator>().GetEvent<SelectComponentBaseEvent>().Publish(new SelectComponentArgs(cdv.CustomViewModel.ServerKey, cdv.CustomViewModel.ComponentID));
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
    }
}
