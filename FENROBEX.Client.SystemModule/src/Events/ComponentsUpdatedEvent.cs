using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.SystemModule.Events
{
    /// <summary>
    /// Представляет сообщение о том, что компоненты в хранилище были изменены
    /// </summary>
    public class ComponentsUpdatedEvent : CompositePresentationEvent<UpdatedEventArgsBase>
    {
    }
}
