/*
 * Contract for a dialog that holds selected parameters, reacts to component tree selection-change
 * events and exposes an emptiness flag.
 */
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;

namespace FENROBEX.Client.Infrastructers.ViewModels.Dialogs
{
    public interface ISelectParameters
    {
        object GetSelectedParameters();

        void OnComponentsTreeSelectionChanged(object sender, SelectionChangedArgs e);

        bool IsSelectedParametersEmpty { get; }
    }
}
