using System;
using System.AddIn.Contract;
using System.AddIn.Pipeline;

namespace FENROBEX.AddOn.TaskUI.Contracts
{
    /// <summary>
    /// Contract of a task UI add-in (host view TaskUIFactory_HostView, add-in view TaskUIFactory_AddOnView).
    /// </summary>
    [AddInContract]
    public interface ITaskUIFactoryContract : IContract
    {
        void Init(string commonConfigurationXml, string customConfigurationXml);

        IUIElementWrapperContract GetUI(string pqzConfiguration, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest);

        void Close();

        void Dispose();
    }

    /// <summary>
    /// Contract of a wizard: its view crosses as a window handle contract (WPF's FrameworkElementAdapters),
    /// its WizardStateChangedEvent as handler contracts the host side registers.
    /// </summary>
    public interface IUIElementWrapperContract : IContract
    {
        INativeHandleContract FrameworkElement { get; }

        void AddWizardStateChanged(IWizardStateChangedHandlerContract handler);

        void RemoveWizardStateChanged(IWizardStateChangedHandlerContract handler);

        void Dispose();
    }

    /// <summary>Receives a wizard's end on the host side.</summary>
    public interface IWizardStateChangedHandlerContract : IContract
    {
        void Handler(WizardStateChangedData data);
    }

    /// <summary>How a wizard ended, as it crosses the pipeline: the enum values by their names.</summary>
    [Serializable]
    public sealed class WizardStateChangedData
    {
        public Guid TaskID { get; set; }

        public string TaskTriggerType { get; set; }

        public string WizardState { get; set; }

        public string Configuration { get; set; }
    }
}
