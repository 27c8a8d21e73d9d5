/*
 * Abstract base for overview diagram workspaces. It stores the server key and configuration
 * service, captures the current dispatcher and resolves the Prism event aggregator. Subclasses
 * supply ID, StartLoad and CancelChanges.
 */
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using System;
using FENROBEX.Client.Infrastructers.Data;
using System.Runtime.InteropServices;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.Services;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Enums.Overview;

namespace FENROBEX.Client.Infrastructers.ViewModels.Overview
{
    [ComVisible(true)]
    public abstract class LineDiagramWorkspace : NotificationObject
    {
        /// <summary>
        /// Set from Dispatcher.CurrentDispatcher in the constructor, so the workspace must be
        /// created on the UI thread for subclass Invoke calls to run there.
        /// </summary>
        protected Dispatcher LDispather;
        public abstract Guid ID { get; }
        public abstract void StartLoad();

        public abstract void CancelChanges();

        public LineDiagramWorkspace( ServerCompositeKey serverKey, IConfigurationService conf)
        {
            this.ServerKey = serverKey;
            this.ConfService = conf;
            LDispather = Dispatcher.CurrentDispatcher;

            // Resolved through ServiceLocator.Current, which must be set up before any workspace
            // is constructed.
            EventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
        }

        /// <summary>
        /// Gets the parent server key.
        /// </summary>
        public ServerCompositeKey ServerKey
        {
            get;
            private set;
        }

        protected IConfigurationService ConfService
        {
            get;
            private set;
        }
        protected IEventAggregator EventAggregator
        {
            get;
            private set;
        }

        /// <summary>
        /// WorkspaceType and IsChanged are plain auto-properties without change notification.
        /// </summary>
        public FileExtensionType WorkspaceType
        {
            get;
            set;
        }

        public bool IsChanged
        {
            get;
            set;
        }
    }
}
