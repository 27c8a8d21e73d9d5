using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.TaskUI.Contracts;
using FENROBEX.AddOn.TaskUI.HostView;
using FENROBEX.AddOn.TaskUI.HostView.Enums;
using FENROBEX.AddOn.TaskUI.HostView.Events;

namespace FENROBEX.AddOn.TaskUI.HostSideAdapters
{
    /// <summary>
    /// The client's wizard (IUIElementWrapper of the host view) over a wizard contract. Its FrameworkElement is
    /// the host view's UIElement holding the add-in's view (WPF's FrameworkElementAdapters); while the client
    /// listens to WizardStateChangedEvent, a handler contract is registered with the wizard.
    /// </summary>
    public class UIElementWrapperContractToViewHostAdapter : IUIElementWrapper
    {
        private readonly IUIElementWrapperContract _contract;
        private readonly ContractHandle _handle;
        private readonly object _eventLock = new object();
        private EventHandler<WizardStateChangedEventArgs> _wizardStateChanged;
        private WizardStateChangedHandlerViewToContractHostAdapter _handler;
        private UIElement _frameworkElement;

        public UIElementWrapperContractToViewHostAdapter(IUIElementWrapperContract contract)
        {
            if (contract == null)
            {
                throw new ArgumentNullException("contract");
            }
            _contract = contract;
            _handle = new ContractHandle(contract);
        }

        public UIElement FrameworkElement
        {
            get
            {
                if (_frameworkElement == null)
                {
                    INativeHandleContract view = _contract.FrameworkElement;
                    if (view != null)
                    {
                        _frameworkElement = new UIElement { Content = FrameworkElementAdapters.ContractToViewAdapter(view) };
                    }
                }
                return _frameworkElement;
            }
        }

        public event EventHandler<WizardStateChangedEventArgs> WizardStateChangedEvent
        {
            add
            {
                lock (_eventLock)
                {
                    if (_handler == null)
                    {
                        _handler = new WizardStateChangedHandlerViewToContractHostAdapter(this);
                        _contract.AddWizardStateChanged(_handler);
                    }
                    _wizardStateChanged += value;
                }
            }
            remove
            {
                lock (_eventLock)
                {
                    _wizardStateChanged -= value;
                    if (_wizardStateChanged == null && _handler != null)
                    {
                        _contract.RemoveWizardStateChanged(_handler);
                        _handler = null;
                    }
                }
            }
        }

        public void Dispose()
        {
            try
            {
                _contract.Dispose();
            }
            finally
            {
                _handle.Dispose();
            }
        }

        internal void RaiseWizardStateChanged(WizardStateChangedData data)
        {
            EventHandler<WizardStateChangedEventArgs> handler = _wizardStateChanged;
            if (handler != null)
            {
                handler(this, new HostWizardStateChangedEventArgs(data));
            }
        }
    }

    /// <summary>The handler contract by which a wizard's end reaches its host adapter.</summary>
    internal class WizardStateChangedHandlerViewToContractHostAdapter : ContractBase, IWizardStateChangedHandlerContract
    {
        private readonly UIElementWrapperContractToViewHostAdapter _wrapper;

        public WizardStateChangedHandlerViewToContractHostAdapter(UIElementWrapperContractToViewHostAdapter wrapper)
        {
            _wrapper = wrapper;
        }

        public void Handler(WizardStateChangedData data)
        {
            _wrapper.RaiseWizardStateChanged(data);
        }
    }

    /// <summary>
    /// The host view's event arguments (abstract there) for a wizard's end that crossed the pipeline; the
    /// enum values are matched by name (the two views name them alike).
    /// </summary>
    internal sealed class HostWizardStateChangedEventArgs : WizardStateChangedEventArgs
    {
        private readonly TaskTriggerType _taskTriggerType;
        private readonly WizardState _wizardState;

        public HostWizardStateChangedEventArgs(WizardStateChangedData data)
        {
            TaskID = data.TaskID;
            Configuration = data.Configuration;
            _taskTriggerType = (TaskTriggerType)Enum.Parse(typeof(TaskTriggerType), data.TaskTriggerType);
            _wizardState = (WizardState)Enum.Parse(typeof(WizardState), data.WizardState);
        }

        public override TaskTriggerType TaskTriggerType
        {
            get { return _taskTriggerType; }
        }

        public override WizardState WizardState
        {
            get { return _wizardState; }
        }
    }
}
