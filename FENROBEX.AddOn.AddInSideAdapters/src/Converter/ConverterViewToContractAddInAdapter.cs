using System;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.IO;
using FENROBEX.AddOn.Contracts;
using FENROBEX.AddOn.Contracts.Converter;
using FENROBEX.AddOn.Views.Converter;

namespace FENROBEX.AddOn.AddInSideAdapters.Converter
{
    /// <summary>
    /// Adapts a converter add-in (FENROBEX.AddOn.Views.Converter.IConverter) to the converter contract.
    /// </summary>
    [AddInAdapter]
    public class ConverterViewToContractAddInAdapter : AddOnBaseViewToContractAdapter, IConverterContract
    {
        private readonly IConverter _view;

        public ConverterViewToContractAddInAdapter(IConverter view) : base(view)
        {
            _view = view;
        }

        public double GetReadingPercentage(Guid ID)
        {
            return _view.GetReadingPercentage(ID);
        }

        public OperationStatusData InitiateConverter(string configuration, Stream[] inputStreams, out Guid ID)
        {
            return StatusAdapters.ViewToContract(_view.InitiateConverter(configuration, inputStreams, out ID));
        }

        public OperationStatusData GetNextRecord(Guid ID, ref Stream outputStream, out string[] log)
        {
            List<string> viewLog;
            IOperationStatus status = _view.GetNextRecord(ID, ref outputStream, out viewLog);
            log = ToArray(viewLog);
            return StatusAdapters.ViewToContract(status);
        }

        public OperationStatusData ConvertToPQZ(string configuration, Stream[] inputStreams, ref Stream outputStream, out string[] log)
        {
            List<string> viewLog;
            IOperationStatus status = _view.ConvertToPQZ(configuration, inputStreams, ref outputStream, out viewLog);
            log = ToArray(viewLog);
            return StatusAdapters.ViewToContract(status);
        }

        public OperationStatusData ConvertToPQZ(string configuration, Stream[] inputStreams, out byte[] output, out string[] log)
        {
            List<string> viewLog;
            IOperationStatus status = _view.ConvertToPQZ(configuration, inputStreams, out output, out viewLog);
            log = ToArray(viewLog);
            return StatusAdapters.ViewToContract(status);
        }

        public OperationStatusData ConvertToPQZ(string configuration, Stream[] inputStreams, out string output, out string[] log)
        {
            List<string> viewLog;
            IOperationStatus status = _view.ConvertToPQZ(configuration, inputStreams, out output, out viewLog);
            log = ToArray(viewLog);
            return StatusAdapters.ViewToContract(status);
        }

        public OperationStatusData ConvertFromPQZ(string configuration, Stream inputStream, Stream[] outputStreams, out string[] log)
        {
            List<string> viewLog;
            IOperationStatus status = _view.ConvertFromPQZ(configuration, inputStream, outputStreams, out viewLog);
            log = ToArray(viewLog);
            return StatusAdapters.ViewToContract(status);
        }

        public OperationStatusData ConvertFromPQZ(string configuration, byte[] inputPQZ, Stream[] output, out string[] log)
        {
            List<string> viewLog;
            IOperationStatus status = _view.ConvertFromPQZ(configuration, inputPQZ, output, out viewLog);
            log = ToArray(viewLog);
            return StatusAdapters.ViewToContract(status);
        }

        public OperationStatusData ConvertFromPQZ(string configuration, string inputXML, Stream[] output, out string[] log)
        {
            List<string> viewLog;
            IOperationStatus status = _view.ConvertFromPQZ(configuration, inputXML, output, out viewLog);
            log = ToArray(viewLog);
            return StatusAdapters.ViewToContract(status);
        }

        private static string[] ToArray(List<string> log)
        {
            return log == null ? null : log.ToArray();
        }
    }
}
