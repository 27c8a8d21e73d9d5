using System;
using System.AddIn.Pipeline;

namespace FENROBEX.AddOn.TaskUI.AddOnView
{
    /// <summary>
    /// What a task UI add-in implements: the add-in side of TaskUIFactory_HostView. The host calls Init with
    /// the two configuration XMLs, then GetUI for each wizard it shows.
    /// </summary>
    [AddInBase]
    public interface TaskUIFactory_AddOnView : IDisposable
    {
        void Init(string commonConfigurationXml, string customConfigurationXml);

        /// <summary>
        /// Builds the wizard for the given PQZ configuration; the two callbacks send binary or XML requests
        /// through the host and return its reply.
        /// </summary>
        IUIElementWrapper GetUI(string pqzConfiguration, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest);

        void Close();
    }
}
