using System;
using System.AddIn.Pipeline;
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.AddOn.TaskUI.Contracts;

namespace FENROBEX.AddOn.TaskUI.AddInSideAdapters
{
    /// <summary>
    /// Adapts a task UI add-in (TaskUIFactory_AddOnView) to the task UI contract; the wizards it returns
    /// cross as wizard contracts.
    /// </summary>
    [AddInAdapter]
    public class TaskUIFactoryViewToContractAddInAdapter : ContractBase, ITaskUIFactoryContract
    {
        private readonly TaskUIFactory_AddOnView _view;

        public TaskUIFactoryViewToContractAddInAdapter(TaskUIFactory_AddOnView view)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }
            _view = view;
        }

        public void Init(string commonConfigurationXml, string customConfigurationXml)
        {
            _view.Init(commonConfigurationXml, customConfigurationXml);
        }

        public IUIElementWrapperContract GetUI(string pqzConfiguration, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
            IUIElementWrapper wrapper = _view.GetUI(pqzConfiguration, binaryRequest, xmlRequest);
            return wrapper == null ? null : new UIElementWrapperViewToContractAdapter(wrapper);
        }

        public void Close()
        {
            _view.Close();
        }

        public void Dispose()
        {
            _view.Dispose();
        }
    }
}
