/*
 * Wraps a DevExpress mouse handler service and overrides OnMouseWheel with an empty body, so wheel
 * events are dropped and other handling is left to the base wrapper.
 */
using DevExpress.Services;

using System;
using System.Windows.Forms;

namespace FENROBEX.Client.Schedule.Views.Tasks.TasksWorkspace.TasksLog
{
    public class CustomMouseHandlerService : MouseHandlerServiceWrapper
    {
        private IServiceProvider _provider;

        public CustomMouseHandlerService(IServiceProvider provider, IMouseHandlerService service)
            : base(service)
        {
            _provider = provider;
        }

        public override void OnMouseWheel(MouseEventArgs e)
        {
            //do nothing;
        }
    }
}
