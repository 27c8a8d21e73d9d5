/*
 * A grid row type, produced by DynamicDataTable, that carries the component's
 * DynamicComponentStatusViewModel. It exposes ShowDetails for binding with change notification,
 * and offers a command that publishes an OpenComponentForUpdateEvent through the Prism event
 * aggregator.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.SystemModule.Events;
using System;
using System.ComponentModel;
using System.Data;

namespace FENROBEX.Client.SystemModule.ViewModules
{
    public class ExtendedDataRow : DataRow, INotifyPropertyChanged
    {
        private IEventAggregator _eAgg;

        public ExtendedDataRow(DataRowBuilder builder)
            : base(builder)
        {
            // The aggregator is resolved from the service locator once per row, when the row is
            // built.
            _eAgg = ServiceLocator.Current.GetInstance<IEventAggregator>();
            OpenComponentForEditCommand = new DelegateCommand(() =>
                {
                    try
                    {
                        // The component ID and server key are read from CustomViewModel when the
                        // command runs. Any exception, including one from an unset
                        // CustomViewModel, is caught and ignored, and the command then has no
                        // effect.
                        _eAgg.GetEvent<OpenComponentForUpdateEvent>().Publish(new OpenComponentForUpdateEventArgs(CustomViewModel.ComponentID, CustomViewModel.ServerKey));
                    }
                    catch (Exception)
                    { }
                });
        }

        public DynamicComponentStatusViewModel CustomViewModel { get; set; }

        /// <summary>
        /// Proxy for binding the row's details state, since the grid does not allow binding to itself
        /// </summary>
        public bool ShowDetails
        {
            get
            {
                // Both accessors dereference CustomViewModel, so it must be set before the row is
                // bound.
                return CustomViewModel.ShowDetails;
            }
            set
            {
                CustomViewModel.ShowDetails = value;
                FireChanges("ShowDetails");
            }
        }

        public DelegateCommand OpenComponentForEditCommand { get; set; }

        private void FireChanges(string properyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(properyName));
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
    }
}
