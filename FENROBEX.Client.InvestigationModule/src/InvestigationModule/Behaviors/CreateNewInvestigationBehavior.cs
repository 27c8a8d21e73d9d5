/*
 * Accepts files dragged onto a view whose data context is HomeInvestigationViewModel and opens a
 * new investigation from them. The two overrides supply the drag check and the drop action for
 * DragAndDropFilesBaseBehavior. Dragging is allowed only while the local server obtained from
 * IDataService reports LoggedIn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Infrastructers.Behaviors.Upload;
using FENROBEX.CommonUI.Utils;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.InvestigationModule.Behaviors
{
    public class CreateNewInvestigationBehavior: DragAndDropFilesBaseBehavior
    {
        #region Members
        private IDataService _dataService;
        #endregion

        #region Constructor
        public CreateNewInvestigationBehavior()
        {
            // Resolved once at construction through the global service locator; if the service is
            // null, DragAllowed returns false.
            _dataService = ServiceLocator.Current.GetInstance<IDataService>();
        }
        #endregion


        #region DragAndDropFilesBaseBehavior Member

        protected override void DropFiles(IEnumerable<string> filesToDrop)
        {
            try
            {
                // The adorner is hidden first, before any early exit, so it disappears even when
                // the drop is ignored.
                base.HideAdorner();
                HomeInvestigationViewModel vm = base.AssociatedObject.DataContext as HomeInvestigationViewModel;
                if (vm != null)
                {
                    // A null or empty file list creates nothing; Count() enumerates the sequence
                    // to make this check.
                    if (filesToDrop != null && filesToDrop.Count() > 0)
                    {
                        // BeginInvoke queues the creation on the dispatcher, so it runs after this
                        // drop handler has returned rather than inside it.
                        base.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            vm.CreateInvestigation(filesToDrop);
                        }

                        ));
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }

        }

        protected override bool DragAllowed()
        {
            if (_dataService != null)
            {
                var server = _dataService.GetLocalServer();
                // With no local server there is nothing to log in to, so dragging is refused.
                if(server == null)
                {
                    return false;
                }
                return server.ConnectionState == ConnectionState.LoggedIn;
            }
            return false;
        }
        #endregion
    }
}
