/*
 * Abstract base for upload builders that turn an UploadFilesObject into investigation data sources
 * through Build. The constructor captures the upload, its file format and a cancellation token,
 * and resolves the investigation service and event aggregator from the global ServiceLocator. The
 * locator must therefore be configured before any builder is constructed. Subclasses do the
 * reading and report results and status through the shared fields and properties.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Upload;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using System.Collections.Generic;
using System.Threading;

namespace FENROBEX.Client.Investigation.Data.FileToInvestigationBuilder
{
    public abstract class FileBuilderBase
    {
        protected IEventAggregator _eventAggregator;
        protected IInvestigationService _investigationService;

        //base file info
        protected SupportedFileFormatType _fileType;
        protected UploadFilesObject _filesToUpload;

        //optional: only used when component based upload
        protected Server _server;
        protected System.Guid? _componentID;
        protected string _componentName;


        /// <summary>
        /// Subclasses return the data sources together with a status, so callers can tell success
        /// from failure without exceptions.
        /// </summary>
        public abstract FENROBEXResultStatusPair<IEnumerable<InvestigationDataSource>> Build();

        public FileBuilderBase(UploadFilesObject filesToUpload, CancellationToken cancellationToken)
        {
            // filesToUpload is dereferenced straight away, so a null upload fails here before any
            // service is resolved.
            _fileType = filesToUpload.FileFormat;
            // Both services are resolved once per builder and are available to Build in
            // subclasses.
            _investigationService = ServiceLocator.Current.GetInstance<IInvestigationService>();
            _eventAggregator = ServiceLocator.Current.GetInstance<IEventAggregator>();
            _filesToUpload = filesToUpload;
            // The token is stored but not checked here; subclasses decide whether and when to
            // honour it.
            this.CancellationToken = cancellationToken;
        }

        public CancellationToken CancellationToken
        {
            get;
            set;
        }

        public bool UploadingFilesIsFinished { get; set; }
        
        public bool InErrorState { get; private set; }
    }
}
