using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common;
using System;
using System.Threading;

namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings.Workspace
{
    /// <summary>
    /// Base for client settings pages: it saves nothing itself and reports pending changes to the
    /// settings container through a per-instance change token.
    /// </summary>
    public class ClientSettingsWorkspaceViewModel : SetupWorkspaceViewModel
    {
        /// <summary>
        /// Created once per instance, so each page adds and removes its own notification without
        /// touching those of other pages.
        /// </summary>
        private Guid _changeToken = System.Guid.NewGuid();

        public ClientSettingsWorkspaceViewModel(string displayName)
            : base(displayName)
        {      
        }

        #region Validation and save (Abstract) impl.
        
        #region SetupWorkspaceViewModel impl.

        protected override string SaveWorkspaceMessage
        {
            get { return string.Empty; }
        }

        protected override bool IsWorkspaceCanBeSaved()
        {
            // The base page never reports itself as savable; derived pages override this with
            // their own change and validity check.
            return false;
        }

        /// <summary>
        /// Каких-либо сохранений не происходит, уведомление пользователю выводит каждый отдельный класс
        /// </summary>
        protected override Tuple<PQZStatus, String> SaveWorkspace(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            return null;
        }

        /// <summary>
        /// Данные также не формируются, т.к. нет сохранения, однако чтобы в потомках была возможность
        /// переопределения возвращается null, если не в потомке нужны какие-либо данные - вернуть их
        /// </summary>
        protected override object[] CreateDataForSavingWorkspace(bool reload)
        {
            return null;
        }

        #endregion

        #endregion
         
        /// <summary>
        /// Есть ли в наборе настроек клиента изменения несохранённых относительно сохранённых настроек
        /// также устанавливает/снимает соответствующее уведомление данного типа настроек в контейнер настроек
        /// для модуля настроек
        /// </summary>
        public bool IsChangesExist()
        {
            // The container notification is kept in step with the result on every call, so calling
            // this also refreshes the unsaved-changes marker.
            bool result = IsChangesExistImpl();

            if (result)
            {
                SaveModuleDataContainer.Instance.AddNotification(_changeToken);
                return result;
            }
            
            // Removal runs whenever no changes remain, so a page that was changed and then
            // reverted loses its marker.
            SaveModuleDataContainer.Instance.RemoveNotification(_changeToken);
            return false;
        }

        /// <summary>
        /// Есть ли в наборе настроек клиента изменения несохранённых относительно сохранённых настроек
        /// </summary>
        protected virtual bool IsChangesExistImpl()
        {
            // Derived pages override this; the base reports no changes.
            return false;
        }

        public void Clear()
        {
            // Drops this page's notification without resetting any change flags; callers reset
            // those themselves.
            SaveModuleDataContainer.Instance.RemoveNotification(_changeToken);
        }

        public override Guid ChangeToken
        {
            get { return _changeToken; }
        }
    }
}
