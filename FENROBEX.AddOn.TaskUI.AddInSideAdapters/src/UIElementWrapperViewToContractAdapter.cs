using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.AddOn.TaskUI.AddOnView.Events;
using FENROBEX.AddOn.TaskUI.Contracts;

namespace FENROBEX.AddOn.TaskUI.AddInSideAdapters
{
    /// <summary>
    /// Adapts a wizard (IUIElementWrapper of the add-in view) to the wizard contract. Its view crosses as the
    /// window handle contract WPF makes of it (made once); its WizardStateChangedEvent goes to every handler
    /// the host side registered.
    /// </summary>
    public class UIElementWrapperViewToContractAdapter : ContractBase, IUIElementWrapperContract
    {
        private readonly IUIElementWrapper _view;
        private readonly List<ContractHandle> _handlers = new List<ContractHandle>();
        private INativeHandleContract _frameworkElement;

        public UIElementWrapperViewToContractAdapter(IUIElementWrapper view)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }
            _view = view;
            _view.WizardStateChangedEvent += OnWizardStateChanged;
        }

        public INativeHandleContract FrameworkElement
        {
            get
            {
                if (_frameworkElement == null && _view.FrameworkElement != null)
                {
                    _frameworkElement = FrameworkElementAdapters.ViewToContractAdapter(_view.FrameworkElement);
                }
                return _frameworkElement;
            }
        }

        public void AddWizardStateChanged(IWizardStateChangedHandlerContract handler)
        {
            lock (_handlers)
            {
                _handlers.Add(new ContractHandle(handler));
            }
        }

        public void RemoveWizardStateChanged(IWizardStateChangedHandlerContract handler)
        {
            lock (_handlers)
            {
                ContractHandle handle = _handlers.FirstOrDefault(h => h.Contract.RemoteEquals(handler));
                if (handle != null)
                {
                    _handlers.Remove(handle);
                    handle.Dispose();
                }
            }
        }

        public void Dispose()
        {
            _view.WizardStateChangedEvent -= OnWizardStateChanged;
            _view.Dispose();
            lock (_handlers)
            {
                foreach (ContractHandle handle in _handlers)
                {
                    handle.Dispose();
                }
                _handlers.Clear();
            }
        }

        private void OnWizardStateChanged(object sender, WizardStateChangedEventArgs e)
        {
            WizardStateChangedData data = new WizardStateChangedData
            {
                TaskID = e.TaskID,
                TaskTriggerType = e.TaskTriggerType.ToString(),
                WizardState = e.WizardState.ToString(),
                Configuration = e.Configuration
            };
            ContractHandle[] handlers;
            lock (_handlers)
            {
                handlers = _handlers.ToArray();
            }
            foreach (ContractHandle handle in handlers)
            {
                ((IWizardStateChangedHandlerContract)handle.Contract).Handler(data);
            }
        }
    }
}
