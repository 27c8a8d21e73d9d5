/*
 * View models raise RequestClose, expose CanClose and support Cancel.
 */
using System;

namespace FENROBEX.CommonUI.ViewModels {
    public interface ICloseViewModel {
        event EventHandler RequestClose;
        bool CanClose { get; }
        void Cancel();
    }
}
