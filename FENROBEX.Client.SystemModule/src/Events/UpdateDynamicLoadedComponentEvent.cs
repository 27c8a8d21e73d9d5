using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.SystemModule.Data;

namespace FENROBEX.Client.SystemModule.Events
{
    /// <summary>
    /// Представляет сообщение об необходимости обновления видов, чтобы загрузить динамически загруженные компоненты
    /// </summary>
    public class UpdateDynamicLoadedComponentEvent : CompositePresentationEvent<UpdatedEventArgsBase>
    {
    }
}
