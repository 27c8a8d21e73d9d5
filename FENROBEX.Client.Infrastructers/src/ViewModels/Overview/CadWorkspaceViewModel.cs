/*
 * Workspace view model for a CAD line diagram whose data loads lazily. StartLoad runs on a
 * thread-pool task, fetches the server's electrical map the first time, then downloads the diagram
 * image bytes and publishes them as CadStream on the dispatcher captured by LineDiagramWorkspace.
 * The workspace ID comes from the ElectricalDiagram passed in. DevModel holds an Eyeshot Model and
 * raises change notification when replaced. Load failures are logged, not rethrown.
 */
using devDept.Eyeshot;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Diagram;
using FENROBEX.Data.ElectricalDiagram;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using FENROBEX.Client.Infrastructers.Data;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.Services;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Enums.Overview;
using FENROBEX.Client.Infrastructers.Events.RealtimeEvents;
using FENROBEX.CommonUI.Data;
using System.Windows;


namespace FENROBEX.Client.Infrastructers.ViewModels.Overview
{
    [ComVisible(true)]
    public class CadWorkspaceViewModel : LineDiagramWorkspace
    {
        /// <summary>
        /// Required diagram; ID and DiagramID both read its ID.
        /// </summary>
        protected ElectricalDiagram _cad;
        protected IDataService _service;

        public event EventHandler<RealtimeEventArgs> RealTimeDataArrivedEvent;

        //Model objects for Eyeshot.
        private Model devModel = null;

        /// <summary>
        /// Plain auto-property; StartLoad raises its change notification by hand after assigning
        /// it.
        /// </summary>
        public MemoryStream CadStream { get; set; }

        /// <summary>
        /// Gets the Eyeshot Model.
        /// <para>notify if changed</para>
        /// </summary>
        public Model DevModel
        {
            get { return devModel;}
            set
            {
                devModel = value;
                RaisePropertyChanged("DevModel");
            }
        }

        public Guid DiagramID
        {
            get { return _cad.ID; }
        }

        public Dictionary<Guid, SystemElectricalMap> ElectricalMap { get; private set; }

        /// <summary>
        /// Guards the first creation of ElectricalMap when several StartLoad calls run at once.
        /// </summary>
        object _electricalMapLock = new object();
        /// <summary>
        /// The data service is stored before the null check. The base constructor has also already
        /// captured the dispatcher and event aggregator by the time a null cad throws.
        /// </summary>
        public CadWorkspaceViewModel(ElectricalDiagram cad, ServerCompositeKey serverKey, IConfigurationService conf, IDataService dataService)
            : base(serverKey, conf)
        {
            this._service = dataService;

            if (cad == null)
            {
                throw new ArgumentNullException("cad");
            }
            _cad = cad;
        }

        public override Guid ID
        {
            get
            {
                return _cad.ID;
            }
        }

        /// <summary>
        /// 开始加载单线图数据，由于涉及耗时操作，因此延迟到加载的时候来进行。
        /// </summary>
        public override void StartLoad()
        {
             // The task is not awaited, so StartLoad returns at once and callers see neither
             // completion nor errors; both loads report problems through UILoggerUtils.
             Task.Run(async () =>
             {
                 try
                 {

                     // Checked without the lock so later calls skip the server request. A non-OK
                     // response leaves the map null, and the next StartLoad tries again.
                     if (ElectricalMap == null)
                     {
                         //获取设备的电气连接数据信息
                         var map = new Dictionary<ServerCompositeKey, IEnumerable<Guid>>();
                         // The request maps this server's key to the IDs of all its components, so
                         // the response covers every component of the server.
                         Server server = _service.GetServer(ServerKey);
                         map[ServerKey] = server.GetAllComponents().Select(x => x.ID);
                         var elemMapResp = await ConfService.GetElectricalMap(ServerKey, map);
                         if (elemMapResp.ResponseStatus == PQZStatus.OK)
                         {
                             lock (_electricalMapLock)
                             {
                                 // Re-checked under the lock because another task may have filled
                                 // the map while this one awaited its response; the first
                                 // completed result is kept.
                                 if (ElectricalMap == null)
                                 {
                                     ElectricalMap = new Dictionary<Guid, SystemElectricalMap>();
                                     foreach (var item in elemMapResp.Response)
                                     {
                                         ElectricalMap[item.Key] = new SystemElectricalMap(item.Value);
                                     }
                                 }
                             }
                         }
                     }

                     //异步获取图像数据
                     FENROBEXResultStatusPair<byte[]> imgResp = await ConfService.GetImageChunkAndAppendToMemory(this.ServerKey, _cad.ID, false);
                     if (imgResp.ResponseStatus == PQZStatus.OK)
                     {
                         // Invoke blocks the worker until the UI thread has built the stream and
                         // raised CadStream, so bound views see the change on their own thread.
                         LDispather.Invoke(() =>
                         {
                             try
                             {
                                 MemoryStream memoryStream = new MemoryStream(imgResp.Response);
                                 this.CadStream = memoryStream;
                                 RaisePropertyChanged("CadStream");
                             }
                             catch (Exception e1)
                             {
                                 UILoggerUtils.LogException(e1);
                             }
                         });
                     }
                 }
                 catch (Exception e)
                 {
                     UILoggerUtils.LogException(e);
                 }
             });
        }


        public override void CancelChanges()
        {
           
        }
    }
}
