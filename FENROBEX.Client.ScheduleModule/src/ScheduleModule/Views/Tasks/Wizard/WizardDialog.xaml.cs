/*
 * Hosts an add-on's task wizard inside a DevExpress window. After construction, the window waits
 * for a GetAddOnTaskUIEvent, asks the event's UI factory for a wrapper built with the two request
 * callbacks, and shows that wrapper's element. When the wrapper reports Finished, a
 * NewTaskSuccessfullyAddedEvent is published with the mapped trigger type and the window closes;
 * Cancel only closes it. On close, the wrapper is detached and disposed, and the event
 * subscription is removed.
 */
namespace FENROBEX.Client.ScheduleModule.Views.Tasks.Wizard
{
    using System;

    using FENROBEX.AddOn.TaskUI.HostView;
    using FENROBEX.AddOn.TaskUI.HostView.Events;
    using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
    using FENROBEX.Client.Infrastructers.Events.TaskGetUIEvents;
    using FENROBEX.Client.Schedule.Events;
    using FENROBEX.CommonUI.Utils;
    using FENROBEX.CommonUI.ViewModels.Wizard;
    using FENROBEX.Data.Tasks.Enums;

    using DevExpress.Xpf.Core;

    using Microsoft.Practices.Prism.Events;

    using FENROBEX.Client.Infrastructers.Data;

    using Task = System.Threading.Tasks.Task;
    using System.Windows;

    public partial class WizardDialog : DXWindow
    {
        private readonly IEventAggregator _eventAggregator;
        readonly ServerCompositeKey _serverKey;
        /// <summary>
        /// Callbacks for binary and XML requests. They are handed unchanged to the add-on's GetUI,
        /// and the dialog never calls them itself.
        /// </summary>
        private Func<byte[], byte[]> _binaryRequest;
        private Func<string, string> _xmlRequest;
        /// <summary>
        /// Set once an add-on UI arrives and null until then; CleanupUIWrapper relies on that null
        /// to skip teardown.
        /// </summary>
        private IUIElementWrapper _wrapper;
        private FrameworkElement _fm;

        public WizardDialog(ServerCompositeKey serverKey, IEventAggregator eventAggregator, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            InitializeComponent();
            _eventAggregator = eventAggregator;
            // The handler does not compare anything with _serverKey, so every GetAddOnTaskUIEvent
            // published while this window is open replaces its content.
            _eventAggregator.GetEvent<GetAddOnTaskUIEvent>().Subscribe(UpdateWizardToAddonUI);
            _serverKey = serverKey;
            _binaryRequest = binaryRequest;
            _xmlRequest = xmlRequest;
        }

        /// <summary>
        /// Write-only: setting it simply replaces the window's DataContext.
        /// </summary>
        public WizardViewModel ViewModel
        {
            set
            {
                this.DataContext = value;
            }
        }

        private void UpdateWizardToAddonUI(GetAddOnTaskUIEventArgs addonUI)
        {
            // Runs synchronously on the window's UI thread. The factory and configuration are
            // passed as arguments, but the lambda reads them from addonUI instead.
            this.Dispatcher.Invoke(
                new Action<TaskUIFactory_HostView, string>((f, c) =>
                    {
                        try
                        {
                            _wrapper = addonUI.UIFactory.GetUI(addonUI.Configuration, _binaryRequest, _xmlRequest);
                            _wrapper.WizardStateChangedEvent += OnWizardStateChangedEvent;
                            _fm = _wrapper.FrameworkElement;
                            // The element is kept in _fm so that CleanupUIWrapper can later remove
                            // it as a logical child.
                            this.MainUserControl.Content = _fm;
                        }
                        catch (Exception e)
                        {
                            UILoggerUtils.LogException(e, false);
                        }
                    }),
                addonUI.UIFactory,
                addonUI.Configuration);
        }

        /// <summary>
        /// Finished publishes the new task and closes; Cancel only closes. Any other state
        /// throws, and the exception surfaces on whichever thread the add-on raised the event.
        /// </summary>
        private void OnWizardStateChangedEvent(object sender, WizardStateChangedEventArgs e)
        {
            switch (e.WizardState)
            {
                case WizardState.Finished:

                    // The event is published before closing. If the trigger type is unknown, the
                    // mapping throws NotSupportedException, nothing is published and the window
                    // stays open.
                    TaskTriggerType taskTriggerType = ConvertAddOnTriggerTypeToCommonTriggerType(e.TaskTriggerType);
                    NewTaskSuccessfullyAddedEventArgs newTaskSuccessfullyAddedEventArgs = new NewTaskSuccessfullyAddedEventArgs(e.TaskID, taskTriggerType);
                    _eventAggregator.GetEvent<NewTaskSuccessfullyAddedEvent>().Publish(newTaskSuccessfullyAddedEventArgs);
                    Dispatcher.Invoke(() => { this.Close(); });
                    break;
                case WizardState.Cancel:
                    Dispatcher.Invoke(() => { this.Close(); });
                    break;
                default:
                    throw new NotSupportedException("Not supported wizard state");
            }
        }

        /// <summary>
        /// Maps each value to the one of the same name, except that the add-on's Instance becomes
        /// Immediate.
        /// </summary>
        private TaskTriggerType ConvertAddOnTriggerTypeToCommonTriggerType(FENROBEX.AddOn.TaskUI.HostView.Enums.TaskTriggerType taskTriggerType)
        {
            switch (taskTriggerType)
            {
                case FENROBEX.AddOn.TaskUI.HostView.Enums.TaskTriggerType.EventBase:
                    return TaskTriggerType.EventBase;
                case FENROBEX.AddOn.TaskUI.HostView.Enums.TaskTriggerType.Schedule:
                    return TaskTriggerType.Schedule;
                case FENROBEX.AddOn.TaskUI.HostView.Enums.TaskTriggerType.Instance:
                    return TaskTriggerType.Immediate;
                default:
                    throw new NotSupportedException("Trigger type not supported");
            }
        }

        /// <summary>
        /// Teardown runs first and the unsubscribe second, so no further add-on UI is loaded into a
        /// closed window.
        /// </summary>
        private void DXWindow_Closed(object sender, EventArgs e)
        {
            CleanupUIWrapper();
            _eventAggregator.GetEvent<GetAddOnTaskUIEvent>().Unsubscribe(UpdateWizardToAddonUI);
        }

        /// <summary>
        /// The state handler is unhooked before Dispose, so a later state change from the wrapper
        /// cannot publish or close through this window. Errors are logged rather than rethrown, so
        /// the unsubscribe in DXWindow_Closed still runs.
        /// </summary>
        private void CleanupUIWrapper()
        {
            try
            {
                if (_wrapper != null)
                {
                    this.RemoveLogicalChild(_fm);
                    _fm = null;
                    this.MainUserControl.Content = null;
                    this.RemoveLogicalChild(this.MainUserControl);
                    _wrapper.WizardStateChangedEvent -= OnWizardStateChangedEvent;
                    _wrapper.Dispose();
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

    }
}
