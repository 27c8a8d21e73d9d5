/*
 * Shows a message box from any thread. The public overload marshals onto the control's UI thread
 * when needed, and a private worker shows the box and returns the user's choice.
 */
using System;
using System.Windows.Forms;

namespace FENROBEX.Client.Winform
{
    public static class UIUtils
    {
        public static void ShowMessage(Control pemOwner, String Message)
        {
            UIUtils.ShowMessage(pemOwner, Message, String.Empty, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        private delegate DialogResult ShowMessageDependency(Control pemOwner, String Message, String Caption, MessageBoxButtons Buttons, MessageBoxIcon Icon);
        public static DialogResult ShowMessage(Control pemOwner, String Message, String Caption, MessageBoxButtons Buttons, MessageBoxIcon Icon)
        {
            if (pemOwner.InvokeRequired)
            {
                // Invoke blocks until the UI thread runs the worker, so its boxed DialogResult can
                // be cast and returned to the background caller.
                return (DialogResult)pemOwner.Invoke(new ShowMessageDependency(UIUtils.ShowMessage__thread), new object[] { pemOwner, Message,Caption, Buttons, Icon });
            }
            return UIUtils.ShowMessage__thread(pemOwner, Message, Caption, Buttons, Icon);
        }

        private static DialogResult ShowMessage__thread(Control pemOwner, String Message, String Caption, MessageBoxButtons Buttons, MessageBoxIcon Icon)
        {
            // FindForm supplies the control's containing form as the dialog owner.
            DialogResult vresult = MessageBox.Show(pemOwner.FindForm(), Message,Caption, Buttons, Icon);
            return vresult;
        }
    }
}
