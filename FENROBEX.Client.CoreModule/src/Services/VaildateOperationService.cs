/*
 * Exported through MEF as the shared IValidateOperationService, it receives the event aggregator,
 * data service and logger by constructor injection and keeps them in read-only fields, while its
 * single check approves every operation.
 */
using System.ComponentModel.Composition;
using System.Windows;
using FENROBEX.Client.Infrastructers;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Service;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Events;

namespace FENROBEX.Client.CoreModule.Services
{
    /// <summary>
    /// The shared creation policy makes the container hand the same instance to every importer of
    /// IValidateOperationService.
    /// </summary>
    [Export(typeof (IValidateOperationService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class VaildateOperationService : IValidateOperationService
    {
        #region Private members
        readonly IDataService _dataServer;
        readonly ILoggerFacade _logger;
        readonly IEventAggregator _eventAggregater;
        #endregion

        #region Constructor

        [ImportingConstructor]
        public VaildateOperationService(IEventAggregator eventAggregator,
            IDataService dataService,
            ILoggerFacade logger)
        {
            _dataServer = dataService;
            _logger = logger;
            _eventAggregater = eventAggregator;
        }

        #endregion

        #region IValidateOperationService members

        /// <summary>
        /// Neither the operation type nor the arguments are read, so the result is true for every
        /// input, including null args.
        /// </summary>
        public bool IsOperationValid(ValidateOperationType operation, BaseValidateOperationArgs args)
        {
            return true;
        }
        #endregion
    }
}
