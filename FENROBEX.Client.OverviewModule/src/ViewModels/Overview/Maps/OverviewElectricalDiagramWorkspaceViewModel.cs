/*
 * Backs an electrical diagram CAD workspace and relays aggregator events for real-time data,
 * component removal, parameter removal and connecting-line toggles to its own .NET events. It
 * tracks unsaved diagram changes through the parent map's stream overview data. It saves by
 * writing the CAD model to a memory stream and uploading it to the server in 102400-byte chunks.
 * The Server for ServerKey is cached in _server by Init or looked up lazily in several methods;
 * the component lookups and the upload need it. During a save, entities of blocks whose names
 * carry the parameter block prefix are taken out of the model before writing and are added back
 * once every chunk has been accepted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Eyeshot.Translators;
using devDept.Graphics;
using devDept.Geometry;
using FENROBEX.Client.Infrastructers.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.Data;
using FENROBEX.Client.OverviewModule.Defaults;
using FENROBEX.Client.OverviewModule.Events;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Configurations;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.OverviewEvents;
using FENROBEX.Client.Infrastructers.Events.RealtimeEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.Dialogs;
using FENROBEX.Client.OverviewModule.Views.Dialogs;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Configurations.Utilities;
using FENROBEX.Data.ElectricalDiagram;
using FENROBEX.Data.File;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using RemoveComponentFromMapArgs = FENROBEX.Client.Infrastructers.Events.OverviewEvents.RemoveComponentFromMapArgs;
using FENROBEX.DevDept;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Maps
{
    /// <summary>
    /// The view model subscribes to the aggregator in its constructor, and its public events
    /// forward those notifications to listeners on the view side.
    /// </summary>
    public class OverviewElectricalDiagramWorkspaceViewModel : CadWorkspaceViewModel
    {
        
        /// <summary>
        /// Size of each upload chunk: 100 * 1024 = 102400 bytes, so a 250000-byte file goes up in
        /// three requests.
        /// </summary>
        private const long FILE_CHUNK_SIZE = 100 * 1024;
        /// <summary>
        /// Cached server for ServerKey; it stays null until Init, SaveChangesOnServer,
        /// UpdateRTParams or IsComponentExists looks it up.
        /// </summary>
        private Server _server;

        private ICommunicationService _communicationService;

        protected IEventAggregator _eventAggregator;

        private OverviewMainContainerViewModel _container;

        /// <summary>
        /// Looked up again on every access rather than cached, and it can be null when the parent
        /// has no stream overview data, so callers check it before use.
        /// </summary>
        private StreamOverviewData StreamData
        {
            get
            {
                return Parent.DataSource.getOverviewData(OverviewDataType.stream) as StreamOverviewData;
            }
        }

        public event EventHandler<AssignComponentToBlockEventArgs> AssignComponentToBlockEvent;
        public event EventHandler<RealtimeEventArgs> RealTimeDataArrivedEvent;
        public event EventHandler<RemoveComponentFromMapArgs> RemoveComponentFromDiagramEvent;
        public event EventHandler<Guid> AllParametersRemovedEvent;
        public event EventHandler<Guid> ShowHideConnectingLineEvent;
        public event System.EventHandler LineDiagramChangedEvent;

        private IRealTimeDataService _rtService;

        public OverviewElectricalDiagramWorkspaceViewModel(FENROBEX.Data.ElectricalDiagram.ElectricalDiagram cad, ServerCompositeKey serverKey, IConfigurationService conf, IEventAggregator eventAggregator, IDataService dataService, OverviewMainContainerViewModel container, MapViewModel parent) : base(cad, serverKey, conf, dataService)
        {
            _communicationService = ServiceLocator.Current.GetInstance<ICommunicationService>();

            _eventAggregator = eventAggregator;

            _container = container;

            Parent = parent;

            _rtService = ServiceLocator.Current.GetInstance<IRealTimeDataService>();

            // Each handler subscribed here wraps its work in try/catch and logs, so an exception
            // in a listener does not propagate back into the aggregator.
            _eventAggregator.GetEvent<RealtimeEventElectrical>().Subscribe(this.OnRealTimeDataArrived);

            _eventAggregator.GetEvent<ElectricalDiagramChangedEvent>()
                .Subscribe(this.OnElectricalDiagramChanged);
            _eventAggregator.GetEvent<RemoveComponentFromElectricalDiagramEvent>().Subscribe(this.OnComponentRemoved);

            _eventAggregator.GetEvent<AllRTParametersRemovedEvent>().Subscribe(this.OnAllParametersRemoved);

            _eventAggregator.GetEvent<ComponentLocationsUpdatedAndSavedEvent>().Subscribe(this.OnCadChanged);

            _eventAggregator.GetEvent<ShowHideConnectingLineEvent>().Subscribe(this.OnShowHideConnectingLineEvent);

            // Clears any pending stream changes so a freshly created workspace starts with no
            // unsaved-change flag.
            Parent.DataSource.getOverviewData(OverviewDataType.stream)?.ClearChanges();

        }

        public MapViewModel Parent { get; private set; }

        /// <summary>
        /// Reloads the diagram when component locations were saved elsewhere; events whose Source
        /// is this workspace's own Parent are ignored so its own save does not trigger a reload.
        /// </summary>
        private void OnCadChanged(EventArgs obj)
        {
            if (obj is CadChangedArgs)
            {
                var args = obj as CadChangedArgs;

                if (args != null && args.Source != this.Parent)
                {
                    // Sets IsChanged before StartLoad runs.
                    IsChanged = true;

                    StartLoad();
                }
            }

        }

        /// <summary>
        /// Does nothing when there is no stream data. Passing true also notifies the data source
        /// through FireStreamChanges, while false only clears the flag silently.
        /// </summary>
        public void SetHasChanges(bool val)
        {
            if (StreamData == null)
            {
                return;
            }

            StreamData.ElectricalDiagramHasChanges = val;

            if (val)
            {
                Parent.DataSource.FireStreamChanges();
            }
        }

        /// <summary>
        /// The name is built from the parameter alone with phase-only formatting; the component key
        /// does not take part in the result.
        /// </summary>
        public string GetParameterName(MeasurementParameterBase measurementParameter, Guid componentKey)
        {
            return OverviewUtils.GetParameterNameOnlyPhase(measurementParameter);

        }

        /// <summary>
        /// Must run before GetComponentSimpleSystemElectricalMap, which returns null while _server
        /// is unset instead of looking the server up itself.
        /// </summary>
        public void Init()
        {
            _server = this._service.GetServer(ServerKey);
        }

        /// <summary>
        /// Reads the component's ELECTRICAL_MAPPING configuration string and builds a feeder map
        /// from the feeder names and networks parsed out of it. It returns null when the server or
        /// component is not found, when the value is absent, or when parsing throws, because the
        /// exception is swallowed.
        /// </summary>
        public SimpleElectricalFeederMap GetComponentSimpleSystemElectricalMap(Guid compID)
        {
            SimpleElectricalFeederMap map = null;

            if (_server == null)
            {
                return null;
            }

            if (_server.TryGetComponent(compID, out Infrastructers.Data.Component comp))
            {
                string rawMap;
                if (comp.TryGetConfigurationValue<string>(StandardConfigurationEnum.ELECTRICAL_MAPPING, out rawMap))
                {
                    try
                    {
                        Dictionary<uint, Tuple<string, uint>> feedersNames;
                        XMLSystemElectricalMappingUtils.ReadFeedersNamesAndNetworks(rawMap, out feedersNames);

                        map = new SimpleElectricalFeederMap(feedersNames);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return map;
        }

        /// <summary>
        /// Calls Init on demand, so it can be the first call on a new instance; it returns false
        /// when the server still cannot be resolved.
        /// </summary>
        public bool IsComponentExists(Guid compID)
        {
            if (_server == null)
            {
                Init();
            }

            if (_server == null)
            {
                return false;
            }

            if (_server.TryGetComponent(compID, out Infrastructers.Data.Component comp))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// When no map exists for the component, the call on the null result throws, the catch
        /// swallows it and the empty string comes back. The same empty result appears when the
        /// feeder ID is unknown and TryGetFeederName leaves the value empty.
        /// </summary>
        public string GetFeederNameByID(Guid componentKey, uint feederID)
        {
            String feederName = string.Empty;
            try
            {
                GetComponentSimpleSystemElectricalMap(componentKey).TryGetFeederName(feederID, out feederName);
            }
            catch (System.Exception ex)
            {
            }

            return feederName;
        }

        /// <summary>
        /// Drops the pending stream changes first, then calls StartLoad, so the unsaved-change flag
        /// is cleared before the reload begins.
        /// </summary>
        public override void CancelChanges()
        {
            StreamOverviewData streamData = Parent.DataSource.getOverviewData(OverviewDataType.stream) as StreamOverviewData;

            if (streamData != null)
            {
                streamData.ClearChanges();
            }

            StartLoad();
        }


        private void OnComponentRemoved(RemoveComponentFromMapArgs args)
        {
            try
            {
                RemoveComponentFromDiagramEvent?.Invoke(this, args);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        private void OnAllParametersRemoved(AllRTParametersRemovedEventArgs args)
        {
            try
            {
                AllParametersRemovedEvent?.Invoke(this, args.ComponentID);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        private void OnShowHideConnectingLineEvent(ShowHideConnectingLineEventArgs args)
        {
            try
            {
                ShowHideConnectingLineEvent?.Invoke(this, args.ComponentID);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }


        /// <summary>
        /// A diagram change only refreshes the cached server through Init; it does not reload the
        /// CAD model.
        /// </summary>
        private void OnElectricalDiagramChanged(ElectricalDiagramChangedArgs args)
        {
            try
            {
                Init();
            }
            catch (Exception eMessage)
            {
                UILoggerUtils.LogException(eMessage, false);
            }
        }


        /// <summary>
        /// Forwards the real-time payload to RealTimeDataArrivedEvent listeners, which do their own
        /// filtering of the data.
        /// </summary>
        private void OnRealTimeDataArrived(RealtimeEventArgs args)
        {
            try
            {
                ServerCompositeKey serverCompositeKey = args.ServerKey;

                if (serverCompositeKey.Equals(args.ServerKey))
                {
                    RealTimeDataArrivedEvent?.Invoke(this, args);
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }
        }

        /// <summary>
        /// The whole chunk record and its offset, total size and diagram ID go into one
        /// UploadElectricDiagramData operation, tied to the server's current session. The hash
        /// argument is not added to the request.
        /// </summary>
        private FENROBEXRequest CreateUploadElectricalDiagramRequest(Server server, MemoryStream ms, string hashString, long offset, byte[] buffer, string electricDiagramID, string diagramType)
        {
            // The buffer passed in is already cropped to the bytes actually read, so the container
            // holds exactly one chunk.
            ListValuesContainer<byte> filePart = new ListValuesContainer<byte>(buffer);

            ConfigurationParameterAndValueContainer confCont = new ConfigurationParameterAndValueContainer();
            confCont.Add(StandardConfigurationEnum.ELECTRIC_DIAGRAM_UNIQUE_ID, new FENROBEXValue<String>(electricDiagramID, FENROBEXType.ASCII));
            confCont.Add(StandardConfigurationEnum.STD_ELECTRIC_DIAGRAM_TYPE, new FENROBEXValue<String>(diagramType, FENROBEXType.ASCII));
            // OFFSET is the byte position of this chunk in the whole file; together with LENGTH it
            // lets the receiver place each part.
            confCont.Add(StandardConfigurationEnum.OFFSET, new FENROBEXValue<Int64>(offset, FENROBEXType.INT8));
            // LENGTH carries the full stream length, not the chunk length, so every request
            // reports the same total.
            confCont.Add(StandardConfigurationEnum.LENGTH, new FENROBEXValue<Int64>(ms.Length, FENROBEXType.INT8));
            confCont.AddParamWithValue(StandardConfigurationEnum.ELECTRIC_DIAGRAM_DATA, filePart);

            OperationRequestRecord operReq = new OperationRequestRecord(null, OperationType.UploadElectricDiagramData, confCont);

            FENROBEXRequest request = new FENROBEXRequest { ID = Guid.NewGuid() };
            request.AddRecord(operReq);

            // Without the server's current SessionID the request is not tied to the logged-in
            // session.
            request.SessionID = server.SessionID;

            return request;
        }


        /// <summary>
        /// Writes the model into memory, then sends the bytes chunk by chunk and awaits each
        /// response before reading the next chunk, so the parts arrive in order. It returns false
        /// on a missing server or model, on a non-OK transport status, on an ErrorRecord, or on an
        /// operation response whose status is not OK.
        /// </summary>
        public async Task<bool> SaveChangesOnServer()
        {
            try
            {
                // Resolves the server lazily so a save works even if Init was never called.
                if (_server == null && this._service != null)
                {
                    _server = this._service.GetServer(ServerKey);
                }

                if (_server == null || DevModel == null)
                {
                    return false;
                }

                // remove the parameters entities from the map
                RemoveParametersEntities();

                using (MemoryStream ms = new MemoryStream())
                {
                    WriteFileAsync wf = ReadWriteFileAutodesk.Instance.GetWriteAutodesk(ms, DevModel);
                    // DoWork runs the Autodesk-format writer synchronously into ms. The stream is
                    // then rewound, because writing leaves Position at the end and the read loop
                    // would otherwise send nothing.
                    DevModel.DoWork(wf);

                    ms.Position = 0;
                    long offset = ms.Position;
                    byte[] buffer = new byte[FILE_CHUNK_SIZE];

                    // calculated the electrical digaram id
                    string electricDiagramID = DiagramID.ToString();



                    // Worked example for a 250000-byte stream: reads of 102400 at offset 0, 102400
                    // at offset 102400, then 45200 at offset 204800. The last buffer is cropped to
                    // 45200, and Position then equals Length, which ends the loop.
                    while (ms.Length > ms.Position)
                    {
                        int count = ms.Read(buffer, 0, (int)FILE_CHUNK_SIZE);

                        // A short read means the last chunk. Copying into an exact-size array
                        // keeps stale bytes from the previous chunk out of the upload; after this
                        // the buffer stays small, but no further read follows.
                        if (count < FILE_CHUNK_SIZE)
                        {
                            //resize
                            byte[] cropped = new byte[count];
                            Array.Copy(buffer, cropped, count);
                            buffer = cropped;
                        }

                        string hashString = FileUtil.GetFileMD5Hash(buffer);

                        FENROBEXRequest request = CreateUploadElectricalDiagramRequest(_server, ms, hashString, offset, buffer, electricDiagramID, _cad.DiagramType);

                        if (request == null)
                        {
                            return false;
                        }

                        FENROBEXResultStatusPair<FENROBEXResponse> response = await _communicationService.RequestAsync(request, _server.RootServer.URL);

                        // Offset moves forward by the bytes actually read, so the next request
                        // reports where its chunk starts.
                        offset = offset + count;

                        if (response.ResponseStatus != PQZStatus.OK)
                        {
                            return false;
                        }

                        // Only the first record of the response is examined; a record of any other
                        // type counts as success.
                        FENROBEXRecordBase record = response.Response.GetRecord(0);

                        // if there was error
                        if (record is ErrorRecord)
                        {
                            return false;
                        }
                        else if (record is OperationResponseRecord)
                        {

                            OperationResponseRecord sor = (OperationResponseRecord)record;
                            if (sor.Status != PQZStatus.OK)
                            {
                                return false;
                            }
                        }
                    }

                    buffer = null;
                    electricDiagramID = null;
                }

                // restore the parameters entities into the map
                RestoreParametersEntities();
            }
            catch (Exception eMessage)
            {
                UILoggerUtils.LogException(eMessage, false);
                return false;
            }

            // Only a completed upload ends here with true. An exception is logged and returns
            // false.
            return true;
        }

        /// <summary>
        /// Mirrors RemoveParametersEntities: it puts back into the model's entity list the same
        /// entity objects that live in the prefixed blocks. Calling it without a prior removal
        /// would add those entities a second time.
        /// </summary>
        private void RestoreParametersEntities()
        {
            List<Entity> entitiesToAdd = new List<Entity>();

            foreach (Block block in this.DevModel.Blocks)
            {
                if (block.Name.StartsWith(ElectricalDiagramDefaults.BLOCK_PREFIX))
                {
                    foreach (Entity entity in block.Entities)
                    {
                        entitiesToAdd.Add(entity);
                    }
                }
            }

            foreach (Entity entity in entitiesToAdd)
            {
                this.DevModel.Entities.Add(entity);
            }
        }

        /// <summary>
        /// Entities belonging to blocks whose names start with BLOCK_PREFIX are parameter overlays;
        /// they are taken out of the model so the written file does not contain them.
        /// </summary>
        private void RemoveParametersEntities()
        {
            List<Entity> entitiesToRemove = new List<Entity>();

            foreach (Block block in this.DevModel.Blocks)
            {
                if (block.Name.StartsWith(ElectricalDiagramDefaults.BLOCK_PREFIX))
                {
                    foreach (Entity entity in block.Entities)
                    {
                        entitiesToRemove.Add(entity);
                    }
                }
            }

            foreach (Entity entity in entitiesToRemove)
            {
                this.DevModel.Entities.Remove(entity);
            }
        }



        /// <summary>
        /// Hands the per-component parameter lists to the real-time service for this server. Unless
        /// onInit is true, it also marks the diagram as changed and fires the stream notification,
        /// so the initial load does not show unsaved changes.
        /// </summary>
        internal void UpdateRTParams(
            Dictionary<Guid, List<MeasurementParameterBase>> newParams, bool onInit = false)
        {
            try
            {
                if (_server == null)
                {
                    _server = _service.GetServer(ServerKey);
                }

                if (!onInit && StreamData != null)
                {
                    StreamData.ElectricalDiagramHasChanges = true;
                    Parent.DataSource.FireStreamChanges();
                }

                _rtService.UpdateRTParamsForElectricalDiagram(_server, newParams);
            }
            catch (Exception eMessage)
            {
                UILoggerUtils.LogException(eMessage, false);
            }
        }

        /// <summary>
        /// Unlike SetHasChanges, this checks nothing for null and fires the stream change
        /// notification for both true and false.
        /// </summary>
        internal void SignElectricalDiagramAsChanged(bool isChanged = true)
        {
            StreamData.ElectricalDiagramHasChanges = isChanged;
            Parent.DataSource.FireStreamChanges();
        }

        /// <summary>
        /// shows the select feeder dialog and return the selected feeder id - -1 means no feeder was selected
        /// </summary>
        private int ShowSelectFeederDialog(Dictionary<uint, string> feedersDic, System.Windows.Point mousePosition)
        {
            try
            {
                // The dialog is modal and opens at the given mouse position; the view model holds
                // the selection after ShowDialog returns.
                SelectFeederDialogViewModel selectFeederDialogViewModel = new SelectFeederDialogViewModel(feedersDic);

                SelectFeederDialog selectFeederDialog = new SelectFeederDialog { DataContext = selectFeederDialogViewModel, Left = mousePosition.X, Top = mousePosition.Y };

                selectFeederDialog.ShowDialog();

                if (selectFeederDialogViewModel.SelectedFeeder != null)
                {
                    // Feeder IDs are uint and are converted to int here so that -1 can signal that
                    // nothing was chosen.
                    return (int)selectFeederDialogViewModel.SelectedFeeder.FeederId;
                }
            }
            catch (Exception eMessage)
            {
                UILoggerUtils.LogException(eMessage, false);
            }

            // Reached both when the user closes the dialog without a selection and when creating
            // or showing the dialog throws.
            return -1;
        }
    }
}
