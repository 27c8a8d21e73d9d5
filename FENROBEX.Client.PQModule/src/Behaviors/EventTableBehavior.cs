/*
 * Adds a context menu to an event grid that masks or unmasks the events behind the selected rows.
 * Each click collects the unique event keys from every selected EventViewModel row. It passes them
 * to the dialog controller with the chosen flag. If the controller reports success or incomplete
 * information, it asks the EventsViewModel held in the grid's Tag to reload.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using DevExpress.Xpf.Grid;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.PQModule.ViewModels;
using FENROBEX.Client.PQModule.ViewModels.Sections.Events;
using FENROBEX.Data.Common;
using GridView = DevExpress.Xpf.Grid.GridViewBase;

namespace FENROBEX.Client.PQModule.Behaviors
{
    public class EventTableBehavior : Behavior<GridControl>
    {
        private ContextMenu _contextMenu;
        private IDialogController _controller;

        protected override void OnAttached()
        {
            base.OnAttached();
            // Removing before adding ensures a single Loaded subscription even if OnAttached runs
            // again.
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            this.AssociatedObject.Loaded += AssociatedObject_Loaded;

            // Resolved once at attach time; every mask or unmask call goes through this instance.
            _controller = ServiceLocator.Current.GetInstance<IDialogController>();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // The null check builds the menu and wires its clicks only on the first Loaded, so
            // later loads do not add duplicate items or handlers.
            if (_contextMenu == null)
            {
                _contextMenu = new ContextMenu();
                AssociatedObject.View.ContextMenu = _contextMenu;
                MenuItem item1 = new MenuItem() { Header = "Mask events", Tag = "SelectAll" };
                MenuItem item2 = new MenuItem() { Header = "Unmask events", Tag = "UnselectAll" };
                _contextMenu.Items.Add(item1);
                _contextMenu.Items.Add(item2);

                this.AssociatedObject.View.ContextMenu = _contextMenu;
                item1.Click += maskSelectedEvents;
                item2.Click += UnmaskSelectedEvents;
            }


        }

        private void UnmaskSelectedEvents(object sender, RoutedEventArgs e)
        {
            MaskUnmaskEvents(false);
        }

        /// <summary>
        /// Collects events in first-seen order without duplicates. For example, if row A has events
        /// x and y and row B has y and z, the result is x, y, z. processedHandles skips a row
        /// handle that repeats, and rows that are not EventViewModel contribute nothing.
        /// </summary>
        private List<Tuple<string, System.Guid, long>> GetSelectedEvents()
        {
            List<Tuple<string, System.Guid, long>> outList = new List<Tuple<string, System.Guid, long>>();
            HashSet<Tuple<string, System.Guid, long>> set = new HashSet<Tuple<string, System.Guid, long>>();
            GridView gridView = this.AssociatedObject.View as GridView;
            HashSet<int> processedHandles = new HashSet<int>();
            foreach (int rowhandle in AssociatedObject.GetSelectedRowHandles())
            {
                if (!processedHandles.Contains(rowhandle))
                {
                    processedHandles.Add(rowhandle);
                    EventViewModel row = AssociatedObject.GetRow(rowhandle) as EventViewModel;
                    if (row != null)
                    {
                        foreach (var e in row.Details.GetAllEvents())
                        {
                            if (!set.Contains(e))
                            {
                                set.Add(e);
                                outList.Add(e);
                            }
                        }
                    }
                }
            }

            return outList;
        }


        private void MaskUnmaskEvents(bool maskUnmask)
        {
            List<Tuple<string, System.Guid, long>> selectedEvents = GetSelectedEvents();
            PQZStatus st = this._controller.MaskUnmaskEvents(selectedEvents, maskUnmask);
            // No reload happens for any other status.
            if (st == PQZStatus.OK || st == PQZStatus.InformationNotComplete)
            {
                try
                {
                    EventsViewModel vm = (this.AssociatedObject.Tag as EventsViewModel);
                    // Failures while reloading, including a Tag that is not an EventsViewModel,
                    // are logged rather than rethrown.
                    vm.ReloadEvents();
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            }
        }

        private void maskSelectedEvents(object sender, RoutedEventArgs e)
        {
            MaskUnmaskEvents(true);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
        }
    }
}
