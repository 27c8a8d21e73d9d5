/*
 * Prism event with an untyped object payload; subscribers must cast it.
 */
namespace FENROBEX.Client.OverviewModule.Events
{
    public class EnableSplitEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<object>
    {
    }
}
