/*
 * Handles files dropped on the control by asking the user where they should go and then validating
 * and uploading them away from the calling thread. The constructor resolves the services once from
 * the global service locator. DropFiles does the UI work (hiding the adorner, showing the
 * selection dialog) on the calling thread, then queues validation and upload to the thread pool.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Behaviors.Upload;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Upload;
using FENROBEX.Client.Infrastructers.Enums.Upload;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.Infrastructers.Behaviors
{
    public class DragAndDropFilesCommonBehavior : DragAndDropFilesBaseBehavior
    {
        private readonly IEventAggregator _eventAggregator;
        private ITransferFilesService _uploadService;
        private IDialogController _dialogController;

        public DragAndDropFilesCommonBehavior()
        {
            IServiceLocator serviceLocator = ServiceLocator.Current;

            _eventAggregator = serviceLocator.GetInstance<IEventAggregator>();
            _uploadService = serviceLocator.GetInstance<ITransferFilesService>();
            _dialogController =serviceLocator.GetInstance<IDialogController>();
           
            // Stores the dispatcher of the thread that constructs the behavior.
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        protected override void DropFiles(IEnumerable<string> filesToDrop)
        {
            HideAdorner();

            // A null result means no target was chosen, and the drop ends with nothing uploaded.
            var serverAndComponent = _dialogController.SelectComponentForDragAndDropCommand(filesToDrop);
            
            if (serverAndComponent != null)
            {
                // Validation and upload run on a pool thread, so the caller returns at once. A
                // status other than OK skips the upload without any message.
                ThreadPool.QueueUserWorkItem(o =>
                {
                    UploadFilesObject result = _uploadService.ValidateFilesAndFolders(filesToDrop, false, UploadMethodType.Local,true);

                    if (result.Status == PQZStatus.OK)
                    {
                        _uploadService.UploadFiles(serverAndComponent.Item1, serverAndComponent.Item2, result);
                    }
                });
            }
        }
    }
}
