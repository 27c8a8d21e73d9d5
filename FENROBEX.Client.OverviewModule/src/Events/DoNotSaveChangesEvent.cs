/*
 * Internal Prism event whose payload is just an OverviewElementType value.
 */
namespace FENROBEX.Client.OverviewModule.Events
{
    class DoNotSaveChangesEvent:Microsoft.Practices.Prism.Events.CompositePresentationEvent<Enums.OverviewElementType>
    {
    }
}
