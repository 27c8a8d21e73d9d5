/*
 * Exposes PQDIF and PQZ conversion as an add-in through the IConverter interface, in both one-shot
 * and incremental forms. The one-shot ConvertToPQZ overloads parse the whole first input stream
 * with a fresh engine and serialize the records as PQZ binary, written to a stream or returned as
 * bytes, or as PQZ XML text. The incremental path starts with InitiateConverter, which keeps an
 * initialized engine under a new Guid in a pool that is shared through a lock; GetNextRecord then
 * takes one batch per call from that engine and removes it once the engine has no more records,
 * and GetReadingPercentage reports progress while the engine is pooled. ConvertFromPQZ goes the
 * other way, reading PQZ binary and having the engine write PQDIF into the first output stream.
 * Parse and argument failures during reading come back as Fail statuses rather than exceptions.
 */
using System;
using System.AddIn;
using System.AddIn.Pipeline;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FENROBEX.PQDIFEngine;
using FENROBEX.AddOn.Views.Common;
using FENROBEX.AddOn.Views.Converter;
using FENROBEX.AddOn.Views.Version;
using FENROBEX.Data.Common.Mapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Protocols.PQDIF;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;

namespace FENROBEX.PQDIFToPQZConverter
{
    [AddIn("PQDIF", Version = AddonVersion.ADDON_VERSION)]
    [QualificationData("Isolation", "PQDIFConverterAppDomain")]
    [QualificationData("AddOnCode", "PQDIF")]
    [QualificationData("IsLicenceRequired", "false")]
    [QualificationData("DisplayName", "PQDIF Converter")]
    // Define PQDIF Converter Add-in 
    public partial class PQDIFConverter : IConverter
    {
        //Store the pending tasks
        private Dictionary<Guid, PQSPQDIFEngine> _covertTasksPool;
        /// <summary>
        /// Guards the add, lookup and remove steps on the task pool in InitiateConverter and
        /// GetNextRecord, since several callers may use one converter instance.
        /// </summary>
        private readonly object _lockObject = new object();
        public PQDIFConverter()
        {
            _covertTasksPool = new Dictionary<Guid, PQSPQDIFEngine>();
        }
        /// <summary>
        /// Only the first input stream is used. The configuration is read as PQZ XML, and
        /// IgnorePQDIFFooter stays true when the configuration is null or empty or lacks that
        /// value. The returned ID is the key that GetNextRecord and GetReadingPercentage need
        /// later.
        /// </summary>
        public IOperationStatus InitiateConverter(string configuration, IEnumerable<Stream> inputStreams, out Guid ID)
        {
            //Start convert 
            var engine = new PQSPQDIFEngine(null, null, null, null, Guid.Empty);
            //Read configurations
            //Default Ignore Footer
            var ignoreFooter = true;
            if (!string.IsNullOrEmpty(configuration))
            {
                var configurationContainer = PQZxmlReader.ReadConfigurationAndValueContainer(configuration, null);
                // A failed lookup may still have written a default into the out variable, so the
                // flag is set back to true.
                if (configurationContainer.TryGetConfigurationValue(StandardConfigurationEnum.IgnorePQDIFFooter, out ignoreFooter) == false)
                {
                    ignoreFooter = true;
                }
            }
            // The engine is initialized before an ID is made or pooled, so if this throws, nothing
            // enters the pool and the exception reaches the caller, because this method has no
            // catch.
            engine.InitiateEngine(inputStreams.First(), ignoreFooter);
            //The converter task contains the Engine object
            ID = Guid.NewGuid();
            lock (_lockObject)
            {
                // Each call makes a fresh Guid, so one input can be running as several independent
                // tasks at once.
                _covertTasksPool.Add(ID, engine);
            }
            return new ConverterOperationStatus(StatusCode.Success, "Converter initialized Successfully");
        }
        /// <summary>
        /// Returns Success after appending one batch as PQZ binary to outputStream. Returns
        /// NoMoreRecords and drops the task when the engine is exhausted, so later calls with that
        /// ID fail. Returns Fail for an empty batch, which keeps the task pooled, and for any
        /// exception raised while reading.
        /// </summary>
        public IOperationStatus GetNextRecord(Guid ID,
            ref Stream outputStream, out List<string> log)
        {
            FENROBEXRecordsContainer recordsContainer = null;
            //Start conversion
            try
            {
                //Use converter ID to fetch the engine object that has to be passed to ReadRecords API
                PQSPQDIFEngine engine;
                lock (_lockObject)
                {
                    // An unknown ID, including one already removed after NoMoreRecords, throws an
                    // ArgumentException that the catch below turns into "Input file has incorrect
                    // arguments".
                    if (!_covertTasksPool.TryGetValue(ID, out engine))
                    {
                        throw new ArgumentException("Converter task ID Not found, Please initiate first.");
                    }
                }
                //Read the records from input stream
                recordsContainer = engine.GetNextRecord(out log);
                // A null container means the engine is exhausted, and this ends the task.
                if (recordsContainer == null)
                {
                    // Because the parameter is ref, this clears the caller's own reference, not
                    // only a local copy.
                    outputStream = null;
                    lock (_lockObject)
                    {
                        _covertTasksPool.Remove(ID);
                    }
                    //No More Records
                    return new ConverterOperationStatus(StatusCode.NoMoreRecords, "No More Records");
                }
                // We have records but they don't have any data
                if (recordsContainer.RecordsCount == 0)
                {
                    outputStream = null;
                    return new ConverterOperationStatus(StatusCode.Fail, "Record is empty");
                }
            }
            catch (ParsingException)
            {
                // The out log must be assigned on every path, so any log the engine produced
                // before failing is dropped.
                log = null;
                return new ConverterOperationStatus(StatusCode.Fail, "Unable to parse the input file");
            }
            catch (ArgumentException)
            {
                log = null;
                return new ConverterOperationStatus(StatusCode.Fail, "Input file has incorrect arguments");
            }
            catch
            {
                // This catch-all covers every exception that is neither a ParsingException nor an
                // ArgumentException.
                log = null;
                return new ConverterOperationStatus(StatusCode.Fail, "General Fail");
            }
            //Write the records to PQZ binary file
            var temp = PQZBinaryWriter.WriteMessage(recordsContainer, null);
            //Copy the stream
            outputStream.Write(temp, 0, temp.Length);
            //Return for success
            return new ConverterOperationStatus(StatusCode.Success, "Success");
        }
        /// <summary>
        /// Converts the whole first input stream in one call and appends the PQZ binary to
        /// outputStream at its current position. The configuration is not read.
        /// </summary>
        public IOperationStatus ConvertToPQZ(string configuration, IEnumerable<Stream> inputStreams,
            ref Stream outputStream, out List<string> log)
        {
            FENROBEXRecordsContainer recordsContainer = null;
            //Start convert
            //Read the records from input stream
            var stream = inputStreams.First();
            // The engine log is held in a local and copied to log only on success, so on a Fail
            // status log is null.
            List<string> engineLog = null;
            try
            {
                recordsContainer = new PQSPQDIFEngine(null, null, null, null, Guid.Empty).CreateRecordsFromPQDIFDataFile(stream, out engineLog);
            }
            catch (ParsingException)
            {
                log = null;
                return new ConverterOperationStatus(StatusCode.Fail, "Unable to parse the input file");
            }
            catch (ArgumentException)
            {
                log = null;
                return new ConverterOperationStatus(StatusCode.Fail, "Input file has incorrect arguments");
            }
            catch
            {
                log = null;
                return new ConverterOperationStatus(StatusCode.Fail, "General Fail");
            }
            // Serialization and the stream write run outside the try block, so their exceptions
            // reach the caller instead of becoming a Fail status.
            var temp = PQZBinaryWriter.WriteMessage(recordsContainer, null);
            //Copy the stream
            outputStream.Write(temp, 0, temp.Length);
            log = engineLog;
            //Return for success
            return new ConverterOperationStatus(StatusCode.Success, "Success");
        }
        /// <summary>
        /// Same flow as the stream overload, but the serialized PQZ binary is handed back as a byte
        /// array, and output is null on failure.
        /// </summary>
        public IOperationStatus ConvertToPQZ(string configuration, IEnumerable<Stream> inputStreams,
            out byte[] output, out List<string> log)
        {
            FENROBEXRecordsContainer recordsContainer = null;
            //Start convert
            //Read the records from input stream
            var stream = inputStreams.First();
            List<string> engineLog = null;
            try
            {
                recordsContainer = new PQSPQDIFEngine(null, null, null, null, Guid.Empty).CreateRecordsFromPQDIFDataFile(stream, out engineLog);
            }
            catch (ParsingException)
            {
                output = null;
                log = null;
                return new ConverterOperationStatus(StatusCode.Fail, "Unable to parse the input file");
            }
            catch (ArgumentException)
            {
                output = null;
                log = null;
                return new ConverterOperationStatus(StatusCode.Fail, "Input file has incorrect arguments");
            }
            catch
            {
                output = null;
                log = null;
                return new ConverterOperationStatus(StatusCode.Fail, "General Fail");
            }
            // As in the stream overload, serialization runs outside the try block, so its
            // exceptions reach the caller.
            var temp = PQZBinaryWriter.WriteMessage(recordsContainer, null);
            //Copy the stream
            output = temp;
            log = engineLog;
            //Return for success
            return new ConverterOperationStatus(StatusCode.Success, "Success");
        }

        /// <summary>
        /// Same parsing flow, but the records are written out as PQZ XML text.
        /// </summary>
        public IOperationStatus ConvertToPQZ(string configuration, IEnumerable<Stream> inputStreams,
            out string output, out List<string> log)
        {
            //Start convert
            //Read the records from input stream
            var stream = inputStreams.First();
            FENROBEXRecordsContainer recordsContainer;
            List<string> engineLog = null;
            try
            {
                recordsContainer = new PQSPQDIFEngine(null, null, null, null, Guid.Empty).CreateRecordsFromPQDIFDataFile(stream, out engineLog);
            }
            catch (ParsingException)
            {
                output = null;
                log = null;
                return new ConverterOperationStatus(StatusCode.Fail, "Unable to parse the input file");
            }
            catch (ArgumentException)
            {
                output = null;
                log = null;
                return new ConverterOperationStatus(StatusCode.Fail, "Input file has incorrect arguments");
            }
            catch
            {
                output = null;
                log = null;
                return new ConverterOperationStatus(StatusCode.Fail, "General Fail");
            }
            // Exceptions from XML serialization also reach the caller, because this call is
            // outside the try block.
            var temp = PQZxmlWriter.WriteMessage(recordsContainer, true, null, false);
            //Copy the stream
            output = temp;
            log = engineLog;
            //Return for success
            return new ConverterOperationStatus(StatusCode.Success, "Success");
        }

        /// <summary>
        /// Deserializes PQZ binary from inputStream and has the engine write PQDIF into the first
        /// of outputStreams. The configuration is unused and nothing here is wrapped in a try
        /// block, so any read or write exception reaches the caller.
        /// </summary>
        public IOperationStatus ConvertFromPQZ(string configuration, Stream inputStream, IEnumerable<Stream> outputStreams, out List<string> log)
        {
            //Start convert
            //Deserialize PQZBinary and convert to PQDIF.
            FENROBEXRecordsContainer records=PQZBinaryReader.ReadMessage(inputStream, null, false);
            var outputstream = outputStreams.First();
            var PQDIFToPQZLog = new List<string>();
            // The new list on the line above is replaced by whatever log the engine returns
            // through its out parameter.
            new PQSPQDIFEngine(null, null, null, null, Guid.Empty).CreatePQDIFFileFromPQZWithoutComponent(null, records, outputstream, out PQDIFToPQZLog);
            log = PQDIFToPQZLog;
            if (outputstream == null)
            {
                return new ConverterOperationStatus(StatusCode.Fail, "Fail with errors");
            }

            return new ConverterOperationStatus(StatusCode.Success, "Success");
        }

        /// <summary>
        /// The byte-array counterpart of the stream overload: the PQZ binary is read from inputPQZ,
        /// and the PQDIF goes to the first output stream.
        /// </summary>
        public IOperationStatus ConvertFromPQZ(string configuration, byte[] inputPQZ, IEnumerable<Stream> output, out List<string> log)
        {
            //Start convert
            //Deserialize PQZBinary and convert to PQDIF.
            FENROBEXRecordsContainer records=PQZBinaryReader.ReadMessage(inputPQZ, null, false);
            var outputstream = output.First();
            var PQDIFToPQZLog = new List<string>();
            new PQSPQDIFEngine(null, null, null, null, Guid.Empty).CreatePQDIFFileFromPQZWithoutComponent(null, records, outputstream, out PQDIFToPQZLog);
            log = PQDIFToPQZLog;
            if (outputstream == null)
            {
                return new ConverterOperationStatus(StatusCode.Fail, "Fail with errors");
            }
            output = new List<Stream> {outputstream};
            return new ConverterOperationStatus(StatusCode.Success, "Success");
        }

        /// <summary>
        /// Returns 0.0 for any ID that is not pooled, which includes IDs never initiated and tasks
        /// already removed after NoMoreRecords.
        /// </summary>
        public double GetReadingPercentage(Guid ID)
        {
            if (_covertTasksPool.TryGetValue(ID, out PQSPQDIFEngine engine))
            {
                return engine.PercentRead;
            }
            return 0.0;
        }

        /// <summary>
        /// The body is empty, so the configuration and the request callbacks given here are not
        /// stored or used.
        /// </summary>
        public void Initialize(string configuration, Action<byte[], Action<byte[]>> binaryAsyncRequest, Action<string, Action<string>> xmlAsyncRequest, Func<byte[], byte[]> binaryRequest, Func<string, string> xmlRequest)
        {
        }

        public bool IsLicenseRequired => true;
    }
}
