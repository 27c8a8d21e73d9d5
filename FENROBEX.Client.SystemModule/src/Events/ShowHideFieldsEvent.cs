/*
 * Prism aggregator event whose subscribers receive a ShowHideFieldsEventArgs payload.
 */
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.SystemModule.Events
{
    public class ShowHideFieldsEvent:CompositePresentationEvent<ShowHideFieldsEventArgs>
    {
    }
}
