using FENROBEX.Client.SystemModule.Data;
using System;

namespace FENROBEX.Client.SystemModule.Events
{
    /// <summary>
    /// Представляет базовый класс для аргументов для событий, указывающих на изменение элементов хранилища
    /// </summary>
    public class UpdatedEventArgsBase : EventArgs
    {
        /// <summary>
        /// Создает новый объект
        /// </summary>
        public UpdatedEventArgsBase(bool isRefresh = false)
        {
            // IsRefresh defaults to false; Result is not set here and stays unassigned until a
            // caller sets it.
            this.IsRefresh = isRefresh;
        }

        /// <summary>
        /// Результат сохранения
        /// </summary>
        public ComponentsUpdateResult Result { get; set; }

        /// <summary>
        /// Представляет признак необходимости обновления
        /// 
        /// Если этот признак установлен, то будет излучено событие для обновления представлений
        /// </summary>
        public bool IsRefresh { get; set; }
    }
}
