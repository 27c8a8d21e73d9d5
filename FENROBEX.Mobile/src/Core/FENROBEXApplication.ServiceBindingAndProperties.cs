/*
 * Holds the application-wide singleton state: request timeouts, chart and severity color tables,
 * the component and event collections with their pending add, remove and update collections, and
 * the locks and wait handles around them. The static constructor fills the lookup tables and then
 * creates Instance, whose constructor creates the backing lists and the data source. Assigning
 * Components rebuilds a private ID map that GetComponent reads under CompRWLock; GetCompsSelection
 * copies the list under the same lock and merges it with shared preferences. GetData sends one
 * real-time base-data record through GeneralConnectionGateway, reusing its session ID when one
 * exists. SetPQEventColorAndText gives an event badge its label and background color.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Preferences;
using Android.Runtime;
using Android.Widget;
using Firebase;
using Firebase.JobDispatcher;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Mobile.Core.Communication;
using FENROBEX.Mobile.Core.DB;
using FENROBEX.Mobile.Core.Services;
using FENROBEX.Mobile.Data;
using FENROBEX.Mobile.Data.Enums;
using FENROBEX.Mobile.Data.Devices;
using TelroLor;

namespace FENROBEX.Mobile.Core
{
    public partial class FENROBEXApplication
    {
        #region Consts

        /// <summary>
        /// Instance-level readonly timing values, fixed when the instance is built, unlike the
        /// static timeouts assigned in the static constructor. Opening a push session is allowed 40
        /// s against 14 s for a regular session, while both kinds of close get 8 s.
        /// </summary>
        readonly PQZTimeSpan COMP_EVENT_DURATION_REQ = PQZTimeSpan.FromDays(30);
        readonly TimeSpan LONG_PUSH_TIMEOUT = TimeSpan.FromMinutes(20);
        public readonly TimeSpan OPEN_SESSION_TIMEOUT = TimeSpan.FromSeconds(14);
        public readonly TimeSpan CLOSE_SESSION_TIMEOUT = TimeSpan.FromSeconds(8);
        public readonly TimeSpan OPEN_PUSH_SESSION_TIMEOUT = TimeSpan.FromSeconds(40);
        public readonly TimeSpan CLOSE_PUSH_SESSION_TIMEOUT = TimeSpan.FromSeconds(8);

        #endregion

        #region Events

        /// <summary>
        /// UpdateServiceConnected is raised by _serviceConnection_ServiceConnected, which passes
        /// its ServiceConnectedArgs through as the EventArgs. The null-conditional invoke means
        /// raising it with no subscribers does nothing.
        /// </summary>
        public event EventHandler UpdateServiceConnected;
        public event EventHandler ComponentsUpdated;
        public event EventHandler CompMobilePQEventsUpdated;
        public event EventHandler CompSystemEventsUpdated;
        public event EventHandler ServerMobilePQEventsUpdated;
        public event EventHandler ServerSystemEventsUpdated;
        public event EventHandler SendConnectionStatus;
        public event EventHandler UpdateAttachmentDownloadProgress;
        public event EventHandler DevicesUpdate;

        #endregion

        #region Attributes

        /// <summary>
        /// Runs once, before the first use of the type. It assigns the shared timeouts and lookup
        /// tables and only then creates Instance. If Instance were created first, the instance
        /// constructor would run while these static members were still null.
        /// </summary>
        static FENROBEXApplication()
        {
            // Shared timeouts: 10 s to identify, 14 s to identify a device, 28 s for a regular
            // request (GetData passes this one to the gateway), and 10 s of push wait.
            IDENTIFY_TIMEOUT = TimeSpan.FromSeconds(10);
            IDENTIFY_DEVICE_TIMEOUT = TimeSpan.FromSeconds(14);
            REGULAR_REQUEST_TIMEOUT = TimeSpan.FromSeconds(28);
            PUSH_REQUEST_WAIT = TimeSpan.FromSeconds(10);

            // Within each related group, the first, second and third phase get red, green and blue
            // in that order. For example, A, AN, A1, AB and AG all draw red, and C, CN, C1, CA and
            // Cg all draw blue. The combined A_B_C series uses deep pink, G, N and BUS use gray,
            // load parameters use brown, and the three phasor sequences use dark orange. A phase
            // not listed here has no entry, so an indexer lookup on it throws
            // KeyNotFoundException.
            PHASE_TO_SERIES_COLOR_MAP = new Dictionary<PhaseMeasurementEnum, System.Drawing.Color>()
            {
                { PhaseMeasurementEnum.A, System.Drawing.Color.Red },
                { PhaseMeasurementEnum.B, System.Drawing.Color.Green },
                { PhaseMeasurementEnum.C, System.Drawing.Color.Blue },

                { PhaseMeasurementEnum.AN, System.Drawing.Color.Red },
                { PhaseMeasurementEnum.BN,  System.Drawing.Color.Green },
                { PhaseMeasurementEnum.CN, System.Drawing.Color.Blue },

                { PhaseMeasurementEnum.A1, System.Drawing.Color.Red },
                { PhaseMeasurementEnum.B1, System.Drawing.Color.Green },
                { PhaseMeasurementEnum.C1, System.Drawing.Color.Blue },

                { PhaseMeasurementEnum.AB, System.Drawing.Color.Red },
                { PhaseMeasurementEnum.BC, System.Drawing.Color.Green },
                { PhaseMeasurementEnum.CA, System.Drawing.Color.Blue },

                { PhaseMeasurementEnum.AG, System.Drawing.Color.Red },
                { PhaseMeasurementEnum.BG, System.Drawing.Color.Green },
                { PhaseMeasurementEnum.Cg, System.Drawing.Color.Blue },

                { PhaseMeasurementEnum.A_B_C, System.Drawing.Color.DeepPink },

                // G,N and BUS
                { PhaseMeasurementEnum.G, System.Drawing.Color.Gray },
                { PhaseMeasurementEnum.N, System.Drawing.Color.Gray },
                { PhaseMeasurementEnum.BUS, System.Drawing.Color.Gray },

                // Load Params
                { PhaseMeasurementEnum.Clc123, System.Drawing.Color.Brown },
                { PhaseMeasurementEnum.Flc123, System.Drawing.Color.Brown },
                { PhaseMeasurementEnum.Ilc123, System.Drawing.Color.Brown },
                { PhaseMeasurementEnum.ILCA, System.Drawing.Color.Brown },
                { PhaseMeasurementEnum.ILCB, System.Drawing.Color.Brown },

                // Phasor
                { PhaseMeasurementEnum.PhasorPositiveSequence, System.Drawing.Color.DarkOrange },
                { PhaseMeasurementEnum.PhasorZeroSequence, System.Drawing.Color.DarkOrange },
                { PhaseMeasurementEnum.PhasorNegativeSequence, System.Drawing.Color.DarkOrange }
            };

            // Six colors picked by position, with no tie to a phase. Red, green and blue come
            // first, matching the phase order used in the map above.
            SERIES_COLOR =
                new List<System.Drawing.Color>()
                {
                System.Drawing.Color.Red,
                System.Drawing.Color.Green,
                System.Drawing.Color.Blue,
                System.Drawing.Color.Gray,
                System.Drawing.Color.Yellow,
                System.Drawing.Color.Purple,
                };

            // Six phasor colors: the first three match the A/B/C phase colors, and the last three
            // are darker shades of the same hues in the same order.
            PHASOR_SERIES_COLOR =
                new List<System.Drawing.Color>()
                {
                System.Drawing.Color.Red,
                System.Drawing.Color.Green,
                System.Drawing.Color.Blue,
                System.Drawing.Color.DarkRed,
                System.Drawing.Color.DarkGreen,
                System.Drawing.Color.DarkBlue
                };

            // Covers the four listed severities only. Any other EventLogSeverity value has no
            // color here.
            EVENT_LOG_SEVERITY_TO_COLOR_MAP = new Dictionary<EventLogSeverity, System.Drawing.Color>()
                          {
                            { EventLogSeverity.Info,      System.Drawing.Color.LightGreen },
                            { EventLogSeverity.Warning,   System.Drawing.Color.Orange },
                            { EventLogSeverity.Error,     System.Drawing.Color.Red },
                            { EventLogSeverity.AppInfo,   System.Drawing.Color.LightBlue }
                          };

            // Keyed on the exact runtime Type, so only List<string> maps to Collection. Other
            // collection types, such as string[] or List<int>, and any type not listed have no
            // entry.
            ObjTypeToEnum = new Dictionary<Type, SharedApp.Data.Enums.TypesEnum>()
            {
                {typeof(int), SharedApp.Data.Enums.TypesEnum.Int},
                {typeof(float), SharedApp.Data.Enums.TypesEnum.Float},
                {typeof(string), SharedApp.Data.Enums.TypesEnum.String},
                {typeof(bool), SharedApp.Data.Enums.TypesEnum.Bool},
                {typeof(List<string>), SharedApp.Data.Enums.TypesEnum.Collection}
            };

            // Sole construction of the singleton inside this class; the constructor is protected,
            // but the public Instance setter can still replace it.
            Instance = new FENROBEXApplication();
        }

        /// <summary>
        /// Instance field initializers, such as the locks and wait handles, have already run when
        /// this body starts.
        /// </summary>
        protected FENROBEXApplication()
        {
            _serverMobilePQEvents = new List<MobilePQEvent>();
            _eventsBackTimePeriodMode = EventsBackTimePeriodMode.LastWeek;
            // _compMap must exist before Components is assigned on the next line. The Components
            // setter clears and fills _compMap, and with the order reversed it would dereference
            // null.
            _compMap = new Dictionary<Guid, SolsaVel>();
            Components = new List<SolsaVel>();
            _compPQEvents = new List<MobilePQEvent>();
            _compSystemEvents = new List<MobileSystemEvent>();
            // Requires Android.App.Application.Context to be available when the type is first
            // touched, because the static constructor creates the instance and Initialize reads
            // that context.
            Initialize();
        }

        #endregion

        #region Service Stuff

        /// <summary>
        /// Cancels the Firebase JobDispatcher job tagged "push-notification-service" through a
        /// dispatcher built on the application context. The returned status code is kept in a local
        /// variable only.
        /// </summary>
        public void StopFENROBEXService()
        {
            var dispatcher = FirebaseJobDispatcherHelpers.CreateJobDispatcher(Android.App.Application.Context);
            int result = dispatcher.Cancel("push-notification-service");
        }

        public void BindFENROBEXService(Intent fenrobexServiceIntent)
        {
        }


        public void SetNewEventSelection(IEnumerable<Guid> components, IEnumerable<EventClass> events)
        {
        }

        /// <summary>
        /// Builds one GetBaseDataRecord for the component, the tick range and the measurement
        /// parameters, with real-time calculation. It wraps the record in a FENROBEXRequest and
        /// awaits the gateway's response paired with its status. GeneralConnectionGateway must be
        /// set, and msrPrmSet must not be null, since ToList() throws ArgumentNullException on
        /// null.
        /// </summary>
        public async Task<Tuple<FENROBEXResponse, PQZStatus>> GetData(Guid componentPhysicalName,
                                                          long startTimeInTicks,
                                                          long endTimeInTicks,
                                                          HashSet<MeasurementParameterBase> msrPrmSet)
        {
            List<FENROBEXRecordBase> lstRecordsContainer = new List<FENROBEXRecordBase>();
            var getBaseRec = new GetBaseDataRecord(componentPhysicalName,
                                                   startTimeInTicks,
                                                   endTimeInTicks,
                                                   msrPrmSet.ToList(),
                                                   CalculationTypeEnum.RealTime);
            lstRecordsContainer.Add(getBaseRec);
            // A new session ID is generated only as a fallback; when the gateway already holds a
            // session ID, that one replaces it so the request joins the existing session.
            Guid sessionID = Guid.NewGuid();
            if (GeneralConnectionGateway.SessionID.HasValue)
            {
                sessionID = GeneralConnectionGateway.SessionID.Value;
            }
            var fenrobexRequest = new FENROBEXRequest(Guid.Empty, sessionID);
            fenrobexRequest.AddRecords(lstRecordsContainer);
            // The tuple comes back unchanged from SendResponseAsync, with the 28 s
            // REGULAR_REQUEST_TIMEOUT applied.
            Tuple<FENROBEXResponse, PQZStatus> tupleRes = await GeneralConnectionGateway.SendResponseAsync(fenrobexRequest, REGULAR_REQUEST_TIMEOUT);

            return tupleRes;
        }

        #endregion

        #region General
        private void Initialize()
        {
            // The data source is tied to the application context, not to an activity, so it can
            // outlive individual screens.
            DataSource = new FENROBEXDataSource(Android.App.Application.Context);
        }

        /// <summary>
        /// Forwards the connection notification with this object as sender, so subscribers see the
        /// application, not the connection object.
        /// </summary>
        private void _serviceConnection_ServiceConnected(object sender, ServiceConnectedArgs e)
        {
            UpdateServiceConnected?.Invoke(this, e);
        }

        #endregion

        #region SetPQEventColorAndText

        /// <summary>
        /// Sets the view's text to a short code and recolors its background shape according to the
        /// event class; the text color is always white.
        /// </summary>
        public void SetPQEventColorAndText(TextView customTextImageView, PQEvent pqEvent)
        {
            // The view's background must be a GradientDrawable; any other drawable makes this cast
            // throw InvalidCastException before anything is changed.
            var bgShape = (GradientDrawable)customTextImageView.Background;
            customTextImageView.SetTextColor(Android.Graphics.Color.White);
            switch (pqEvent.Class)
            {
                case EventClass.Sag:
                    customTextImageView.Text = "S";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(129, 184, 64));
                    break;
                case EventClass.Interrupt:
                    customTextImageView.Text = "I";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(83, 182, 223));
                    break;
                case EventClass.Dip:
                    customTextImageView.Text = "D";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(0, 112, 175));
                    break;
                // Several event classes fall through to a shared case, so they get the same label
                // and color; for example, all three restrike transient/peak-V classes show "T".
                case EventClass.RestrikeTransient:
                case EventClass.RestrikeTransientV:
                case EventClass.RestrikePeakV:
                    customTextImageView.Text = "T";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(178, 255, 102));
                    break;
                case EventClass.RestrikeV:
                case EventClass.RestrikePeak:
                    customTextImageView.Text = "R";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(255, 212, 1));
                    break;
                case EventClass.SwellFreq:
                case EventClass.SwellA12:
                    customTextImageView.Text = "CH";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(102, 178, 255));
                    break;
                // These classes also show "T", like the restrike transient group, but with a
                // different background color, so the color is what tells the two groups apart.
                case EventClass.DipSwellV:
                case EventClass.DipSwellA12:
                    customTextImageView.Text = "T";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(234, 133, 28));
                    break;
                case EventClass.DipSwellSS:
                case EventClass.DipSwellPN:
                    customTextImageView.Text = "CTD";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(178, 102, 255));
                    break;
                case EventClass.Freq:
                    customTextImageView.Text = "F";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(162, 71, 235));
                    break;
                case EventClass.ImbalanceV:
                    customTextImageView.Text = "IC";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(255, 102, 178));
                    break;
                case EventClass.Meter:
                    customTextImageView.Text = "MS";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(192, 192, 192));
                    break;
                case EventClass.Inrush:
                    customTextImageView.Text = "IH";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(255, 51, 51));
                    break;
                case EventClass.MisuseUnbalanced:
                    customTextImageView.Text = "U";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(212, 54, 226));
                    break;
                case EventClass.Phasor:
                    customTextImageView.Text = "VA";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(153, 255, 51));
                    break;
                case EventClass.HarmonicsNew:
                    customTextImageView.Text = "H";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(99, 215, 141));
                    break;
                // InterHarmonics shows "F" like Freq, and again only the background color
                // distinguishes them.
                case EventClass.InterHarmonics:
                    customTextImageView.Text = "F";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(10, 125, 144));
                    break;
                case EventClass.Dump:
                    customTextImageView.Text = "VD";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(51, 153, 255));
                    break;
                // Any class not listed above, including values added to EventClass later, shows
                // "CU" on the fallback color.
                default:
                    customTextImageView.Text = "CU";
                    bgShape.SetColor(Android.Graphics.Color.Rgb(255, 51, 255));
                    break;
            }
        }

        #endregion


        #region GetDataFromServer

        /// <summary>
        /// Per-component event lists keyed by component ID. Each ID-set map beside its list map
        /// holds event IDs in a HashSet, so a membership check does not scan the list.
        /// </summary>
        public Dictionary<Guid, List<MobilePQEvent>> CompIDToMobilePQEventListMap { get; private set; } = new Dictionary<Guid, List<MobilePQEvent>>();

        public Dictionary<Guid, HashSet<long>> CompIDToMobilePQEventIDMap { get; private set; } = new Dictionary<Guid, HashSet<long>>();

        public Dictionary<Guid, List<MobileSystemEvent>> CompIDToSystemEventListMap { get; private set; } = new Dictionary<Guid, List<MobileSystemEvent>>();

        public Dictionary<Guid, HashSet<long>> CompIDToMobileSystemEventIDMap { get; private set; } = new Dictionary<Guid, HashSet<long>>();



        /// <summary>
        /// The getter returns the stored list itself. The setter also rebuilds the private
        /// ID-to-component map that GetComponent reads. Items added to or removed from the list
        /// after assignment do not reach that map; only a new assignment rebuilds it.
        /// </summary>
        public List<SolsaVel> Components
        {
            get
            {
                return _components;
            }
            set
            {
                _components = value;
                // Assigning null stores null but leaves _compMap as it was, so GetComponent still
                // returns the previously mapped components.
                if (_components != null)
                {
                    _compMap.Clear();
                    foreach (var item in _components)
                    {
                        if (item != null)
                        {
                            // Null entries are skipped. When two items share an ID the later one
                            // wins, e.g. [X(id1), Y(id1)] leaves id1 -> Y.
                            _compMap[item.ID] = item;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Pending component changes kept apart from Components. The update map is keyed by
        /// component ID and pairs each component with a flag.
        /// </summary>
        public List<SolsaVel> CompToAddList { get; set; } = new List<SolsaVel>();
        public Dictionary<Guid, Tuple<SolsaVel, bool>> CompIDToUpdateCompMap { get; set; } = new Dictionary<Guid, Tuple<SolsaVel, bool>>();
        public HashSet<Guid> CompToRemoveSet { get; set; } = new HashSet<Guid>();

        #endregion

        #region Attachment Download

        public ProgressInfo LoadEventAttachmentProgress { get; set; }

        #endregion Attachment Download

        #region RealTime handling

        public List<MeasurementParameterBase> MsrPrmCollectionRealTime { get; set; } = new List<MeasurementParameterBase>();
        public List<float> MsrPrmValCollectionRealTime { get; set; } = new List<float>();

        #endregion

        #region General
        public Dictionary<uint, ChannelTypesSortedByTime> CompChannelTypeMappingForPQEvent { get; set; } = new Dictionary<uint, ChannelTypesSortedByTime>();

        /// <summary>
        /// Unlike the PQ-event mapping above, this has no initializer, so it stays null until
        /// assigned.
        /// </summary>
        public Dictionary<uint, ChannelTypesSortedByTime> CompChannelTypeMapping { get; set; }

        #endregion

        #region Event Pages

        #region Server

        public List<MobilePQEvent> ServerMobilePQEventsToShow { get; set; } = new List<MobilePQEvent>();

        /// <summary>
        /// Read-only property over the list created in the constructor; callers can change its
        /// contents but cannot replace it.
        /// </summary>
        public List<MobilePQEvent> ServerMobilePQEvents
        {
            get
            {
                return _serverMobilePQEvents;
            }
        }

        /// <summary>
        /// Pending additions and removals for the server PQ event list. The remove set relies on
        /// MobilePQEvent's equality and hash code to detect duplicates.
        /// </summary>
        public List<MobilePQEvent> ServerPQEventsToAddList { get; set; } = new List<MobilePQEvent>();

        public HashSet<MobilePQEvent> ServerPQEventsToRemoveSet { get; set; } = new HashSet<MobilePQEvent>();

        /// <summary>
        /// The server system events are settable lists with separate add and remove collections,
        /// unlike the PQ events, which are exposed through a getter only.
        /// </summary>
        public List<MobileSystemEvent> ServerSystemEvents { get; set; } = new List<MobileSystemEvent>();

        public List<MobileSystemEvent> ServerSystemEventsToAddList { get; set; } = new List<MobileSystemEvent>();

        public HashSet<MobileSystemEvent> ServerSystemEventsToRemoveSet { get; set; } = new HashSet<MobileSystemEvent>();

        #endregion

        #region Comps

        /// <summary>
        /// Both component event collections are created in the constructor and exposed without
        /// setters, so their identity stays fixed for the life of the instance.
        /// </summary>
        public List<MobilePQEvent> CompPQEvents
        {
            get
            {
                return _compPQEvents;
            }
        }

        public List<MobilePQEvent> CompPQEventsToAddList { get; set; } = new List<MobilePQEvent>();
        public HashSet<MobilePQEvent> CompPQEventsToRemoveSet { get; set; } = new HashSet<MobilePQEvent>();

        public List<MobileSystemEvent> CompSystemEvents
        {
            get
            {
                return _compSystemEvents;
            }
        }

        public List<MobileSystemEvent> CompSystemEventsToAddList { get; set; } = new List<MobileSystemEvent>();
        public HashSet<MobileSystemEvent> CompSystemEventsToRemoveSet { get; set; } = new HashSet<MobileSystemEvent>();

        #endregion

        #region Devices

        public DeviceInfo CurDevice { get; set; }

        /// <summary>
        /// No initializer, so it is null until assigned, unlike the other device collections.
        /// </summary>
        public List<DeviceInfo> AddedDeviceList { get; set; }

        public List<DeviceInfo> SearchedDeviceList { get; set; } = new List<DeviceInfo>();

        public List<DeviceInfo> DevicesToAddList { get; set; } = new List<DeviceInfo>();
        public HashSet<DeviceInfo> DevicesToRemoveSet { get; set; } = new HashSet<DeviceInfo>();
        /// <summary>
        /// Pending device updates keyed by string rather than by Guid, each paired with a flag.
        /// </summary>
        public Dictionary<string, Tuple<DeviceInfo, bool>> DevicesToUpdateMap { get; set; } = new Dictionary<string, Tuple<DeviceInfo, bool>>();

        #endregion

        #endregion

        #region Details Pages

        #region Comps

        public SolsaVel CurComp { get; set; }

        #endregion

        #region Events

        public MobilePQEvent CurMobilePQEvent { get; set; }

        public MobileSystemEvent CurMobileSystemEvent { get; set; }
        #endregion

        #region Waveform

        public MeasurementParameterBase MsrPrmBase { get; set; }
        public EventChartData EventChartDataInfo { get; set; }
        #endregion

        #region Line Chart

        public List<PQZDateTime> DataTimeStamps { get; set; }

        public MeasurementParameterAndValues MeasurementPrmAndValues { get; set; }

        #endregion

        #endregion


        #region Disconnect

        /// <summary>
        /// Plain monitor object for lock statements; this code declares it but never locks on it.
        /// </summary>
        public object RealDataLock = new object();

        #endregion

        #region Mutual Values

        public bool IsSettingsChanged { get; set; }
        public bool IsNeedToRefreshRealTimeFragment { get; set; }
        public bool IsRefreshingCompPQEvent { get; set; }
        public bool IsRefreshingCompSystemEvent { get; set; }
        public bool IsRefreshingComps { get; set; }
        public bool IsRefreshingServicePQEvent { get; set; }
        public bool IsRefreshingServiceSystemEvent { get; set; }
        public bool IsRefreshingDevices { get; set; }

        /// <summary>
        /// Only code in this assembly can change the connection state; other callers can only read
        /// it.
        /// </summary>
        public FENROBEXConnectionState ConnectionState { get; internal set; }
        public CancellationTokenSource TokenSource { get; set; }
        public bool IsDisconnecting { get; set; }

        #endregion


        /// <summary>
        /// Global access point, assigned in the static constructor; the public setter lets other
        /// code replace it.
        /// </summary>
        public static FENROBEXApplication Instance { get; set; }

        /// <summary>
        /// Nullable IDs that stay null until set by code in this assembly.
        /// </summary>
        public uint? PushDeleteOrNewCompsSessionID { get; internal set; }

        public uint? PushMobilePQEventsSessionID { get; internal set; }

        public uint? PushSystemEventsSessionID { get; internal set; }

        /// <summary>
        /// Both reset events start unsignaled, so a Wait on them blocks until something calls Set.
        /// </summary>
        public ManualResetEventSlim ServiceManualResetEvent { get; private set; } = new ManualResetEventSlim();
        public ManualResetEventSlim ServiceManualResetEventForPushDisabled { get; private set; } = new ManualResetEventSlim();


        /// <summary>
        /// Created signaled, so the first WaitOne passes at once and resets the handle; each later
        /// WaitOne blocks until Set is called. Each wait handle here is paired with a
        /// ReaderWriterLockSlim, which allows many concurrent readers or one writer.
        /// </summary>
        public AutoResetEvent UpdateCompsWaitHandle = new AutoResetEvent(true);
        public ReaderWriterLockSlim CompRWLock = new ReaderWriterLockSlim();

        public AutoResetEvent UpdateServerPQEventWaitHandle = new AutoResetEvent(true);
        public ReaderWriterLockSlim ServerPQEventRWLock = new ReaderWriterLockSlim();

        public AutoResetEvent UpdateSerevrSystemEventWaitHandle = new AutoResetEvent(true);
        public ReaderWriterLockSlim ServerSystemEventRWLock = new ReaderWriterLockSlim();

        public AutoResetEvent UpdateCompPQEventWaitHandle = new AutoResetEvent(true);
        public ReaderWriterLockSlim CompPQEventRWLock = new ReaderWriterLockSlim();

        public AutoResetEvent UpdateCompSystemEventWaitHandle = new AutoResetEvent(true);
        public ReaderWriterLockSlim CompSystemEventRWLock = new ReaderWriterLockSlim();

        public AutoResetEvent UpdateDevicesWaitHandle = new AutoResetEvent(true);
        /// <summary>
        /// Looks up a component by ID under CompRWLock's read lock and returns null when the ID is
        /// not mapped.
        /// </summary>
        internal SolsaVel GetComponent(Guid gid)
        {
            SolsaVel retComp = null;

            CompRWLock.EnterReadLock();

            try
            {
                // TryGetValue leaves retComp null on a miss, which is the value returned.
                _compMap.TryGetValue(gid, out retComp);
            }
            finally
            {
                // Releasing in finally keeps the read lock from staying held if the lookup throws;
                // an unreleased read lock would block every later writer.
                CompRWLock.ExitReadLock();
            }

            return retComp;
        }

        void TruncateEventsAccordingTimePeriod()
        {
        }

        void UpdateEvents()
        {
        }

        public string ServiceURL { get; set; }

        public string UserName { get; set; }

        public Guid? ServiceSessionID { get; set; }

        public ConnectionGateway FENROBEXServiceConnectionGateway { get; set; }
        public ConnectionGateway GeneralConnectionGateway { get; set; }

        public FENROBEXDataSource DataSource { get; set; }

        public PQZTimeSpan UTCOffset { get; set; }

        public string TimeWithoutMilliSec { get; set; }
        public string TimeWithoutMicroSec { get; set; }

        public string DurationWithoutHours { get; set; }

        /// <summary>
        /// Returns component ID strings mapped to a visibility flag, built from the current
        /// Components and the default shared preferences. When "all_comps" is true, or absent,
        /// since its default is true, every component is true. Otherwise a component is set false
        /// when its ID is in "comps" but not in "filter_comps". For example, with components A, B
        /// and C, comps={A,B} and filter_comps={A}, the result is A=true, B=false, C=true.
        /// </summary>
        public Dictionary<string, bool> GetCompsSelection()
        {
            var sharefPref = PreferenceManager.GetDefaultSharedPreferences(Android.App.Application.Context);
            var isAllComps = sharefPref.GetBoolean("all_comps", true);
            var mapCompNameToSelection = new Dictionary<string, bool>();
            if (!isAllComps)
            {
                // A missing preference comes back as null. Both sets are used below without a null
                // check, so this branch expects both to be stored.
                var compsToFilter = sharefPref.GetStringSet("filter_comps", null);
                var compsToShow = sharefPref.GetStringSet("comps", null);
                List<SolsaVel> tempCompList = null;

                // The list is copied under the read lock so the loops below iterate a snapshot
                // without holding the lock. Components must not be null here, because the List
                // copy constructor throws on null.
                CompRWLock.EnterReadLock();

                try
                {
                    tempCompList = new List<SolsaVel>(Components);
                }
                finally
                {
                    CompRWLock.ExitReadLock();
                }

                // Every current component starts as selected, and the loop below can only turn
                // entries off.
                foreach (var comp in tempCompList)
                {
                    var compID = comp.ID.ToString();
                    mapCompNameToSelection[comp.ID.ToString()] = true;
                }

                foreach (var comp in compsToShow)
                {
                    // IDs in "comps" that are not current components are ignored, so stale
                    // preference entries never add keys to the result.
                    if (!compsToFilter.Contains(comp))
                    {
                        if (mapCompNameToSelection.ContainsKey(comp))
                        {
                            mapCompNameToSelection[comp] = false;
                        }
                    }
                }
            }
            else
            {
                // Same locked snapshot as in the other branch; with all components selected, every
                // ID is simply marked true.
                List<SolsaVel> tempCompList = null;

                CompRWLock.EnterReadLock();

                try
                {
                    tempCompList = new List<SolsaVel>(Components);
                }
                finally
                {
                    CompRWLock.ExitReadLock();
                }

                foreach (var comp in tempCompList)
                {
                    var compID = comp.ID.ToString();
                    mapCompNameToSelection[comp.ID.ToString()] = true;
                }
            }

            return mapCompNameToSelection;
        }


    }
}
