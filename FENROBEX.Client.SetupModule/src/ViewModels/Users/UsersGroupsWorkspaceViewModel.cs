/*
 * Declares a user/group workspace that is built from a display name only and always reports that
 * it cannot be saved.
 */
using System;
using FENROBEX.Client.SetupModule.Services;
using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Permissions;
using FENROBEX.Security;
using FENROBEX.Client.Infrastructers.Data;
using System.Threading;
using FENROBEX.Client.Infrastructers.Utils;

namespace FENROBEX.Client.SetupModule.ViewModels.Users
{
    public class UsersGroupsWorkspaceViewModel : SetupWorkspaceViewModel
    {
        #region Constructors

        /// <summary>
        /// Passes the display name to SetupWorkspaceViewModel and sets nothing else.
        /// </summary>
        public UsersGroupsWorkspaceViewModel(string displayName)
            : base(displayName)
        {
          
        }

        #endregion

        #region Methods


        protected override bool IsWorkspaceCanBeSaved()
        {
            // Returning false makes the workspace report that it has nothing to save.
            return false;
        }

        protected override Tuple<PQZStatus, string> SaveWorkspace(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            throw new NotImplementedException();
        }

        protected override object[] CreateDataForSavingWorkspace(bool reload)
        {
            throw new NotImplementedException();
        }

        protected override string SaveWorkspaceMessage
        {
            get { throw new NotImplementedException(); }
        }

        #endregion
    }
}
