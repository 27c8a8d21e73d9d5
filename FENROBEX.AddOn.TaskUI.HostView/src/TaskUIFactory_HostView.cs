/*
 * Disposable factory that takes common and custom XML configuration, then builds UIs wired to
 * binary and XML request callbacks.
 */
using System;

namespace FENROBEX.AddOn.TaskUI.HostView
{
    public interface TaskUIFactory_HostView : IDisposable
    {
        void Init(string commonConfigurationXml, string customConfigurationXml);
        IUIElementWrapper GetUI(string pqzConfiguration, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest);
        void Close();
    }
}
