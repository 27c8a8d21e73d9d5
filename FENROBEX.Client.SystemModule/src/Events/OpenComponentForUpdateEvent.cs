using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.SystemModule.Events
{
    /// <summary>
    /// Представляет сообщения об необходимости открытия компонента по его ID
    /// </summary>
    public class OpenComponentForUpdateEvent : CompositePresentationEvent<OpenComponentForUpdateEventArgs>
    {
    }
}
