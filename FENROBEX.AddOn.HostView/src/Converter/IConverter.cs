using System;
using System.Collections.Generic;
using System.IO;

namespace FENROBEX.AddOn.HostView.Converter
{
    /// <summary>
    /// IDisposable is already inherited through IAddOnBase, so listing it again adds nothing.
    /// IOperationStatus here resolves to the Converter namespace type, which returns
    /// ConverterRecordCode. There are two ways to use a converter. The one-shot path uses the
    /// ConvertToPQZ and ConvertFromPQZ overloads. The record-by-record path starts with
    /// InitiateConverter, whose returned ID must be passed to each GetNextRecord call and to
    /// GetReadingPercentage. GetNextRecord is repeated until it reports NoMoreRecords.
    /// </summary>
    public interface IConverter:IAddOnBase,IDisposable
    {
        /// <summary>
        /// Returns the progress of the reading process
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        double GetReadingPercentage(Guid ID);

        /// <summary>
        /// Initiate the converter which is required the caller to request for the next record
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="inputStreams"></param>
        /// <param name="ID"></param>
        /// <returns></returns>
        IOperationStatus InitiateConverter(string configuration, IEnumerable<Stream> inputStreams, out Guid ID);

        /// <summary>
        /// Loop until no more records are left
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="outputStream"></param>
        /// <param name="log"></param>
        /// <returns></returns>
        IOperationStatus GetNextRecord(Guid ID, ref Stream outputStream, out List<string> log);

        /// <summary>
        /// Cconverts an inputStream to PQZ 
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="inputStreams"></param>
        /// <param name="outputStream"></param>
        /// <param name="log"></param>
        /// <returns></returns>
        IOperationStatus ConvertToPQZ(string configuration, IEnumerable<Stream> inputStreams, ref Stream outputStream, out List<string> log);

        /// <summary>
        /// Cconvert an inputStream to PQZ 
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="inputStreams"></param>
        /// <param name="output"></param>
        /// <returns></returns>
        IOperationStatus ConvertToPQZ(string configuration, IEnumerable<Stream> inputStreams, out byte[] output, out List<string> log);

        /// <summary>
        /// Convert an inputStreams to PQZ in XML format
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="inputStreams"></param>
        /// <param name="output"></param>
        /// <param name="log"></param>
        /// <returns></returns>
        IOperationStatus ConvertToPQZ(string configuration, IEnumerable<Stream> inputStreams, out string output, out List<string> log);

        /// <summary>
        /// Convert PQZ form inputstream to outputStream
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="inputStream"></param>
        /// <param name="outputStreams"></param>
        /// <param name="log"></param>
        /// <returns></returns>
        IOperationStatus ConvertFromPQZ(string configuration, Stream inputStream, IEnumerable<Stream> outputStreams, out List<string> log);

        /// <summary>
        /// Convert an inputPQZ into an csv table format
        /// </summary>
        /// <param name="configuration"></param>
        /// <param name="inputPQZ"></param>
        /// <param name="output"></param>
        /// <param name="log"></param>
        /// <returns></returns>
        IOperationStatus ConvertFromPQZ(string configuration, byte[] inputPQZ, IEnumerable<Stream> output, out List<string> log);

        
        /// <summary>
        /// Convert an inputPQZ in an xml format into an csv table format
        /// </summary>
        /// <param name="inputXML"></param>
        /// <param name="output"></param>
        /// <param name="log"></param>
        /// <param name="configuration"></param>
        /// <returns></returns>
        IOperationStatus ConvertFromPQZ(string configuration, string inputXML, IEnumerable<Stream> output, out List<string> log);
    }
}
