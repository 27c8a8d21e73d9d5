/*
 * A database selection dialog specializes the generic dialog to ucSelectDatabase. Its constructor
 * hands server credentials and component type filters to the control. The base constructor has
 * already created the control, so these values are in place before the form loads and calls
 * RefreshData.
 */
using System.Collections.Generic;
using FENROBEX.Server.Common;
using SolsaVel = FENROBEX.Server.Common.SolsaVel;

namespace FENROBEX.Client.Winform.UIElements.Preferences.Utils
{
    /// <summary>
    /// Form allowing the user to select a database
    /// </summary>
    /// <remarks></remarks>
    public class frmSelectDatabases : frmSelectBase<ucSelectDatabase>
    {
        //Form overrides dispose to clean up the component list
        private System.ComponentModel.IContainer components;
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Text = "frmSelectDatabases";
        }

        #region " Constructors / Destructors "

        /// <summary>
        /// IncludeComponentTypes must not be null, because Contains is called on it. When it
        /// includes DatabaseServer, multi-selection on the control is turned off.
        /// </summary>
        public frmSelectDatabases(string ServerName, string Username, string Password,
                                                    List<SolsaVel.SolsaVelType> ExcludeComponentTypes,
                                                    List<SolsaVel.SolsaVelType> IncludeComponentTypes)
        {
            _UserControl.ServerName = ServerName;
            _UserControl.UserName = Username;
            _UserControl.Password = Password;
            _UserControl.ExcludeComponentTypes = ExcludeComponentTypes;
            _UserControl.IncludeComponentTypes = IncludeComponentTypes;

            if (IncludeComponentTypes.Contains(SolsaVel.SolsaVelType.DatabaseServer))
            {
                _UserControl.AllowMultiSelect = false;
            }

        }
        #endregion
    }
}
