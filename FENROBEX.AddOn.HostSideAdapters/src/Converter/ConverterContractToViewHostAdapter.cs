using System;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.AddOn.Contracts;
using FENROBEX.AddOn.Contracts.Converter;
using FENROBEX.AddOn.HostView.Converter;

namespace FENROBEX.AddOn.HostSideAdapters.Converter
{
    /// <summary>
    /// The host's converter (FENROBEX.AddOn.HostView.Converter.IConverter) over the converter contract.
    /// </summary>
    [HostAdapter]
    public class ConverterContractToViewHostAdapter : AddOnBaseContractToViewHostAdapter, IConverter
    {
        private readonly IConverterContract _contract;

        public ConverterContractToViewHostAdapter(IConverterContract contract) : base(contract)
        {
            _contract = contract;
        }

        public double GetReadingPercentage(Guid ID)
        {
            return _contract.GetReadingPercentage(ID);
        }

        public IOperationStatus InitiateConverter(string configuration, IEnumerable<Stream> inputStreams, out Guid ID)
        {
            return StatusAdapters.ContractToConverterView(_contract.InitiateConverter(configuration, ToArray(inputStreams), out ID));
        }

        public IOperationStatus GetNextRecord(Guid ID, ref Stream outputStream, out List<string> log)
        {
            string[] contractLog;
            OperationStatusData status = _contract.GetNextRecord(ID, ref outputStream, out contractLog);
            log = ToList(contractLog);
            return StatusAdapters.ContractToConverterView(status);
        }

        public IOperationStatus ConvertToPQZ(string configuration, IEnumerable<Stream> inputStreams, ref Stream outputStream, out List<string> log)
        {
            string[] contractLog;
            OperationStatusData status = _contract.ConvertToPQZ(configuration, ToArray(inputStreams), ref outputStream, out contractLog);
            log = ToList(contractLog);
            return StatusAdapters.ContractToConverterView(status);
        }

        public IOperationStatus ConvertToPQZ(string configuration, IEnumerable<Stream> inputStreams, out byte[] output, out List<string> log)
        {
            string[] contractLog;
            OperationStatusData status = _contract.ConvertToPQZ(configuration, ToArray(inputStreams), out output, out contractLog);
            log = ToList(contractLog);
            return StatusAdapters.ContractToConverterView(status);
        }

        public IOperationStatus ConvertToPQZ(string configuration, IEnumerable<Stream> inputStreams, out string output, out List<string> log)
        {
            string[] contractLog;
            OperationStatusData status = _contract.ConvertToPQZ(configuration, ToArray(inputStreams), out output, out contractLog);
            log = ToList(contractLog);
            return StatusAdapters.ContractToConverterView(status);
        }

        public IOperationStatus ConvertFromPQZ(string configuration, Stream inputStream, IEnumerable<Stream> outputStreams, out List<string> log)
        {
            string[] contractLog;
            OperationStatusData status = _contract.ConvertFromPQZ(configuration, inputStream, ToArray(outputStreams), out contractLog);
            log = ToList(contractLog);
            return StatusAdapters.ContractToConverterView(status);
        }

        public IOperationStatus ConvertFromPQZ(string configuration, byte[] inputPQZ, IEnumerable<Stream> output, out List<string> log)
        {
            string[] contractLog;
            OperationStatusData status = _contract.ConvertFromPQZ(configuration, inputPQZ, ToArray(output), out contractLog);
            log = ToList(contractLog);
            return StatusAdapters.ContractToConverterView(status);
        }

        public IOperationStatus ConvertFromPQZ(string configuration, string inputXML, IEnumerable<Stream> output, out List<string> log)
        {
            string[] contractLog;
            OperationStatusData status = _contract.ConvertFromPQZ(configuration, inputXML, ToArray(output), out contractLog);
            log = ToList(contractLog);
            return StatusAdapters.ContractToConverterView(status);
        }

        private static Stream[] ToArray(IEnumerable<Stream> streams)
        {
            return streams == null ? null : streams.ToArray();
        }

        private static List<string> ToList(string[] log)
        {
            return log == null ? null : new List<string>(log);
        }
    }
}
