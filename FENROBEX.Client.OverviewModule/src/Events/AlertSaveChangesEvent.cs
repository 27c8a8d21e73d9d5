/*
 * Prism event that carries an AlertSaveChangesArgs payload to its subscribers.
 */
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.OverviewModule.ViewModels.Overview;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class AlertSaveChangesEvent:CompositePresentationEvent<AlertSaveChangesArgs>
    {
    }
}
