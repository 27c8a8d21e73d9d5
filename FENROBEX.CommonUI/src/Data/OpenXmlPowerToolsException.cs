using System;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// Raised by the Word document helpers (WmlDocument) when a document can't be handled.
    /// </summary>
    public class OpenXmlPowerToolsException : Exception
    {
        public OpenXmlPowerToolsException(string message)
            : base(message)
        {
        }
    }
}
