using System;
using System.AddIn.Pipeline;
using System.IO;

namespace FENROBEX.AddOn.Contracts.Converter
{
    /// <summary>
    /// Contract of a converter add-on (host view FENROBEX.AddOn.HostView.Converter.IConverter, add-in view
    /// FENROBEX.AddOn.Views.Converter.IConverter). Stream sequences cross as arrays, logs as string arrays.
    /// </summary>
    [AddInContract]
    public interface IConverterContract : IAddOnBaseContract
    {
        double GetReadingPercentage(Guid ID);

        OperationStatusData InitiateConverter(string configuration, Stream[] inputStreams, out Guid ID);

        OperationStatusData GetNextRecord(Guid ID, ref Stream outputStream, out string[] log);

        OperationStatusData ConvertToPQZ(string configuration, Stream[] inputStreams, ref Stream outputStream, out string[] log);

        OperationStatusData ConvertToPQZ(string configuration, Stream[] inputStreams, out byte[] output, out string[] log);

        OperationStatusData ConvertToPQZ(string configuration, Stream[] inputStreams, out string output, out string[] log);

        OperationStatusData ConvertFromPQZ(string configuration, Stream inputStream, Stream[] outputStreams, out string[] log);

        OperationStatusData ConvertFromPQZ(string configuration, byte[] inputPQZ, Stream[] output, out string[] log);

        OperationStatusData ConvertFromPQZ(string configuration, string inputXML, Stream[] output, out string[] log);
    }
}
