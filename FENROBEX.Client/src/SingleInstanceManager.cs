/*
 * Uses Visual Basic's application base for single-instance handling. On the first launch,
 * OnStartup creates App and runs its WPF loop on the current thread. Later launches are passed to
 * the running process, where OnStartupNextInstance hands their command line to App.Activate.
 */
using DevExpress.Xpf.Grid.TreeList;
using Microsoft.VisualBasic.ApplicationServices;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client
{
    public class SingleInstanceManager : WindowsFormsApplicationBase
    {
        #region Fields
        private App app;

        #endregion Fields

        #region Constructors

        public SingleInstanceManager()
        {
            // With this set, a second launch does not start its own App. The base class raises
            // OnStartupNextInstance in the first process instead.
            this.IsSingleInstance = true;
        }

        #endregion Constructors

        #region Methods

        protected override bool OnStartup(StartupEventArgs e)
        {
            // Set before any DevExpress UI is created, so DevExpress does not check TreeList data
            // controllers for cross-thread use.
            TreeListDataController.DisableThreadingProblemsDetection = true;

            this.app = new App();
            try
            {
                this.app.Run();
            }
            catch (System.Exception ex)
            {
                UILoggerUtils.LogException(ex);
                return false;
            }

            // Returning false on both paths tells the base class not to start its own Windows
            // Forms message loop once App.Run has returned.
            return false;
        }

        protected override void OnStartupNextInstance(StartupNextInstanceEventArgs eventArgs)
        {
            base.OnStartupNextInstance(eventArgs);
            // Depends on app having been assigned by the first OnStartup.
            this.app.Activate(eventArgs);
        }

        #endregion Methods
    }
}
