/*
 * Talks HTTP to a power-quality device's web interface: it opens a cookie-based session, lists the
 * device's data directory, streams files to disk, and invents two virtual files per listing whose
 * contents it builds from logger queries and serializes with PQZBinaryWriter. OpenConnection has
 * to run first, because InitConnection creates the HttpClient every later call uses and the status
 * check fills _GMTOffset. List returns FileRecords, and DownloadFile sends each name either to raw
 * streaming or to the frequency or energy builder, which parse start and duration back out of the
 * invented name. GetEvents separately turns the device event log into PQ events within a time
 * window. _isHttps flips once in List on an SSL failure and then sets the scheme for listing and
 * downloading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Xml;
using FENROBEX.AddOn.Views;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using TelroLor;
using Measurements = FENROBEX.Data.Measurements;
using Configurations = FENROBEX.Data.Configurations;

namespace FENROBEX.LINAX.PQ5000.Gateway
{
    /// <summary>
    /// Holds one device session: the cookie-bearing HttpClient from InitConnection, the scheme flag
    /// and the UTC offset, all read by later calls. Network calls block on .Result, so every public
    /// method runs synchronously on the caller's thread, and a call made before InitConnection
    /// finds _httpClient null.
    /// </summary>
    public class GatewayConnection
	{
        #region Private Constants

        /// <summary>
        /// Base of the device's file directory; {0} is filled with the URL property, so URL holds a
        /// host (with optional port) rather than a full address, and List and DownloadFile pick the
        /// HTTPS form once _isHttps is set.
        /// </summary>
        private const string URL_BASE_HTTP = "http://{0}/download/data/pqdif/";
        private const string URL_BASE_HTTPS = "https://{0}/download/data/pqdif/";

        /// <summary>
        /// Range query for the frequency logger: start and end are seconds counted from
        /// PQZDateTime.MinValue, as computed in DownloadFrequencyData, and the reply body is parsed
        /// as the number of records in that range.
        /// </summary>
        private const string URL_SET_TIME = "http://{0}/cb/logger/loadprofile/download/mean_t2.mean1.out.mean_out?start={1}&end={2}";
        /// <summary>
        /// Same logger without a range; fetched after the wait that follows the range query and
        /// parsed for vtq nodes.
        /// </summary>
        private const string URL_GET_FREQUENCY = "http://{0}/cb/logger/loadprofile/download/mean_t2.mean1.out.mean_out";
        /// <summary>
        /// Asks for at most 1000 event-log entries; GetEvents filters by time locally, so entries
        /// beyond that count are never seen.
        /// </summary>
        private const string URL_GET_EVENTS = "http://{0}/cb/logger/faultrecorder/download/pqeventlogger?num=1000";
        /// <summary>
        /// {1} receives the password exactly as passed to OpenConnection, placed into the query
        /// string by string.Format.
        /// </summary>
        private const string URL_GET_CONNECT = "http://{0}/cb/value/config/sys.security.adminPw?value={1}";
        /// <summary>
        /// Requested by OpenConnection just before logging in; the reply body is read and not used.
        /// </summary>
        private const string URL_GET_DISCONNECT = "http://{0}/cb/value/configstore/reject";
        /// <summary>
        /// Status document: InitConnection reads its Set-Cookie header, and
        /// ValidateSecurityANdGetGMTOffset reads its security, btq and time nodes.
        /// </summary>
        private const string URL_GET_STATUS = "http://{0}/cb/status";
        /// <summary>
        /// Target of the multipart upload in InitUnitConfigurations.
        /// </summary>
        private const string URL_POST_CONFIGURATIONS = "http://{0}/cb/configuration/";

        /// <summary>
        /// Four meter tables, active and reactive import each split into low and high tariff, each
        /// asked for up to 500 rows; DownloadEnergyData sums each tariff pair per timestamp through
        /// MergeEnergyData.
        /// </summary>
        private const string URL_ENERGY_ACTIVE_IN_LOW = "http://{0}/cb/logger/meter/rawTable/meter_standard.meter_p_qdr14.lt.lowtariff?num=500";
        private const string URL_ENERGY_ACTIVE_IN_HIGH = "http://{0}/cb/logger/meter/rawTable/meter_standard.meter_p_qdr14.ht.hightariff?num=500";
        private const string URL_ENERGY_REACTIVE_IN_LOW = "http://{0}/cb/logger/meter/rawTable/meter_standard.meter_q_qdr12.lt.lowtariff?num=500";
        private const string URL_ENERGY_REACTIVE_IN_HIGH = "http://{0}/cb/logger/meter/rawTable/meter_standard.meter_q_qdr12.ht.hightariff?num=500";

        /// <summary>
        /// The reply carries itq nodes whose first four value children become the four parts of a
        /// Version.
        /// </summary>
        private const string URL_GET_VERSION = "http://{0}/cb/value/sys.sysinfo.version";
        /// <summary>
        /// Ends with a dot so a key can be appended before formatting, e.g. adding SERIAL gives
        /// .../sys.config.serial.
        /// </summary>
        private const string URL_GET_CONFIGURATION = "http://{0}/cb/value/config/sys.config.";

        /// <summary>
        /// Keys appended to URL_GET_CONFIGURATION by GetConfigurationRecord; each fills one
        /// parameter of the instant configuration record.
        /// </summary>
        private const string SERIAL = "serial";
        private const string TAG = "deviceTag";
        private const string TITLE = "title";
        private const string SUBJECT = "subject";
        private const string FEEDER = "locationObject";
        private const string LOCATION = "location";
        private const string STREET = "locationAddressStreet";
        private const string CITY = "locationAddressCity";
        private const string ENERGY = "energyDistributor";

        /// <summary>
        /// Prefixes of the two virtual names that List invents and DownloadFile recognizes with
        /// StartsWith; the builders split the name on '_' and take the second piece, so each prefix
        /// must contain exactly one underscore, at its end.
        /// </summary>
        private const string FREQUENCY_FILE_NAME = "FREQUENCY_";
        private const string ENERGY_FILE_NAME = "ENERGY_";
        /// <summary>
        /// PQD entries whose lower-cased path contains this word are left out of the listing.
        /// </summary>
        private const string HISTOGRAM_FILE_NAME = "histogram";

        /// <summary>
        /// Multiplied by the attempt number before the second frequency request, so the waits are
        /// 15, 30 and 45 seconds for attempts 1 to 3.
        /// </summary>
        private const int TIME_TO_WAIT_FOR_FREQUENCY_IN_MILISECONDS = 15000;
        /// <summary>
        /// DownloadFile starts at attempt 1 and each retry increments before recursing, so one
        /// frequency download makes at most three passes.
        /// </summary>
        private const int MAX_NUMBER_OF_ATTAMPTES = 3;
        /// <summary>
        /// Fixed duration in minutes of every energy file name, and the fallback when the duration
        /// in a virtual name does not parse.
        /// </summary>
        private const int NUMBER_OF_MINUTS_IN_DAY = 1440;

        #endregion

        #region Fiends
        private int _lastConfFileSizeInBytes;
        private string _URL;
        private HttpClient _httpClient;
        private HttpClientHandler _httpHandler;
        private CookieContainer _cookieContainer;
        /// <summary>
        /// Starts false; List sets it true on an SSL-related failure and nothing resets it, so
        /// later listings and downloads on this instance use HTTPS.
        /// </summary>
        private bool _isHttps = false;
        /// <summary>
        /// Device UTC offset, zero until ValidateSecurityANdGetGMTOffset parses the status time;
        /// List subtracts it to name virtual files and UpdateEnergyData adds it to meter
        /// timestamps.
        /// </summary>
        private PQZTimeSpan _GMTOffset = new PQZTimeSpan();

        private readonly TimeSpan LIST_TIMEOUT = TimeSpan.FromSeconds(6);
        private readonly TimeSpan IDENTIFY_TIMEOUT = TimeSpan.FromSeconds(4);
        /// <summary>
        /// Used both as the HttpClient timeout and as the HttpWebRequest timeout for raw file
        /// downloads.
        /// </summary>
        private readonly TimeSpan DOWNLOAD_TIMEOUT = TimeSpan.FromSeconds(40);
        /// <summary>
        /// Per-Read timeout in milliseconds (40000) on the raw download stream, separate from the
        /// 40-second wait for the response itself.
        /// </summary>
        private readonly int READ_STREAM_TIMEOUT = (int)TimeSpan.FromSeconds(40).TotalMilliseconds;

        #endregion

        #region Properties

        public Guid ComponentID { get; private set; }
        public Guid ConnectionID { get; private set; }
        public bool DownLinkRealTimeMode { get; set; }
        public double TimeBetweenReportsInSec { get; set; }
        public String ConfFilePath { get; set; }
        public String ConfFileInfo { get; set; }
        public String TmpConfFilePath { get; set; }
        public String TmpConfFileInfo { get; set; }
        /// <summary>
        /// Host substituted for {0} in every endpoint; it has to be set before InitConnection
        /// builds the session.
        /// </summary>
        public String URL
        {
            get { return _URL; }
            set { _URL = value; }
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Subscribes ValidateRemoteCertificate to the process-wide ServicePointManager callback;
        /// the event is static, so it applies to every HttpWebRequest in the process and each new
        /// instance adds one more handler.
        /// </summary>
        public GatewayConnection(Guid componentID, Guid connectionID)
        {
            ComponentID = componentID;
            ConnectionID = connectionID;

            ServicePointManager.ServerCertificateValidationCallback += ValidateRemoteCertificate;
        }
        #endregion

        #region Delegates

        public System.Action<Guid, Guid, Byte[], IOperationStatus, System.Exception> BinaryCallback;
        public System.Action<Guid, Guid, String, IOperationStatus, System.Exception> XmlCallback;

        public System.Action<Guid, Byte[], IOperationStatus, System.Exception> BinaryBurstCallback;
        public System.Action<Guid, String, IOperationStatus, System.Exception> XmlBurstCallback;

        public static System.Action<List<Guid>, List<Guid>, string, TelroLor.PQZDateTime> AbortCallback;
        #endregion

        #region Public Methods

        /// <summary>
        /// Has to run before any other network method, because InitConnection creates the
        /// HttpClient the rest use. Order: new session and cookie, call the reject endpoint, log in
        /// with the password, then read status to decide access and learn the UTC offset. A request
        /// that fails outright in the later steps throws here and gives Failure with an empty
        /// message; a refused access check gives Failure with "Wrong password".
        /// </summary>
        public IOperationStatus OpenConnection(string password)
        {
            try
            {
                // Swallows its own errors, so a failed status request still leaves a client behind
                // and the next steps run.
                InitConnection();
                DisconnectDevice();
                ConnectToDevice(password);
                // False only when the status reports security enabled and its btq value does not
                // parse as true.
                if (!ValidateSecurityANdGetGMTOffset())
				{
                    return new OperationStatus(StatusCode.Failure, "Wrong password");
                }
                return new OperationStatus(StatusCode.Success, "");
            }
			catch (Exception ex)
			{
                // Only the message is logged, to the Application event log with event ID 111.
                System.Diagnostics.EventLog.WriteEntry("Application", "Open Connection Exception : " + ex.Message, System.Diagnostics.EventLogEntryType.Warning, 111, 1);
                return new OperationStatus(StatusCode.Failure, "");

            }
        }

        /// <summary>
        /// Uploads the embedded configuration.xml to the device together with a suppress part
        /// naming device keys such as the tag, network addresses, bus address and security
        /// settings. Needs _httpClient from InitConnection; every failure, including a missing
        /// resource or a non-success status, is swallowed and the caller gets no report.
        /// </summary>
        public void InitUnitConfigurations()
		{
            // The result is discarded; GetVersion catches its own errors.
            GetVersion();
            try
            {
                // Each suppress element names one device setting key; the whole XML text is sent
                // as its own form part.
                string _postString = "<suppressors>"
                                        + "<suppress>sys.config.deviceTag</suppress>"
                                        + "<suppress>networking.HostName</suppress>"
                                        + "<suppress>networking.lan.IPv4Mode</suppress>"
                                        + "<suppress>networking.lan.IP_v4</suppress>"
                                        + "<suppress>networking.lan.Subnet_v4</suppress>"
                                        + "<suppress>networking.lan.Gateway_v4</suppress>"
                                        + "<suppress>networking.lan.DNS1</suppress>"
                                        + "<suppress>networking.lan.DNS2</suppress>"
                                        + "<suppress>networking.lan.NTP1</suppress>"
                                        + "<suppress>networking.lan.NTP2</suppress>"
                                        + "<suppress>rs485.communication1.MbAddress</suppress>"
                                        + "<suppress>sys.security.securityEnable</suppress>"
                                        + "<suppress>sys.security.adminPw</suppress>"
                                    + "</suppressors>";

                var assembly = System.Reflection.Assembly.GetExecutingAssembly();
                // Resource name is default namespace, folder and file name;
                // GetManifestResourceStream returns null when no resource has this name,
                // StreamContent then throws, and the outer catch swallows it.
                var resourceName = $"FENROBEX.LINAX.PQ5000.Gateway.Resources.configuration.xml";

                Stream configStream = assembly.GetManifestResourceStream(resourceName);
                // The writer is flushed and the stream rewound so StreamContent reads the whole
                // XML from the start; without Position = 0 the part would go out empty.
                MemoryStream suppress = new MemoryStream();
                StreamWriter writer = new StreamWriter(suppress);
                writer.Write(_postString);
                writer.Flush();
                suppress.Position = 0;

                string request = string.Format(URL_POST_CONFIGURATIONS, URL);
                HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Post, request);
                // Boundary text used both for the content and in the rewritten header.
                var part = "------------ThIs_Is_tHe_bouNdaRY_";
                using (MultipartFormDataContent content = new MultipartFormDataContent(part))
                {
                    var streamContentSuppress = new StreamContent(suppress);
                    var streamContentConfig = new StreamContent(configStream);

                    // Names are passed with literal quotes so they appear quoted in each part's
                    // Content-Disposition.
                    content.Add(streamContentSuppress, "\"suppress\"");
                    content.Add(streamContentConfig, "\"config\"");
                    requestMessage.Content = content;
                    // The generated Content-Type is removed and written again so the header
                    // carries exactly this boundary text.
                    requestMessage.Content.Headers.Remove("Content-Type");
                    requestMessage.Content.Headers.Add("Content-Type", $"multipart/form-data; boundary={part}");

                    try
                    {
                        // Blocks on the send; a non-success status throws from
                        // EnsureSuccessStatusCode, runs the finally, and ends in the outer catch.
                        using (HttpResponseMessage response = _httpClient.SendAsync(requestMessage).Result)
                        {
                            response.EnsureSuccessStatusCode();

                            response.Content.ReadAsStringAsync();
                        }
                    }
                    finally
                    {
                        // Disposes both part streams whether or not the send succeeded.
                        configStream.Dispose();
                        streamContentConfig.Dispose();
                        streamContentSuppress.Dispose();
                    }
                    // Blocks the caller for five seconds after the upload before returning.
                    System.Threading.Thread.Sleep(5000);
                }


            }
            catch
			{ }
        }
		
        /// <summary>
        /// Lists one folder of the device's directory and returns FileRecords: non-PQD entries, PQD
        /// files, and beside the first PQD file kept one virtual frequency record and one virtual
        /// energy record. When limitDownload is true, PQD files outside [startDate, endDate] are
        /// dropped. fileRecords stays null on every failure path, and timeouts, connect failures
        /// and non-success statuses all come back as StatusCode.timeOut.
        /// </summary>
        public IOperationStatus List(PQZDateTime startDate, PQZDateTime endDate, bool limitDownload, string folderToSearch, out IList<Data.File.FileRecord> fileRecords)
        {
            fileRecords = null;
            string pageResponse = null;
            IOperationStatus operationStatus;

            try
            {
                string requestURL = string.Empty;
                if (_isHttps)
                    requestURL = string.Format(URL_BASE_HTTPS, URL);
                else
                    requestURL = string.Format(URL_BASE_HTTP, URL);

                // Example: folder y2016/m08/d01 gives .../pqdif/y2016/m08/d01/; the trailing slash
                // is added only when missing.
                if (!string.IsNullOrEmpty(folderToSearch))
                    requestURL += folderToSearch;
                if (!requestURL.EndsWith("/"))
                    requestURL += "/";
                // Process-wide ServicePointManager setting; it is set again before most requests
                // in this class.
                ServicePointManager.Expect100Continue = false;
                using (HttpResponseMessage request = _httpClient.GetAsync(requestURL).Result)
                {

                    try
                    {
                        if (request.IsSuccessStatusCode)
                        {
                            using (HttpContent pageResponseContent = request.Content)
                            {
                                pageResponse = pageResponseContent.ReadAsStringAsync().Result;
                            }
                        }
                        else
                        {
                            var responseCode = request.StatusCode;
                            // A non-success status becomes a WebException marked Timeout; the
                            // catch below rewraps it the same way, so the outer handler reports
                            // timeOut with the status name as message.
                            throw new WebException(responseCode.ToString(), WebExceptionStatus.Timeout);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any read or status failure is logged in full and rethrown as a Timeout
                        // WebException, so the caller sees timeOut whatever the original exception
                        // type.
                        System.Diagnostics.EventLog.WriteEntry("Application", "HttpResponseMessage Exception : " + ex.ToString(), System.Diagnostics.EventLogEntryType.Warning, 111, 1);

                        throw new WebException(ex.Message, WebExceptionStatus.Timeout);
                    }

                    // An empty body, or one without the text html, is treated as not being a
                    // directory page.
                    if (string.IsNullOrEmpty(pageResponse) || !pageResponse.Contains("html"))
                        return new OperationStatus(StatusCode.Failure, "");

                    fileRecords = new List<Data.File.FileRecord>();

                    // Each tuple is an entry name and the time shown in its listing row.
                    List<Tuple<string, DateTime>> filesFromServer = GetDataFromPageResponse(pageResponse);

                    bool frequencyData = false;
                    foreach (Tuple<string, DateTime> fileFromServer in filesFromServer)
                    {
                        // Paths are rebuilt as folder/name so ParseTime can read y, m, d and h
                        // segments from the whole path; a null or empty folder yields a leading
                        // slash.
                        string fileName = folderToSearch + "/" + fileFromServer.Item1;
                        // Case-insensitive test; entries without PQD in the path are recorded with
                        // the second FileRecord argument true and pass both filters below
                        // untouched.
                        bool isPQD = fileName.ToUpper().Contains("PQD");
                        PQZDateTime fileTime;
                        PQZTimeSpan fileDuration;
                        // Start time and duration come from the path alone, not from the listing
                        // time.
                        ParseTime(fileName, out fileTime, out fileDuration);
                        PQZDateTime fileEndTime = fileTime + fileDuration;

                        // Overlap test: a file is kept unless it ends before startDate or starts
                        // after endDate. Example: a file at 01:00 lasting one hour ends at 02:00
                        // and is skipped for a window starting 02:30.
                        if (isPQD && limitDownload)
                        {
                            if (fileEndTime < startDate || fileTime > endDate)
                                continue;
                        }

                        // Histogram files are skipped after the time filter, so they never trigger
                        // the virtual records.
                        if (isPQD && fileName.ToLower().Contains(HISTOGRAM_FILE_NAME))
                            continue;

                        Data.File.FileRecord record = new Data.File.FileRecord(fileName, !isPQD, fileTime);
                        fileRecords.Add(record);

                        // The flag limits the virtual pair to the first PQD file that passes the
                        // filters; if none passes, no frequency or energy record is listed.
                        if (isPQD && frequencyData == false)
                        {
                            //Frequency Data
                            DateTime div = new DateTime(fileFromServer.Item2.Year, fileFromServer.Item2.Month, fileFromServer.Item2.Day, fileFromServer.Item2.Hour, 0, 0) - TimeSpan.FromTicks(fileDuration.TicksDateTimeFormat);
                            // The name carries the file time minus the UTC offset. Example: file
                            // time 2016-08-01 01:00 with offset +02:00 gives 2016.07.31T23:00:00.
                            var gmtTime = fileTime - _GMTOffset;

                            var timePrefix = gmtTime.DateTime.ToString("yyyy.MM.ddTHH:mm:ss");
                            var localTime = fileTime.DateTime.ToString("yyyy.MM.ddTHH:mm:ss");
                            // Colons become semicolons in the name; DownloadFrequencyData and
                            // DownloadEnergyData turn them back before parsing.
                            timePrefix = timePrefix.Replace(":", ";");
                            localTime.Replace(":", ";");
                            // Whole minutes of the file duration, 60 for an hour or 1440 for a
                            // day; this becomes the D part of the frequency name.
                            int minues = (int)fileDuration.TotalMinutes;

                            // Example result: FREQUENCY_2016.07.31T23;00;00D60.PQZ; the builders
                            // split it on '_', 'D', 'T' and the last '.' to recover start and
                            // duration.
                            string frequencyFileName = FREQUENCY_FILE_NAME + timePrefix + "D" + minues.ToString() + ".PQZ";
                            // The energy name carries 1440 minutes, one day, whatever the file
                            // duration.
                            string energyFileName = ENERGY_FILE_NAME + timePrefix + "D" + NUMBER_OF_MINUTS_IN_DAY.ToString() + ".PQZ";

                            // Virtual records keep the unadjusted file time and pass false, like
                            // PQD files.
                            Data.File.FileRecord frequencyRecord = new Data.File.FileRecord(frequencyFileName, false, fileTime);
                            Data.File.FileRecord energyRecord = new Data.File.FileRecord(energyFileName, false, fileTime);

                            fileRecords.Add(frequencyRecord);
                            fileRecords.Add(energyRecord);

                            frequencyData = true;
                        }
                    }
                    operationStatus = new OperationStatus(StatusCode.Success, "");
                }
            }
            catch (WebException e)
            {
                System.Diagnostics.EventLog.WriteEntry("Application", "List Exception : " + e.ToString(), System.Diagnostics.EventLogEntryType.Warning, 111, 1);


                // Timeout and ConnectFailure both map to timeOut; every other WebException status
                // maps to Failure.
                if (e.Status == WebExceptionStatus.Timeout)
                    return new OperationStatus(StatusCode.timeOut, e.Message);
                if (e.Status == WebExceptionStatus.ConnectFailure)
                    return new OperationStatus(StatusCode.timeOut, e.Message);                
                else
                    return new OperationStatus(StatusCode.Failure, e.Message);
            }
            catch (Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry("Application", "List Exception : " + ex.ToString(), System.Diagnostics.EventLogEntryType.Warning, 111, 1);


                // Blocking on .Result wraps failures in an AggregateException, so the SSL test
                // looks two levels down: HttpRequestException, then its inner WebException.
                if (ex.InnerException != null)
                {
                    HttpRequestException firstInnerException = ex.InnerException as HttpRequestException;
                    if (firstInnerException != null && firstInnerException.InnerException != null)
                    {
                        WebException webException = firstInnerException.InnerException as System.Net.WebException;

                        // Switches to HTTPS and retries once; _isHttps is set before recursing, so
                        // a second SSL failure cannot recurse again.
                        if (webException != null && webException.Message.Contains("SSL") && _isHttps == false)
                        {
                            _isHttps = true;
                            return List(startDate, endDate, limitDownload,folderToSearch, out fileRecords);
                        }
                    }
                }


                operationStatus = new OperationStatus(StatusCode.Failure, ex.Message);
            }
            return operationStatus;

        }

        /// <summary>
        /// Dispatches by the requested name: FREQUENCY_ and ENERGY_ names are built from logger
        /// queries, anything else is streamed from the directory into incomingFileFullPath, which
        /// is created or overwritten. Success means the stream reached its end; a Timeout or
        /// ConnectFailure WebException gives timeOut and CacheEntryNotFound gives cacheMiss.
        /// </summary>
        public IOperationStatus DownloadFile(string incomingFileFullPath, string downloadPath)
        {
            if (downloadPath.StartsWith(FREQUENCY_FILE_NAME))
                return DownloadFrequencyData(incomingFileFullPath, downloadPath, 1);
            else if (downloadPath.StartsWith(ENERGY_FILE_NAME))
                return DownloadEnergyData(incomingFileFullPath, downloadPath, 1);
            else
            {
                IOperationStatus operationStatus;
                try
                {
                    // Read chunk size: each pass of the outer loop fills up to 61440 bytes before
                    // writing.
                    int FILE_SEGMENT_LENGTH_BYTES = 61440;
                    int TO_BINARY_SEGMENT_LENGTH_BYTES = 12288;

                    if (_lastConfFileSizeInBytes == 0)
                        _lastConfFileSizeInBytes = 1024;

                    // downloadPath is appended as is to the directory base, e.g.
                    // y2016/m08/d01/file.pqd.
                    string _downLoadUrlZLP = string.Format(_isHttps ? URL_BASE_HTTPS : URL_BASE_HTTP, URL) + downloadPath;

                    string _fileFullPath = incomingFileFullPath;
                    //output type list to build the list of Bytes to download
                    List<Byte> returnedBytes = new List<Byte>();

                    //length of the chunk that we are currently reading from the stream
                    byte[] dataBuffer = new byte[FILE_SEGMENT_LENGTH_BYTES];
                    byte[] dataToBinaryBuffer = new byte[TO_BINARY_SEGMENT_LENGTH_BYTES];
                    int nRead = 0;
                    //length of the downloaded data - will presumably increase by adding nRead in every iteration
                    long Length = 0;

                    int totalIncomingByteCount = 0;

                    // A HttpWebRequest rather than the session HttpClient; its CookieContainer is
                    // left at its default, so the session cookie is not attached here.
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_downLoadUrlZLP);

                    // NoCacheNoStore forces a fresh fetch and keeps the response out of the cache.
                    var requestCachePolicy = new System.Net.Cache.HttpRequestCachePolicy(System.Net.Cache.HttpRequestCacheLevel.NoCacheNoStore);
                    request.CachePolicy = requestCachePolicy;

                    // Limits the wait for the response to 40 seconds.
                    request.Timeout = (int)DOWNLOAD_TIMEOUT.TotalMilliseconds;

                    request.KeepAlive = true;
                    // Compressed responses are decoded, so the file holds the decoded bytes.
                    request.AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate;

                    bool receivingDone = false;
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    {
                        string contentType = response.ContentType;
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            // Each Read may wait up to 40 seconds before throwing.
                            responseStream.ReadTimeout = READ_STREAM_TIMEOUT;
                            var headers = response.Headers.ToString();
                            int singleStreamRead;

                            try
                            {
                                using (FileStream fileStream = System.IO.File.Create(_fileFullPath))
                                {
                                    // Runs until a Read returns 0, the only place receivingDone
                                    // becomes true.
                                    while (!receivingDone)
                                    {
                                        singleStreamRead = 0;

                                        //repeat read from the network until the requested bytes arrive
                                        while (singleStreamRead < dataBuffer.Length)
                                        {
                                            // Fills the buffer over several reads, since one Read
                                            // can return fewer bytes than asked; a 0 ends the
                                            // whole download after the partial chunk is written.
                                            nRead = responseStream.Read(dataBuffer, singleStreamRead, dataBuffer.Length - singleStreamRead);

                                            if (nRead == 0)
                                            {
                                                receivingDone = true;
                                                break;
                                            }

                                            Length += nRead;
                                            singleStreamRead += nRead;
                                        }

                                        // Writes only the bytes actually read, so the last short
                                        // chunk is not padded.
                                        fileStream.Write(dataBuffer, 0, singleStreamRead);

                                        totalIncomingByteCount += singleStreamRead;

                                        // Flushes once the unflushed total passes 61440; chunks
                                        // are at most that size, so a flush follows every second
                                        // full chunk (122880 > 61440) and the counter resets.
                                        if (totalIncomingByteCount > FILE_SEGMENT_LENGTH_BYTES)
                                        {
                                            fileStream.Flush();

                                            totalIncomingByteCount = 0;
                                        }
                                    }
                                }
                            }
                            catch
                            {
                                throw;
                            }
                        }
                    }

                    if (receivingDone)
                        operationStatus = new OperationStatus(StatusCode.Success, "");
                    else
                        operationStatus = new OperationStatus(StatusCode.Failure, "");
                }
                catch (WebException e)
                {
                    // Timeouts and connect failures become timeOut, a cache miss becomes
                    // cacheMiss, any other WebException Failure; bytes already written stay in the
                    // target file.
                    if (e.Status == WebExceptionStatus.Timeout)
                        return new OperationStatus(StatusCode.timeOut, e.Message);
                    if (e.Status == WebExceptionStatus.ConnectFailure)
                        return new OperationStatus(StatusCode.timeOut, e.Message);
                    if (e.Status == WebExceptionStatus.CacheEntryNotFound)
                        return new OperationStatus(StatusCode.cacheMiss, e.Message);
                    else
                        return new OperationStatus(StatusCode.Failure, e.Message);
                }
                catch (Exception ex)
                {
                    // Other errors, such as a failure creating the target file, map to Failure
                    // with their message.
                    operationStatus = new OperationStatus(StatusCode.Failure, ex.Message);
                }
                return operationStatus;
            }
		}

        /// <summary>
        /// Reads the device event log and turns each entry overlapping the requested window,
        /// compared in ticks, into one PQEvent, or two for type 4. Attributes are read by position:
        /// 1 start seconds, 2 duration seconds, 3 type code, 4 phase mask. A failed fetch, empty
        /// body or bad document returns what was collected so far, and a bad entry is skipped
        /// alone.
        /// </summary>
        public Data.Events.EventsContainer GetEvents(long requestStartTime, long requestEndTime)
        {
            Data.Events.EventsContainer eventsContainer = new Data.Events.EventsContainer();
            string requestURL = string.Format(URL_GET_EVENTS, URL);
            string events = string.Empty;
            try
            {
                ServicePointManager.Expect100Continue = false;
                using (HttpResponseMessage request = _httpClient.GetAsync(requestURL).Result)
                {
                    try
                    {
                        if (request.IsSuccessStatusCode)
                        {
                            var headers = request.Headers.ToString();
                            using (HttpContent eventsContent = request.Content)
                            {
                                events = eventsContent.ReadAsStringAsync().Result;
                            }
                        }
                    }
                    catch(Exception)
					{
                        // A read failure returns the empty container rather than an error.
                        return eventsContainer;
                    }
                }
                if (string.IsNullOrEmpty(events))
                    return eventsContainer;

                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(events);
                // Only event elements directly under the root are read.
                XmlNodeList nodes = xdoc.DocumentElement.SelectNodes("event");

                // One channel list, shared by every event created below.
                List<uint> channels = new List<uint>() { 1 };
                foreach (XmlNode node in nodes)
				{
					try
                    {
                        List<int> phases = new List<int>();
                        Data.Events.Enums.EventClass eventClass = Data.Events.Enums.EventClass.Swell;

                        // Seconds since PQZDateTime.MinValue, parsed with the invariant culture so
                        // a dot is the decimal separator.
                        double timestampSeconds = double.Parse(node.Attributes[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                        
                        PQZDateTime eventTimestamp = PQZDateTime.MinValue.AddSeconds(timestampSeconds);
                        double durationSec = double.Parse(node.Attributes[2].Value, System.Globalization.CultureInfo.InvariantCulture);
                        PQZDateTime eventEndTimestamp = eventTimestamp.AddSeconds(durationSec);

                        PQZTimeSpan duration = PQZTimeSpan.FromSeconds(timestampSeconds);
                        // Overlap test: skip an event that ends before the window starts or starts
                        // after it ends.
                        if (requestStartTime > eventEndTimestamp.TicksTelroLor || requestEndTime < eventTimestamp.TicksTelroLor)
                        {
                            continue;
                        }
                        PQZTimeSpan eventDuration = PQZTimeSpan.FromSeconds(durationSec);
                        int eventType = int.Parse(node.Attributes[3].Value, System.Globalization.CultureInfo.InvariantCulture);

                        // Codes 1 to 4 select Sag, Swell, Interruption and Swell_Interruption; any
                        // other code skips the entry, since continue applies to the foreach.
                        switch (eventType)
                        {
                            case 1:
                                eventClass = Data.Events.Enums.EventClass.Sag;
                                break;
                            case 2:
                                eventClass = Data.Events.Enums.EventClass.Swell;
                                break;
                            case 3:
                                eventClass = Data.Events.Enums.EventClass.Interruption;
                                break;
                            case 4:
                                eventClass = Data.Events.Enums.EventClass.Swell_Interruption;
                                break;
                            default:
                                continue;
                        }
                        byte phase = byte.Parse(node.Attributes[4].Value, System.Globalization.CultureInfo.InvariantCulture);


                        Data.Common.EventPhases eventPhase = new Data.Common.EventPhases(phase);
                        // Bits 1, 2 and 4 of the mask map to phases 1, 2 and 3; e.g. mask 5 gives
                        // phases 1 and 3.
                        if ((phase & 1) > 0)
                        {
                            phases.Add(1);
                        }
                        if ((phase & 2) > 0)
                        {
                            phases.Add(2);
                        }
                        if ((phase & 4) > 0)
                        {
                            phases.Add(3);
                        }

                        float changeValue = float.Parse(node.SelectNodes("value1")[0].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                        float nominalVoltage = float.Parse(node.SelectNodes("reference")[0].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                        // Change as a percent of the reference; e.g. value1 207 and reference 230
                        // give 90. A zero reference yields infinity or NaN from float division
                        // rather than an exception.
                        float maxValue = (((changeValue) / nominalVoltage) * 100);
                        Data.Events.PQEvent ev = new Data.Events.PQEvent(eventTimestamp, eventEndTimestamp, eventDuration, eventClass, 0x00, 0x00, 0, changeValue, maxValue, phases, channels, channels, eventPhase, string.Empty);
                        // Every event gets the same fixed generator label, and the reference
                        // becomes its activation threshold.
                        ev.GeneratedBy = "LINAX PQ5000";
                        ev.ActivateThreshold = nominalVoltage;
                        eventsContainer.AddEvent(ev);

                        // Type 4 adds a second event of the same class carrying value2 and the
                        // same percent figure computed from value1.
                        if (eventClass == Data.Events.Enums.EventClass.Swell_Interruption)
                        {
                            float swellComponent = float.Parse(node.SelectNodes("value2")[0].InnerText, System.Globalization.CultureInfo.InvariantCulture);

                            Data.Events.PQEvent swellEv = new Data.Events.PQEvent(eventTimestamp, eventEndTimestamp, eventDuration, Data.Events.Enums.EventClass.Swell_Interruption, 0x00, 0x00, 0, swellComponent, maxValue, phases, channels, channels, eventPhase, string.Empty);
                            swellEv.GeneratedBy = "LINAX PQ5000";
                            swellEv.ActivateThreshold = nominalVoltage;
                            eventsContainer.AddEvent(swellEv);
                        }
                    }
					catch(Exception)
					{

					}
				}
			}
			catch
			{
			}
			return eventsContainer;
        }

        #region Connect And Disconnect Methods
        /// <summary>
        /// Starts a fresh session: new cookie container, handler and HttpClient with the 40-second
        /// timeout, then a status request whose last Set-Cookie header is stored so later requests
        /// through this client send it. Errors are only logged, so the client exists even when the
        /// device did not answer.
        /// </summary>
        public void InitConnection()
        {
            System.Diagnostics.EventLog.WriteEntry("Application", "InitConnection " + URL, System.Diagnostics.EventLogEntryType.Warning, 108, 1);



            try
            {
                _cookieContainer = new CookieContainer();
                // Seeds the new container with a sessionToken cookie before the first request.
                _cookieContainer.Add(new Uri(string.Format($"http://{0}", URL)), new Cookie("sessionToken", "{SESSION-TOKEN}"));
                _httpHandler = new HttpClientHandler() { CookieContainer = _cookieContainer };
                _httpClient = new HttpClient(_httpHandler)
                {
                    Timeout = DOWNLOAD_TIMEOUT
                };

                var requestGetStatus = new HttpRequestMessage(HttpMethod.Get, String.Format(URL_GET_STATUS, URL));
                using (HttpResponseMessage response = _httpClient.SendAsync(requestGetStatus).Result)
				{
                    var header = response.Headers.ToString();
                    IEnumerable<string> values;
                    // Only the last Set-Cookie value is parsed into the container, for the status
                    // URI.
                    if (response.Headers.TryGetValues("Set-Cookie", out values))
                    {
                        _cookieContainer.SetCookies(new Uri(String.Format(URL_GET_STATUS, URL)), values.Last());
                    }

                    // Checked after the cookie is stored, so a cookie from an error reply is still
                    // kept.
                    response.EnsureSuccessStatusCode();

                    string responsesssss = response.Content.ReadAsStringAsync().Result;
                }
            }
            catch (Exception ex)
			{
                System.Diagnostics.EventLog.WriteEntry("Application", "InitConnection ex " + ex.Message, System.Diagnostics.EventLogEntryType.Warning, 111, 1);
            }
        }
        #endregion
        #endregion

        #region Private Methods
        /// <summary>
        /// Builds the virtual frequency file: recovers start and duration from the name, asks the
        /// logger how many records fall in that range, waits, downloads them, and writes one PQZ
        /// message with a 10-second frequency record and a configuration record. A count of 0
        /// returns Success without writing a file. Failures retry with attampts + 1 up to
        /// MAX_NUMBER_OF_ATTAMPTES, each retry redoing both requests; a short reply fails at once.
        /// </summary>
        private IOperationStatus DownloadFrequencyData(string incomingFileFullPath, string fileName, int attampts)
        {
            try
            {
                // Undoes the semicolons from List. Example: FREQUENCY_2016.07.31T23;00;00D60.PQZ
                // becomes ...T23:00:00D60.PQZ, splits into 2016.07.31T23:00:00 and 60.PQZ, and
                // yields date 2016.07.31, time 23:00:00 and 60 minutes.
                fileName = fileName.Replace(";", ":");

                // converting strings to parameters nedded to post request
                string[] fileNameParts = fileName.Split('_');
                fileNameParts = fileNameParts[1].Split('D');
                string[] startTimeDateTimeParts = fileNameParts[0].Split('T');
                int postfixIndex = fileNameParts[1].LastIndexOf(".");
                int durationMIN;
                // A non-numeric duration falls back to 1440 minutes.
                if (!int.TryParse(fileNameParts[1].Substring(0, postfixIndex), out durationMIN))
                    durationMIN = NUMBER_OF_MINUTS_IN_DAY;

                DateTime startTimeDT;
                // On a parse failure only a console line is written and startTimeDT keeps
                // DateTime's default value.
                if (!DateTime.TryParse(startTimeDateTimeParts[0] + " " + startTimeDateTimeParts[1], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out startTimeDT))
                    Console.WriteLine("error : " + startTimeDateTimeParts[0] + " " + startTimeDateTimeParts[1]);

                PQZDateTime startTime = new PQZDateTime(startTimeDT);
                PQZDateTime endTime = startTime.AddMinutes(durationMIN);

                // Both ends become seconds since PQZDateTime.MinValue, the same base the logger
                // timestamps are read against below.
                PQZTimeSpan diff1 = startTime - PQZDateTime.MinValue;
                double startTimeSec = diff1.TotalSeconds;

                PQZTimeSpan diff2 = endTime - PQZDateTime.MinValue;
                double endSec = diff2.TotalSeconds;

                // string.Format writes the seconds using the current culture's number format.
                string request = string.Format(URL_SET_TIME, URL, startTimeSec, endSec);
                string requestURL = string.Format(URL_GET_FREQUENCY, URL);

                int length = 0;
                string lengthResponse = string.Empty;
                ServicePointManager.Expect100Continue = false;

                try
                {
                    using (HttpResponseMessage lengthRequest = _httpClient.GetAsync(request).Result)
                    {
                        try
                        {
                            if (lengthRequest.IsSuccessStatusCode)
                            {
                                var headers = lengthRequest.Headers.ToString();
                                using (HttpContent lengthContent = lengthRequest.Content)
                                {
                                    lengthResponse = lengthContent.ReadAsStringAsync().Result;
                                    int.TryParse(lengthResponse, out length);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.EventLog.WriteEntry("Application", "Frequency Here1 " + URL + "  Exception " + ex.Message, System.Diagnostics.EventLogEntryType.Warning, 111);
                            // Retries the whole method with the next attempt number.
                            if (attampts < MAX_NUMBER_OF_ATTAMPTES)
                            {
                                attampts++;
                                return DownloadFrequencyData(incomingFileFullPath, fileName, attampts);
                            }
                            else
                                return new OperationStatus(StatusCode.Failure, ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.EventLog.WriteEntry("Application", "Frequency Here2 " + URL + "  Exception " + ex.ToString(), System.Diagnostics.EventLogEntryType.Warning, 108, 1);

                    // Rethrowing sends request failures to the outermost catch, which retries in
                    // the same way.
                    throw ex;
                }

                // A zero count, including one left by a non-success reply or a non-numeric body,
                // ends with Success and no file written.
                if (length == 0)
                    return new OperationStatus(StatusCode.Success, "");

                // Gives the device time before the fetch; the wait grows with each attempt.
                System.Threading.Thread.Sleep(TIME_TO_WAIT_FOR_FREQUENCY_IN_MILISECONDS * attampts);

                string response = string.Empty;
                try
                {
                    using (HttpResponseMessage frequencyRequest = _httpClient.GetAsync(requestURL).Result)
                    {
                        try
                        {
                            if (frequencyRequest.IsSuccessStatusCode)
                            {
                                var headers = frequencyRequest.Headers.ToString();
                                using (HttpContent frequencyContent = frequencyRequest.Content)
                                {
                                    response = frequencyContent.ReadAsStringAsync().Result;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            System.Diagnostics.EventLog.WriteEntry("Application", "Frequency Here3 " + URL + "  Exception " + ex.Message, System.Diagnostics.EventLogEntryType.Warning, 111);
                            if (attampts < MAX_NUMBER_OF_ATTAMPTES)
                            {
                                attampts++;
                                return DownloadFrequencyData(incomingFileFullPath, fileName, attampts);
                            }
                            else
                                return new OperationStatus(StatusCode.Failure, ex.Message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.EventLog.WriteEntry("Application", "Frequency Here4 request : " + requestURL+"  ***************Exception " + ex.ToString(), System.Diagnostics.EventLogEntryType.Warning, 108, 1);

                    throw ex;
                }

                // An empty body, which a non-success status also leaves, is retried.
                if (string.IsNullOrEmpty(response))
                {
                    System.Diagnostics.EventLog.WriteEntry("Application", "Frequency " + URL+"  response is empty", System.Diagnostics.EventLogEntryType.Warning, 111,1);

                    if (attampts < MAX_NUMBER_OF_ATTAMPTES)
                    {
                        attampts++;
                        return DownloadFrequencyData(incomingFileFullPath, fileName, attampts);
                    }
                    else
                        return new OperationStatus(StatusCode.Failure, "");

                }

                List<PQZDateTime> times = new List<PQZDateTime>(length);
                List<BaseValue> frequencyMeasuerments = new List<BaseValue>();
                try
                {
                    XmlDocument xdoc = new XmlDocument();
                    xdoc.LoadXml(response);
                    XmlNodeList nodes = xdoc.DocumentElement.SelectNodes("vtq");

                    // Fewer vtq nodes than the announced count fails without retry; extra nodes
                    // are accepted.
                    if (nodes != null && nodes.Count < length)
                    {
                        System.Diagnostics.EventLog.WriteEntry("Application", "Frequency "+ URL+ " not equal :  number of recotd " + length + " nodes counter " + nodes.Count, System.Diagnostics.EventLogEntryType.Warning, 103);
                        return new OperationStatus(StatusCode.Failure, "");
                    }


                    foreach (XmlNode node in nodes)
                    {
                        // Only nodes whose first attribute contains mean1.out are taken; attribute
                        // 1 holds their timestamp in seconds since PQZDateTime.MinValue.
                        if (node.Attributes[0].Value.Contains("mean1.out"))
                        {
                            float frequency = float.Parse(node.SelectNodes("mean")[0].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                            double timestampSeconds = double.Parse(node.Attributes[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                            PQZDateTime recordStartTime = PQZDateTime.MinValue.AddSeconds(timestampSeconds);
                            times.Add(recordStartTime);
                            frequencyMeasuerments.Add(new BaseDataValue<float>(frequency, FENROBEXType.REAL4));
                        }
                    }


                }
                catch (Exception ex)
                {
                    System.Diagnostics.EventLog.WriteEntry("Application", "Frequency Here5 " + response+"  Exception " + ex.ToString(), System.Diagnostics.EventLogEntryType.Warning, 108, 1);

                    throw ex;
                }

                Measurements.MeasurementParameterAndValuesContainer frequencyMeasurementContainer = new Measurements.MeasurementParameterAndValuesContainer();

                // Mean fundamental frequency on a 10-second synchronized interval, one value per
                // collected time.
                frequencyMeasurementContainer.Add(new ChannelMeasurementParameter(192, Measurements.Enums.Group.FundamentalFrequency, new SyncInterval(Measurements.Enums.IntervalSynchronized.Sync10Sec), Measurements.Enums.CalculationBase.OneCycle, Measurements.Enums.QuantityEnum.Frequency, Measurements.Enums.AvgCalculationType.Mean), frequencyMeasuerments);

                // The record spans the start and end recovered from the name, with one time per
                // value.
                BaseDataRecord frequency10SecRecord = new BaseDataRecord(null, PQZStatus.OK, startTime, endTime, startTime, endTime, times, frequencyMeasurementContainer);

                FENROBEXRecordsContainer frequencyContainer = new FENROBEXRecordsContainer();

                frequencyContainer.AddRecord(frequency10SecRecord);

                // A failed configuration lookup is logged and the frequency record is still
                // written without it.
                try
                {
                    frequencyContainer.AddRecord(GetConfigurationRecord());
                }
                catch (Exception ex)
                {
                    System.Diagnostics.EventLog.WriteEntry("Application", "Frequency inside " + URL + "  Exception " + ex.Message, System.Diagnostics.EventLogEntryType.Warning, 111);
                }

                // The serialized bytes replace any existing file at the target path.
                byte[] byteData = PQZBinaryWriter.WriteMessage(frequencyContainer);

                if (System.IO.File.Exists(incomingFileFullPath))
                    System.IO.File.Delete(incomingFileFullPath);

                using (System.IO.FileStream fileStream = System.IO.File.Create(incomingFileFullPath))
                {
                    fileStream.Write(byteData, 0, byteData.Length);
                }

                return new OperationStatus(StatusCode.Success, "");
            }
            catch (Exception ex)
            {
                System.Diagnostics.EventLog.WriteEntry("Application", "Frequency main " + URL + "  Exception " + ex.Message, System.Diagnostics.EventLogEntryType.Warning, 111);

                // Outer retry: any exception, including rethrown request failures and parse
                // errors, retries until the third attempt, after which its message is returned.
                if (attampts < MAX_NUMBER_OF_ATTAMPTES)
                {
                    attampts++;
                    return DownloadFrequencyData(incomingFileFullPath, fileName, attampts);
                }
                else
                    return new OperationStatus(StatusCode.Failure, ex.Message);
            }

        }

        /// <summary>
        /// Builds the virtual energy file: recovers the window from the name, fetches high and low
        /// tariff tables for active then reactive import, sums each pair, and writes a PQZ message
        /// with one record per kind that has data. Any exception, including an empty reply, ends
        /// with Failure and no retry.
        /// </summary>
        private IOperationStatus DownloadEnergyData(string incomingFileFullPath, string fileName, int attampts)
        {
            try
            {
                // Same name parsing as DownloadFrequencyData; names from List carry 1440 minutes,
                // so the window is one day.
                fileName = fileName.Replace(";", ":");
                // converting strings to parameters nedded to post request
                string[] fileNameParts = fileName.Split('_');
                fileNameParts = fileNameParts[1].Split('D');
                string[] startTimeDateTimeParts = fileNameParts[0].Split('T');
                int postfixIndex = fileNameParts[1].LastIndexOf(".");
                int durationMIN;
                if (!int.TryParse(fileNameParts[1].Substring(0, postfixIndex), out durationMIN))
                    durationMIN = NUMBER_OF_MINUTS_IN_DAY;
                DateTime startTimeDT;
                if (!DateTime.TryParse(startTimeDateTimeParts[0] + " " + startTimeDateTimeParts[1], System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out startTimeDT))
                    Console.WriteLine("error : " + startTimeDateTimeParts[0] + " " + startTimeDateTimeParts[1]);

                PQZDateTime startTime = new PQZDateTime(startTimeDT);
                PQZDateTime endTime = startTime.AddMinutes(durationMIN);

                FENROBEXRecordsContainer energyContainer = new FENROBEXRecordsContainer();

                var limitForActiveEnergy = string.Format(URL_ENERGY_ACTIVE_IN_HIGH, URL);
                string requestUrlForActiveLow = string.Format(URL_ENERGY_ACTIVE_IN_LOW, URL);

                // Throws when either reply is empty or unsuccessful, which aborts the whole energy
                // file.
                var highActivePowerForward = GetEnergyDataFromURL(limitForActiveEnergy, startTime, endTime);
                var lowActivePowerForward = GetEnergyDataFromURL(requestUrlForActiveLow, startTime, endTime);

                var mergedActivePowerForward = MergeEnergyData(highActivePowerForward, lowActivePowerForward);

                // A record is added only when the merged series has values.
                if (mergedActivePowerForward.Count > 0)
                {
                    List<PQZDateTime> times = new List<PQZDateTime>();
                    List<BaseValue> energyValues = new List<BaseValue>();

                    foreach (var item in mergedActivePowerForward)
                    {
                        // Values are flagged Normal and typed as 4-byte floats, with times in the
                        // same order.
                        energyValues.Add(new BaseDataValue<float>(item.Item2, Configurations.Enums.FENROBEXType.REAL4, DataValueStatus.Normal));
                        times.Add(item.Item1);
                    }

                    Measurements.MeasurementParameterAndValuesContainer energyMeasurementContainer = new Measurements.MeasurementParameterAndValuesContainer();

                    energyMeasurementContainer.Add(new NetworkFeederMeasurementParameter(1, 1, 1, Measurements.Enums.PhaseMeasurementEnum.Blank, Measurements.Enums.Group.EnergyImportActive, new SyncInterval(Measurements.Enums.IntervalSynchronized.Active), Measurements.Enums.CalculationBase.OverPeriod, Measurements.Enums.QuantityEnum.EnergyActive, Measurements.Enums.AvgCalculationType.Mean), energyValues);
                    BaseDataRecord energyRecord = new BaseDataRecord(null, PQZStatus.OK, startTime, endTime, startTime, endTime, times, energyMeasurementContainer);

                    energyContainer.AddRecord(energyRecord);
                }

                var limitForReactiveEnergy = string.Format(URL_ENERGY_REACTIVE_IN_HIGH, URL);
                string requestUrlForReactiveLow = string.Format(URL_ENERGY_REACTIVE_IN_LOW, URL);

                var highReactivePowerForward = GetEnergyDataFromURL(limitForReactiveEnergy, startTime, endTime);
                var lowReactivePowerForward = GetEnergyDataFromURL(requestUrlForReactiveLow, startTime, endTime);

                var mergedReactivePowerForward = MergeEnergyData(highReactivePowerForward, lowReactivePowerForward);
                if (mergedReactivePowerForward.Count > 0)
                {
                    List<PQZDateTime> times = new List<PQZDateTime>();
                    List<BaseValue> energyValues = new List<BaseValue>();

                    foreach (var item in mergedReactivePowerForward)
                    {
                        energyValues.Add(new BaseDataValue<float>(item.Item2, Configurations.Enums.FENROBEXType.REAL4, DataValueStatus.Normal));
                        times.Add(item.Item1);
                    }

                    Measurements.MeasurementParameterAndValuesContainer energyMeasurementContainer = new Measurements.MeasurementParameterAndValuesContainer();

                    energyMeasurementContainer.Add(new NetworkFeederMeasurementParameter(1, 1, 1, Measurements.Enums.PhaseMeasurementEnum.Blank, Measurements.Enums.Group.EnergyImportReactive, new SyncInterval(Measurements.Enums.IntervalSynchronized.Active), Measurements.Enums.CalculationBase.OverPeriod, Measurements.Enums.QuantityEnum.EnergyActive, Measurements.Enums.AvgCalculationType.Mean), energyValues);
                    BaseDataRecord energyRecord = new BaseDataRecord(null, PQZStatus.OK, startTime, endTime, startTime, endTime, times, energyMeasurementContainer);

                    energyContainer.AddRecord(energyRecord);
                }

                // If neither series had data, the container holds no records but is still
                // serialized and written.
                byte[] byteDataArray = PQZBinaryWriter.WriteMessage(energyContainer);

                if (System.IO.File.Exists(incomingFileFullPath))
                    System.IO.File.Delete(incomingFileFullPath);

                using (System.IO.FileStream resultStream = System.IO.File.Create(incomingFileFullPath))
                {
                    resultStream.Write(byteDataArray, 0, byteDataArray.Length);
                }
            }
            catch (Exception ex)
            {
                return new OperationStatus(StatusCode.Failure, ex.Message);
            }

            return new OperationStatus(StatusCode.Success, "");
        }

        /// <summary>
        /// Sums two tariff series. With equal counts the values are added by index, keeping the
        /// first list's timestamps without comparing them, and firstEnergy itself is changed and
        /// returned. Otherwise both are grouped by timestamp and summed: [(t1,5),(t2,7)] and
        /// [(t1,1)] give [(t1,6),(t2,7)], in first-appearance order.
        /// </summary>
        List<Tuple<PQZDateTime, float>> MergeEnergyData(List<Tuple<PQZDateTime, float>> firstEnergy, List<Tuple<PQZDateTime, float>> secondEnergy)
        {
            if (firstEnergy.Count == secondEnergy.Count)
            {
                for (int i = 0; i < firstEnergy.Count; i++)
                {
                    firstEnergy[i] = new Tuple<PQZDateTime, float>(firstEnergy[i].Item1, firstEnergy[i].Item2 + secondEnergy[i].Item2);
                }

                return firstEnergy;
            }
            else
                return ((firstEnergy.Concat(secondEnergy)).ToList().GroupBy(p => p.Item1)
                      .Select(g => new Tuple<PQZDateTime, float>(g.Key, g.Sum(p => p.Item2)))).ToList();
        }

        /// <summary>
        /// Fetches one meter table and returns its rows inside the window; an empty body, which a
        /// non-success status also leaves, throws with the URL in the message.
        /// </summary>
        List<Tuple<PQZDateTime, float>> GetEnergyDataFromURL(string requestUrl, PQZDateTime requestStartTime, PQZDateTime requestEndTime)
        {
            string responseStr = string.Empty;

            ServicePointManager.Expect100Continue = false;
            using (HttpResponseMessage request = _httpClient.GetAsync(requestUrl).Result)
            {
                try
                {
                    if (request.IsSuccessStatusCode)
                    {
                        var headers = request.Headers.ToString();
                        using (HttpContent responseContent = request.Content)
                        {
                            responseStr = responseContent.ReadAsStringAsync().Result;
                        }
                    }
                }
                catch
                {
                    throw;
                }
            }

            if (string.IsNullOrEmpty(responseStr))
                throw new Exception("empty response : " + requestUrl);

            return UpdateEnergyData(responseStr, requestStartTime, requestEndTime);
        }

        /// <summary>
        /// Parses dtq nodes: value child and timestamp attribute 1 in seconds since
        /// PQZDateTime.MinValue. Each timestamp moves back one day before the [start, end) test,
        /// then shifts by the UTC offset. Example: 2016-08-02 00:00 becomes 2016-08-01 00:00, lies
        /// inside 2016-07-31 23:00 to 2016-08-01 23:00, and with offset +02:00 is stored as
        /// 2016-08-01 02:00.
        /// </summary>
        List<Tuple<PQZDateTime, float>> UpdateEnergyData(string response, PQZDateTime requestStartTime, PQZDateTime requestEndTime)
        {
            List<Tuple<PQZDateTime, float>> energyData = new List<Tuple<PQZDateTime, float>>();
            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(response);
            XmlNodeList nodes = xdoc.DocumentElement.SelectNodes("dtq");
            foreach (XmlNode node in nodes)
            {
                float value = float.Parse(node.SelectNodes("value")[0].InnerText, System.Globalization.CultureInfo.InvariantCulture);
                double timestampSeconds = double.Parse(node.Attributes[1].Value, System.Globalization.CultureInfo.InvariantCulture);
                PQZDateTime recordStartTime = (PQZDateTime.MinValue.AddSeconds(timestampSeconds)) - PQZTimeSpan.FromDays(1);
                if (recordStartTime >= requestStartTime && recordStartTime < requestEndTime)
                {
                    recordStartTime = recordStartTime + _GMTOffset;
                    energyData.Add(new Tuple<PQZDateTime, float>(recordStartTime, value));
                }
            }
            return energyData;
        }

        /// <summary>
        /// Issues one version request and nine configuration requests, each giving an empty string
        /// or version 0.0 on failure, and packs the results into an instant configuration record.
        /// </summary>
        private InstantConfigurationRecord GetConfigurationRecord()
        {
            ConfigurationParameterAndValueContainer configurations = new ConfigurationParameterAndValueContainer();
            var version = GetVersion();
            string serialNumber = GetConfiguration(SERIAL);
            string deviceTag = GetConfiguration(TAG);
            string title = GetConfiguration(TITLE);
            string subject = GetConfiguration(SUBJECT);
            string feeder = GetConfiguration(FEEDER);
            string region = GetConfiguration(LOCATION);
            string city = GetConfiguration(CITY);
            string street = GetConfiguration(STREET);
            string energyDistributor = GetConfiguration(ENERGY);

            configurations.AddParamWithValue(StandardConfigurationEnum.SerialNumber, serialNumber);
            configurations.AddParamWithValue(StandardConfigurationEnum.contractData, version.ToString());
            configurations.AddParamWithValue(StandardConfigurationEnum.descriptionOfLocation, deviceTag);
            configurations.AddParamWithValue(StandardConfigurationEnum.systemName, title);

            // Feeder text goes to a network-feeder LocationDescription parameter; region, city and
            // street go to the PCC, HV and MV custom parameters as written below.
            configurations.AddParamWithValue(new NetworkFeederConfiguration(StandardConfigurationEnum.LocationDescription, FENROBEXType.STRING, 1, false), feeder);
            configurations.AddParamWithValue(new CustomConfiguration("Subject", FENROBEXType.STRING), subject);
            configurations.AddParamWithValue(new CustomConfiguration(CustomConfigurationEnum.PCC, FENROBEXType.STRING), region);
            configurations.AddParamWithValue(new CustomConfiguration(CustomConfigurationEnum.HV, FENROBEXType.STRING), city);
            configurations.AddParamWithValue(new CustomConfiguration(CustomConfigurationEnum.MV, FENROBEXType.STRING), street);
            configurations.AddParamWithValue(new CustomConfiguration("Energy_distributor", FENROBEXType.STRING), energyDistributor);

            InstantConfigurationRecord record = new InstantConfigurationRecord(null, configurations);
            return record;
        }

        /// <summary>
        /// Splits the listing HTML on location.href=' and skips the first two pieces, so only the
        /// second and later links are parsed. A name ends two characters before the piece's first
        /// '&gt;', e.g. h01/'"&gt; gives h01/; the time is the text after the second &lt;td&gt; up
        /// to the next '&lt;', parsed in the current culture. A row without these markers throws,
        /// and List reports Failure.
        /// </summary>
        List<Tuple<string, DateTime>> GetDataFromPageResponse(string pageResponse)
        {
            List<Tuple<string, DateTime>> result = new List<Tuple<string, DateTime>>();
            string[] filesRows = pageResponse.Split(new string[] { "location.href='" }, StringSplitOptions.RemoveEmptyEntries);
            if (filesRows.Length > 2)
            {
                for (int index = 2; index < filesRows.Length; index++)
                {
                    String[] parts = filesRows[index].Split(new string[] { "<td>" }, StringSplitOptions.None);
                    string name = parts[0].Substring(0, (parts[0].IndexOf(">") - 2));
                    DateTime time = DateTime.Parse(parts[2].Substring(0, (parts[2].IndexOf("<"))));
                    result.Add(new Tuple<string, DateTime>(name, time));
                }
            }

            return result;
        }

        /// <summary>
        /// Reads the start time from the y, m, d and h segments working from the right: each branch
        /// splits on its letter, parses the number after it and trims the path to what came before.
        /// Example: /y2016/m08/d01/h01 gives hour 1, day 1, month 8, year 2016. Missing segments
        /// keep 1970-01-01 00:00; the duration is one hour when h is present and d absent,
        /// otherwise one day.
        /// </summary>
        void ParseTime(string pathStr, out PQZDateTime fileTime, out PQZTimeSpan durationOfFile)
        {
            if (pathStr.EndsWith("/"))
                pathStr = pathStr.Remove(pathStr.Length - 1, 1);

            int year = 1970, month = 1, day = 1, hour = 0;

            durationOfFile = PQZTimeSpan.FromDays(1);

            // Split cuts at every h, and only the text between the first h and the next one is
            // parsed as the hour.
            if (pathStr.Contains("h"))
            {
                var hourParts = pathStr.Split('h');
                pathStr = hourParts[0].Remove(hourParts[0].Length - 1, 1);
                // A segment ending in pq, e.g. 01/PQ, is cut at its first slash before parsing.
                if (hourParts[1].ToLower().EndsWith("pq"))
                //while hour type is in this form hname/y2016/m08/d01/h01/ or  hname/y2016/m08/d01/h01/PQ
                {
                    var pqIndex = hourParts[1].IndexOf("/");
                    hour = int.Parse(hourParts[1].Remove(pqIndex, hourParts[1].Length - pqIndex), System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    //hour is in this form hname/y2016/m08/d01/h01
                    hour = int.Parse(hourParts[1], System.Globalization.CultureInfo.InvariantCulture);
                }
                durationOfFile = PQZTimeSpan.FromHours(1);
            }
            if (pathStr.Contains("d"))
            {
                var dayParts = pathStr.Split('d');
                pathStr = dayParts[0].Remove(dayParts[0].Length - 1, 1);
                if (dayParts[1].ToLower().EndsWith("pq"))
                //while day type is in this form hname/y2016/m08/d01/h01/ or  hname/y2016/m08/d01/h01/PQ
                {
                    var pqIndex = dayParts[1].IndexOf("/");
                    day = int.Parse(dayParts[1].Remove(pqIndex, dayParts[1].Length - pqIndex), System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    //day is in this form hname/y2016/m08/d01/h01
                    day = int.Parse(dayParts[1], System.Globalization.CultureInfo.InvariantCulture);
                }
                durationOfFile = PQZTimeSpan.FromDays(1);
            }
            if (pathStr.Contains("m"))
            {
                var monthParts = pathStr.Split('m');
                pathStr = monthParts[0];
                pathStr = pathStr.Remove(pathStr.Length - 1, 1);

                month = int.Parse(monthParts[1], System.Globalization.CultureInfo.InvariantCulture);
            }
            // The year is the text after the first y.
            if (pathStr.Contains("y"))
            {
                year = int.Parse(pathStr.Split('y')[1], System.Globalization.CultureInfo.InvariantCulture);
            }

            // Hour is the only time part set; minutes and seconds are zero.
            fileTime = new PQZDateTime(year, month, day, hour, 0, 0);
        }

        /// <summary>
        /// Calls the reject endpoint and ignores the reply; a request that fails outright is
        /// outside the inner try and propagates to OpenConnection.
        /// </summary>
        private void DisconnectDevice()
        {
            string _requestURL = string.Format(URL_GET_DISCONNECT, URL);
            string response = string.Empty;
            ServicePointManager.Expect100Continue = false;

            using (HttpResponseMessage request = _httpClient.GetAsync(_requestURL).Result)
            {
                try
                {
                    if (request.IsSuccessStatusCode)
                    {
                        var headers = request.Headers.ToString();
                        using (HttpContent responseContent = request.Content)
                        {
                            response = responseContent.ReadAsStringAsync().Result;
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// Logs in by sending the password in the query string; only read errors are caught, a
        /// failed request propagates to OpenConnection, and the reply is ignored, so success is
        /// judged afterwards from the status document.
        /// </summary>
        private void ConnectToDevice(string password)
        {
            string _requestURL = string.Format(URL_GET_CONNECT, URL, password);
            string response = string.Empty;
            ServicePointManager.Expect100Continue = false;

            using (HttpResponseMessage request = _httpClient.GetAsync(_requestURL).Result)
            {
                try
                {
                    if (request.IsSuccessStatusCode)
                    {
                        var headers = request.Headers.ToString();
                        using (HttpContent responseContent = request.Content)
                        {
                            response = responseContent.ReadAsStringAsync().Result;
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.EventLog.WriteEntry("Application", "ConnectToDevice ex " + ex.Message, System.Diagnostics.EventLogEntryType.Warning, 114, 1);

                }
            }
        }

        /// <summary>
        /// Reads the status document once for two results: whether access is allowed and the
        /// device's UTC offset. Security is on when security/value, or security/rbac if there is no
        /// value child, parses as true; access then needs btq/value to parse as true. Text that
        /// does not parse counts as false, and an empty or malformed document throws before the
        /// offset is read.
        /// </summary>
        private bool ValidateSecurityANdGetGMTOffset()
        {
            string requestURL = string.Format(URL_GET_STATUS, URL);
            string response = string.Empty;
            ServicePointManager.Expect100Continue = false;

            using (HttpResponseMessage request = _httpClient.GetAsync(requestURL).Result)
            {
                try
                {
                    if (request.IsSuccessStatusCode)
                    {
                        var headers = request.Headers.ToString();
                        using (HttpContent responseContent = request.Content)
                        {
                            response = responseContent.ReadAsStringAsync().Result;
                        }
                    }
                }
                catch (Exception)
                {
                }

            }

            XmlDocument xdoc = new XmlDocument();
            xdoc.LoadXml(response);
            var xRoot = xdoc.DocumentElement;
            XmlNodeList xnList = xRoot.SelectNodes("security");

            bool securityEnabled = false;
            // Throws when there is no security node; OpenConnection turns that into Failure.
            XmlNodeList valueNodes = xnList[0].SelectNodes("value");
            string value = "false";
            if (valueNodes.Count > 0)
                value = valueNodes[0].InnerText;
            else
            {
                valueNodes = xnList[0].SelectNodes("rbac");
                if (valueNodes.Count > 0)
                    value = valueNodes[0].InnerText;
            }
            bool.TryParse(value, out securityEnabled);

            bool accessAllowed = false;
            if (securityEnabled == true)
            {
                // Throws when btq or its value child is missing; OpenConnection then returns
                // Failure.
                bool.TryParse(xRoot.SelectNodes("btq")[0].SelectNodes("value")[0].InnerText, out accessAllowed);
            }
            else
                accessAllowed = true;

            try
            {
                xnList = xRoot.SelectNodes("time");
                string time = xnList[0].SelectNodes("value")[0].InnerText;
                // Reset to zero first, so a time that does not parse leaves zero; if only the
                // minutes fail, the hours already added remain.
                _GMTOffset = new PQZTimeSpan();

                // Example: ...T10:00:00+02:00 gives +2 h 0 min.
                if (time.Contains("+"))
                {
                    string[] times = time.Split('+');
                    times = times[1].Split(':');
                    _GMTOffset = _GMTOffset.Add(PQZTimeSpan.FromHours(double.Parse(times[0], System.Globalization.CultureInfo.InvariantCulture)));
                    _GMTOffset = _GMTOffset.Add(PQZTimeSpan.FromMinutes(double.Parse(times[1], System.Globalization.CultureInfo.InvariantCulture)));
                }
                else if (!time.ToUpper().Contains("Z"))
                {
                    // Without + or Z, the text after the last '-' is read as hh:mm and negated:
                    // ...-05:30 gives -5 h 30 min. A time with no offset leaves text like
                    // 01T10:00:00 there, which fails to parse and keeps zero.
                    string[] times = time.Split('-');
                    times = times[times.Length - 1].Split(':');
                    _GMTOffset = _GMTOffset.Add(PQZTimeSpan.FromHours(-double.Parse(times[0], System.Globalization.CultureInfo.InvariantCulture)));
                    _GMTOffset = _GMTOffset.Add(PQZTimeSpan.FromMinutes(-double.Parse(times[1], System.Globalization.CultureInfo.InvariantCulture)));
                }
            }
            catch
            {
            }
            return accessAllowed;
        }

        /// <summary>
        /// Accepts a certificate only when there are no policy errors; static because the
        /// constructor subscribes it to a static event.
        /// </summary>
        private static bool ValidateRemoteCertificate(object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert,
            System.Security.Cryptography.X509Certificates.X509Chain chain,
            System.Net.Security.SslPolicyErrors error)
        {
            return error == System.Net.Security.SslPolicyErrors.None;
        }


        /// <summary>
        /// Returns the four value children of the itq node as a Version; with several itq nodes the
        /// last one wins, with none all parts are 0, and any failure, including an empty body,
        /// returns new Version(), which prints as 0.0.
        /// </summary>
        private Version GetVersion()
        {
            try
            {
                string requestURL = string.Format(URL_GET_VERSION, URL);
                string response = string.Empty;
                ServicePointManager.Expect100Continue = false;

                using (HttpResponseMessage request = _httpClient.GetAsync(requestURL).Result)
                {
                    try
                    {
                        if (request.IsSuccessStatusCode)
                        {
                            var headers = request.Headers.ToString();
                            using (HttpContent responseContent = request.Content)
                            {
                                response = responseContent.ReadAsStringAsync().Result;
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(response);
                XmlNodeList nodeList = xdoc.DocumentElement.SelectNodes("itq ");
                var verionParts = new int[4];
                foreach (XmlNode node in nodeList)
                {
                    XmlNodeList version = node.SelectNodes("value");
                    for (int i = 0; i < 4; i++)
                    {
                        verionParts[i] = int.Parse(version.Item(i).InnerText, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }

                return new Version(verionParts[0], verionParts[1], verionParts[2], verionParts[3]);
            }
            catch
            {
                return new Version();
            }

        }

        /// <summary>
        /// Fetches one sys.config value and returns the text of the first value node; an empty
        /// body, a missing node or a failed request returns an empty string. Every call writes a
        /// warning entry to the Application event log.
        /// </summary>
        private string GetConfiguration(string configuration)
        {

            try
            {
                // The key is joined to the format string before formatting, so it must contain no
                // braces.
                string requestURL = string.Format(URL_GET_CONFIGURATION + configuration, URL);
                string response = string.Empty;
                ServicePointManager.Expect100Continue = false;
                System.Diagnostics.EventLog.WriteEntry("Application", "GetConfiguration : " + configuration + " " + requestURL, System.Diagnostics.EventLogEntryType.Warning, 111, 1);

                using (HttpResponseMessage request = _httpClient.GetAsync(requestURL).Result)
                {
                    try
                    {
                        if (request.IsSuccessStatusCode)
                        {
                            var headers = request.Headers.ToString();
                            using (HttpContent responseContent = request.Content)
                            {
                                response = responseContent.ReadAsStringAsync().Result;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.EventLog.WriteEntry("Application", "GetConfiguration : " + ex.Message, System.Diagnostics.EventLogEntryType.Warning, 111, 1);


                    }
                }
                XmlDocument xdoc = new XmlDocument();
                xdoc.LoadXml(response);
                return xdoc.DocumentElement.SelectNodes("value")[0].InnerText.ToString();
            }
            catch
            {
                return string.Empty;
            }

        }

        #endregion

    }
}
