using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.AddOn.Views.Converter;
using FENROBEX.Data.Protocols.PQDIF;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PQZxml;

namespace FENROBEX.PQDIFToPQZConverter
{
    // Written here: the part of the class that held these IConverter / IAddOnBase members is missing.
    public partial class PQDIFConverter
    {
        /// <summary>
        /// The converter keeps no status of its own.
        /// </summary>
        public string Status => string.Empty;

        /// <summary>
        /// Same as the binary overload, with the records given as PQZ XML.
        /// </summary>
        public IOperationStatus ConvertFromPQZ(string configuration, string inputXML, IEnumerable<Stream> output, out List<string> log)
        {
            //Start convert
            //Deserialize PQZ XML and convert to PQDIF.
            FENROBEXRecordsContainer records = PQZxmlReader.ReadMessage(inputXML, null);
            var outputstream = output.First();
            var PQDIFToPQZLog = new List<string>();
            new PQSPQDIFEngine(null, null, null, null, Guid.Empty).CreatePQDIFFileFromPQZWithoutComponent(null, records, outputstream, out PQDIFToPQZLog);
            log = PQDIFToPQZLog;
            if (outputstream == null)
            {
                return new ConverterOperationStatus(StatusCode.Fail, "Fail with errors");
            }

            return new ConverterOperationStatus(StatusCode.Success, "Success");
        }

        public string Request(string request)
        {
            throw new NotImplementedException();
        }

        public byte[] Request(byte[] request)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Drops the pending conversion tasks.
        /// </summary>
        public void Dispose()
        {
            lock (_lockObject)
            {
                _covertTasksPool.Clear();
            }
        }
    }
}
