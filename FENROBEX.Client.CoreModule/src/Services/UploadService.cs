using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.VisualBasic.Devices;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Upload;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.Upload;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.DataUpdatedEvent;
using FENROBEX.Client.Infrastructers.Events.UploadFilesEvents;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Compression;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Log;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Service;
using TelroLor;

namespace FENROBEX.Client.CoreModule.Services
{
    /// <summary>
    /// MEF exports this class as the ITransferFilesService. With CreationPolicy.Shared the
    /// container hands out one instance, so every importer sees the same queue map and the same
    /// scan marks.
    /// </summary>
    [Export(typeof(ITransferFilesService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class UploadService : FENROBEXService, ITransferFilesService
    {
        /// <summary>
        /// The file chunk size, to upload a big files in chunks.
        /// </summary>
        private const long FILE_CHUNK_SIZE = 200 * 1024;
        /// <summary>
        /// Used for the upload, cancel and progress requests, both synchronous Request and
        /// RequestAsync, always addressed to the server's root URL except in ResolvePath.
        /// </summary>
        private readonly ICommunicationService _communicationService;
        /// <summary>
        /// Resolves a ServerCompositeKey to a Server for sessions and URLs, and supplies the local
        /// server in ResolvePath.
        /// </summary>
        private readonly IDataService _dataService;
        /// <summary>
        /// Every file and component status change in this class is published through
        /// UploadFileStatusChangedEvent on this aggregator; it also carries the cancel and
        /// server-update subscriptions.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Assigned only in the constructor; used for the exception messages of the cancel handler,
        /// the process-files poll and the hashed upload start.
        /// </summary>
        private ILoggerFacade _logger;
        /// <summary>
        /// Per-component upload queues keyed by component ID. UploadFiles adds entries. They are
        /// removed on a cancel event, on server or component removal, and by the progress scan once
        /// a queue in a non-running state has no files left to process.
        /// </summary>
        private Dictionary<Guid, ComponentFileQueue> _filesToUpload;

        /// <summary>
        /// The supported file formats mapping
        /// </summary>
        private Dictionary<string, SupportedFileFormatType> _supportedFileFormats;

        /// <summary>
        /// The running services progress scan
        /// </summary>
        private HashSet<ServerCompositeKey> _runningServicesProgressScan;

        /// <summary>
        /// The PQZ file suffix
        /// </summary>
        private const string PQZ_SUFFIX = ".pqz";

        /// <summary>
        /// The PZIP suffix
        /// </summary>
        private const string PZIP_SUFFIX = ".pqzip";

        /// <summary>
        /// The EPZIP suffix
        /// </summary>
        private const string EPZIP_SUFFIX = ".epqzip";

        /// <summary>
        /// The comtrade congiguration suffix
        /// </summary>
        private const string COMTRADE_CONGIGURATION_SUFFIX = ".cfg";

        /// <summary>
        /// The comtrade data suffix
        /// </summary>
        private const string COMTRADE_DATA_SUFFIX = ".dat";

        /// <summary>
        /// The CSV suffix
        /// </summary>
        private const string CSV_SUFFIX = ".csv";

        /// <summary>
        /// The PQD suffix
        /// </summary>
        private const string PQD_SUFFIX = ".pqd";

        /// <summary>
        /// The tibutak suffix
        /// </summary>
        private const string TIBUTAK_SUFFIX = ".tar";

        /// <summary>
        /// The Investigation suffix
        /// </summary>
        private const string INVESTIGATION_SUFFIX = ".inv";

        /// <summary>
        /// The PQNZ suffix
        /// </summary>
        private const string PQNZ_SUFFIX = ".pqnz";

        /// <summary>
        /// Initializes a new instance of the <see cref="UploadService"/> class.
        /// </summary>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="dataService">The data service.</param>
        [ImportingConstructor]
        public UploadService(IEventAggregator eventAggregator, ICommunicationService communicationService, ILoggerFacade logger, IDataService dataService)
            : base("UploadService")
        {
            // The map fields are created before InitFileExtensions fills the suffix map and before
            // the subscriptions below can deliver a cancel or removal event that reads
            // _filesToUpload.
            _communicationService = communicationService;
            _eventAggregator = eventAggregator;
            _dataService = dataService;
            _logger = logger;
            _supportedFileFormats = new Dictionary<string, SupportedFileFormatType>();
            _filesToUpload = new Dictionary<Guid, ComponentFileQueue>();
            this.InitFileExtensions();
            // A cancel event for a component cancels all its files and drops its queue; a server
            // data update may remove the queues of a removed server or of removed components.
            this._eventAggregator.GetEvent<CancelUploadAndProcessFilesEvent>().Subscribe(OnUploadCanceled);
            eventAggregator.GetEvent<ServerDataUpdatedEvent>().Subscribe(OnComponentsUpdate);
            // UpdateProcessOperationHandler is added with a 2.5 second span. The scan set it reads
            // is created on the next line, before Start, so every field the handler reads is set
            // by the time Start is called.
            base.AddOperation(1, UpdateProcessOperationHandler, PQZTimeSpan.FromSeconds(2.5), false);
            _runningServicesProgressScan = new HashSet<ServerCompositeKey>();
            this.Start();
        }

        /// <summary>
        /// Prepares the not valid files.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="componentID"></param>
        /// <param name="files">The files.</param>
        /// <returns></returns>
        private List<FileUploadDownloadStatus> PrepareNotValidFiles(ServerCompositeKey key, Guid componentID, UploadFilesObject files)
        {
            // Builds one Unsupported status with size 0 for each path in files.InvalidFiles.
            // UploadFiles publishes this list right after the accepted list, so rejected files
            // show up beside the accepted ones.
            List<FileUploadDownloadStatus> status = new List<FileUploadDownloadStatus>();
            foreach (var file in files.InvalidFiles)
            {
                var f = new FileInfo(file);
                FileUploadDownloadStatus item = new FileUploadDownloadStatus(key, componentID, file, 0);
                item.Status = FileStatus.Unsupported;
                status.Add(item);
            }
            return status;
        }

        /// <summary>
        /// Cancels the upload file.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="componentID">The component identifier.</param>
        /// <param name="path">The path.</param>
        public void CancelUploadFile(ServerCompositeKey key, Guid componentID, string path)
        {
            // Only a component that still has a queue is affected. For an unknown component ID the
            // call does nothing and publishes nothing.
            ComponentFileQueue queue;
            if (_filesToUpload.TryGetValue(componentID, out queue))
            {
                // The queue is told which path to cancel. The upload paths ask the queue through
                // IsUploadCanceled before each file and between chunks, so a file already being
                // sent stops at its next check.
                queue.CancelUploadFile(path);
                // The published item is built fresh from the path with size 0 and Canceled status;
                // it is not the status object held by the queue.
                FileUploadDownloadStatus cancelItem = new FileUploadDownloadStatus(key, componentID, path, 0);
                cancelItem.Status = FileStatus.Canceled;
                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(key, componentID, new List<FileUploadDownloadStatus>() { cancelItem }));
            }
        }

        /// <summary>
        /// Validates the files and folders and returns cofimation message.
        /// </summary>
        /// <param name="filesAndFoldersToLoad">The files and folders to load.</param>
        /// <param name="includeInvestigationFileFormat">if set to <c>true</c> [include investigation file format].</param>
        /// <param name="uploadMethod">The upload method.</param>
        /// <param name="removeUnclassifiedFiles"></param>
        /// <returns></returns>
        public UploadFilesObject ValidateFilesAndFolders(IEnumerable<string> filesAndFoldersToLoad, bool includeInvestigationFileFormat = false, UploadMethodType uploadMethod = UploadMethodType.FolderMonitoring, bool removeUnclassifiedFiles = true)
        {
            // The result depends on how many format groups remain. No group gives an
            // ignored-others or a bad-source status, one group goes to GetOneGroupOfFilesResult,
            // and several groups go through the per-type checks below. Example: a.cfg and a.dat
            // form one Comtrade group, because both suffixes map to it, and give OK when their
            // names pair up.
            Dictionary<SupportedFileFormatType, FENROBEXResultStatusPair<List<string>>> filesMap = new Dictionary<SupportedFileFormatType, FENROBEXResultStatusPair<List<string>>>();

            //classify the files
            ScanForFilesAndClassify(filesAndFoldersToLoad, ref filesMap, includeInvestigationFileFormat, uploadMethod);
            bool otherPresent = false;

            // With removeUnclassifiedFiles the Other group is dropped but remembered in
            // otherPresent. A selection made only of unknown files is then reported as ignored
            // files rather than as a bad format.
            if (removeUnclassifiedFiles)
            {
                //remove the others
                foreach (var fileFormatType in filesMap.Keys.ToList())
                {
                    if (fileFormatType == SupportedFileFormatType.Other)
                    {
                        filesMap.Remove(fileFormatType);
                        otherPresent = true;
                    }
                }
            }
            //if the only one file is other:canceling operation
            if (filesMap.Count == 0 & otherPresent)
            {
                return new UploadFilesObject(new Dictionary<SupportedFileFormatType, FENROBEXResultStatusPair<List<string>>>(), PQZStatus.PQSOTHER_IGNORED_FILES, new List<string>(filesAndFoldersToLoad), uploadMethod);
            }
            // Nothing was found at all, for example an empty folder or only investigation files
            // while they are excluded. This is reported as a bad source format.
            if (filesMap.Count == 0)
            {
                return new UploadFilesObject(new Dictionary<SupportedFileFormatType, FENROBEXResultStatusPair<List<string>>>(), PQZStatus.PQSERVICE_BAD_FILE_FORMAT_SOURCE, new List<string>(filesAndFoldersToLoad), uploadMethod);
            }

            // A single group is judged on its type alone; the mixed-group rules below do not apply
            // to it.
            if (filesMap.Count == 1)
            {
                return GetOneGroupOfFilesResult(filesMap, uploadMethod, filesAndFoldersToLoad);
            }

            // With several groups, valid and setInvalidFilesToNull decide the result together.
            // Once an accepted pair clears setInvalidFilesToNull, later groups that reach the
            // reset check can no longer set valid back to false.
            bool valid = false;
            // The loop runs over a copy of the pairs, so the Comtrade and PQNZ cases can overwrite
            // filesMap entries without changing the sequence being walked.
            var groupList = new List<KeyValuePair<SupportedFileFormatType, FENROBEXResultStatusPair<List<string>>>>(filesMap);
            bool setInvalidFilesToNull = true;
            foreach (KeyValuePair<SupportedFileFormatType, FENROBEXResultStatusPair<List<string>>> group in groupList)
            {
                switch (group.Key)
                {
                    // A Comtrade group sets valid when its .cfg and .dat names pair up; otherwise
                    // only that group's status becomes the bad-Comtrade code. The continue skips
                    // the reset check, so this case never clears valid itself.
                    case SupportedFileFormatType.ComtradeFileFormat:
                        var comtrade = ValidateComtradeFiles(group.Value.Response);
                        if (comtrade)
                        {
                            valid = true;
                        }
                        else
                        {
                            filesMap[group.Key] = new FENROBEXResultStatusPair<List<string>>(group.Value.Response, PQZStatus.PQSERVICE_BAD_COMTRADE_FILE_SOURCE);
                        }
                        continue;
                    // Encrypted PQZip is accepted only when there are exactly two groups and the
                    // other one is plain PQZip. Example: x.pqzip plus y.epqzip gives OK in either
                    // enumeration order, because the flag is cleared once the pair is seen.
                    case SupportedFileFormatType.EncryptedPQZipFileFormat:
                        if (groupList.Count == 2)
                        {
                            if ((groupList[0].Key == SupportedFileFormatType.PQZipFileFormat) || (groupList[1].Key == SupportedFileFormatType.PQZipFileFormat))
                            {
                                setInvalidFilesToNull = false;
                                valid = true;
                            }
                        }
                        continue;
                    // ValidatePQZFiles looks at the whole map, not at this group. PQNZ therefore
                    // passes only when the map holds exactly PQNZ and PQZ; otherwise this group's
                    // status becomes bad format.
                    case SupportedFileFormatType.PQNZ_FileFormat:
                        var pqnz = ValidatePQZFiles(filesMap);
                        if (pqnz)
                        {
                            setInvalidFilesToNull = false;
                            valid = true;
                        }
                        else
                        {
                            filesMap[group.Key] = new FENROBEXResultStatusPair<List<string>>(group.Value.Response, PQZStatus.PQSERVICE_BAD_FILE_FORMAT);
                        }
                        continue;
                    // PQZip and PQDs leave the switch with break and reach the reset check below.
                    // So do the types handled by default, such as PQZ, CSV, Tibutak and
                    // investigation files.
                    case SupportedFileFormatType.PQZipFileFormat:
                        //ok
                        break;
                    case SupportedFileFormatType.PQDsFileFormat:
                        //ok
                        break;
                    // Other groups are skipped without touching either flag. They are still in the
                    // map here only when removeUnclassifiedFiles is false.
                    case SupportedFileFormatType.Other:
                        //ignore
                        continue;
                    default:
                        break;
                }
                // When this check runs, valid is reset to false after every group that reaches it,
                // so a mixed selection normally ends invalid unless the encrypted/plain PQZip pair
                // or the PQNZ/PQZ pair set the flag.
                if (setInvalidFilesToNull)
                {
                    valid = false;
                }
            }

            // Example: groups {PQNZ, PQZ} end valid and give OK. Groups {PQZip, CSV} end with
            // valid false and give the bad-format status, while filesMap still carries each
            // group's own status for display.
            PQZStatus status = valid ? PQZStatus.OK : PQZStatus.PQSERVICE_BAD_FILE_FORMAT;
            return new UploadFilesObject(filesMap, status, new List<string>(filesAndFoldersToLoad), uploadMethod);
        }

        /// <summary>
        /// Validates the PQZ files.
        /// </summary>
        /// <param name="filesGroupMap">The files group map.</param>
        /// <returns></returns>
        private bool ValidatePQZFiles(Dictionary<SupportedFileFormatType, FENROBEXResultStatusPair<List<string>>> filesGroupMap)
        {
            // True only for exactly the two groups PQNZ and PQZ. Example: {PQNZ, PQZ} gives true;
            // {PQNZ, PQZ, CSV} gives false because the count is 3.
            if (filesGroupMap.Count == 2 && filesGroupMap.ContainsKey(SupportedFileFormatType.PQNZ_FileFormat) && filesGroupMap.ContainsKey(SupportedFileFormatType.PQZFileFormat))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the upload files object with one group.
        /// </summary>
        /// <param name="filesGroupMap">The files group map.</param>
        /// <param name="uploadMethod">The upload method.</param>
        /// <param name="filesAndFoldersToLoad">The files and folders to load.</param>
        /// <returns></returns>
        private UploadFilesObject GetOneGroupOfFilesResult(Dictionary<SupportedFileFormatType, FENROBEXResultStatusPair<List<string>>> filesGroupMap, UploadMethodType uploadMethod, IEnumerable<string> filesAndFoldersToLoad)
        {
            // The status comes from the one group's type. Other, or a PQNZ group without its PQZ
            // partner, gives ignored files. Comtrade depends on its names pairing up. Every other
            // type is OK.
            UploadFilesObject result;
            var group = filesGroupMap.First();
            if (group.Key == SupportedFileFormatType.Other || group.Key == SupportedFileFormatType.PQNZ_FileFormat)
            {
                result = new UploadFilesObject(filesGroupMap, PQZStatus.PQSOTHER_IGNORED_FILES, new List<string>(filesAndFoldersToLoad), uploadMethod);
            }
            else if (group.Key == SupportedFileFormatType.ComtradeFileFormat)
            {
                // An accepted Comtrade group is returned with FolderMonitoring as its upload
                // method, whatever method was passed in; a rejected one keeps the passed method.
                if (ValidateComtradeFiles(group.Value.Response))
                {
                    result = new UploadFilesObject(filesGroupMap, PQZStatus.OK, new List<string>(filesAndFoldersToLoad), UploadMethodType.FolderMonitoring);
                }
                else
                {
                    result = new UploadFilesObject(filesGroupMap, PQZStatus.PQSERVICE_BAD_COMTRADE_FILE_SOURCE, new List<string>(filesAndFoldersToLoad), uploadMethod);
                }

            }
            else
            {
                result = new UploadFilesObject(filesGroupMap, PQZStatus.OK, new List<string>(filesAndFoldersToLoad), uploadMethod);
            }
            return result;
        }

        /// <summary>
        /// Validates the comtrade files.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns></returns>
        private bool ValidateComtradeFiles(List<string> list)
        {
            // The paths are grouped by lower-cased extension, dot included, so a.CFG and a.cfg
            // fall into the same ".cfg" group before the name check.
            var filesInInfos = from f in list
                               select new FileInfo(f);
            var comtradeFilesGrouped = from file in filesInInfos
                                       group file by file.Extension.ToLower();

            bool result = ValidateConsistencyOfComtradeNames(comtradeFilesGrouped);
            return result;
        }

        /// <summary>
        /// Scans the for files and classify.
        /// </summary>
        /// <param name="filesAndFoldersToLoad">The files and folders to load.</param>
        /// <param name="filesGroupMap">The files group.</param>
        /// <param name="includeInvestigationFileFormat"></param>
        /// <param name="uploadMethod"></param>
        private void ScanForFilesAndClassify(IEnumerable<string> filesAndFoldersToLoad, ref Dictionary<SupportedFileFormatType, FENROBEXResultStatusPair<List<string>>> filesGroupMap, bool includeInvestigationFileFormat, UploadMethodType uploadMethod)
        {

            // For FTPGet the entries are classified as given and never looked up on disk. For
            // every other method each path is checked, and a directory is expanded to all files
            // beneath it.
            if (uploadMethod == UploadMethodType.FTPGet)
            {
                //must be folder
                foreach (var file in filesAndFoldersToLoad)
                {
                    ClassifyFile(ref filesGroupMap, file, includeInvestigationFileFormat);
                }
            }
            else
            {
                //multiple selection or single file
                foreach (var path in filesAndFoldersToLoad)
                {
                    // File.GetAttributes throws for a path that does not exist. The exception is
                    // not caught here and reaches the caller of the validation.
                    var attr = File.GetAttributes(path);
                    if (attr.HasFlag(FileAttributes.Directory))
                    {
                        // The pattern *.* with AllDirectories returns files of every extension in
                        // all subfolders; the suffix test happens afterwards in ClassifyFile.
                        foreach (var file in Directory.GetFiles(path, "*.*", SearchOption.AllDirectories))
                        {
                            ClassifyFile(ref filesGroupMap, file, includeInvestigationFileFormat);
                        }
                    }
                    else
                    {
                        ClassifyFile(ref filesGroupMap, path, includeInvestigationFileFormat);
                    }
                }
            }
        }

        /// <summary>
        /// Classifies the file.
        /// </summary>
        /// <param name="filesGroupMap">The files group map.</param>
        /// <param name="file">The file.</param>
        /// <param name="includeInvestigationFileFormat">if set to <c>true</c> [include investigation file format].</param>
        private void ClassifyFile(ref Dictionary<SupportedFileFormatType, FENROBEXResultStatusPair<List<string>>> filesGroupMap, string file, bool includeInvestigationFileFormat)
        {
            // FileInfo.Extension includes the dot and is empty for a name without one. An empty or
            // unregistered extension is classified as Other.
            var fInfo = new FileInfo(file);
            var fileFormatType = TranslateFileSuffixToFileFormatType(fInfo.Extension);
            // Investigation files are dropped entirely, not put into Other, so they neither count
            // as unknown files nor appear in any group.
            if (!includeInvestigationFileFormat && fileFormatType == SupportedFileFormatType.InvestigationFileFormat)
            {
                return;
            }
            FENROBEXResultStatusPair<List<string>> group;
            // The first file of a type creates its group with status OK, and later files of that
            // type are appended. A path given twice, or reached through two overlapping folders,
            // is listed twice.
            if (!filesGroupMap.TryGetValue(fileFormatType, out group))
            {
                group = new FENROBEXResultStatusPair<List<string>>(new List<string>(), PQZStatus.OK);
                filesGroupMap[fileFormatType] = group;
            }
            group.Response.Add(file);
        }

        /// <summary>
        /// Validates the consistency of comtrade names.
        /// </summary>
        /// <param name="groups">The groups.</param>
        /// <returns></returns>
        private bool ValidateConsistencyOfComtradeNames(IEnumerable<IGrouping<string, FileInfo>> groups)
        {
            // Requires exactly two extension groups of equal size whose base names match. Example:
            // a.cfg, b.cfg, a.dat, b.dat give groups of 2 and 2 and the intersection {a, b} of
            // size 2, so the result is true; a.cfg, b.cfg, a.dat, c.dat give {a}, so false.
            var groupsList = new List<IEnumerable<FileInfo>>(groups);
            if (groups == null || groupsList.Count != 2 || groupsList[0].Count() != groupsList[1].Count())
            {
                return false;
            }
            var query1 = from file in groupsList[0]
                         select Path.GetFileNameWithoutExtension(file.Name);
            var query2 = from file in groupsList[1]
                         select Path.GetFileNameWithoutExtension(file.Name);
            // Intersect removes duplicates. If one group holds the same base name twice, for
            // example d1/a.cfg, d2/a.cfg, d1/a.dat, d2/a.dat, query1 counts 2 but the intersection
            // {a} counts 1, and the check fails.
            var intersect = query1.Intersect(query2);
            if (intersect == null || intersect.Count() == 0 || intersect.Count() != query1.Count())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Translates the suffix to file format type.
        /// </summary>
        /// <param name="fileSuffix">The file suffix.</param>
        /// <returns></returns>
        private SupportedFileFormatType TranslateFileSuffixToFileFormatType(string fileSuffix)
        {
            SupportedFileFormatType type;
            // The suffix is lower-cased first, so .PQZ and .pqz map alike. Any suffix not
            // registered in InitFileExtensions becomes Other.
            if (!_supportedFileFormats.TryGetValue(fileSuffix.ToLower(), out type))
            {
                type = SupportedFileFormatType.Other;
            }
            return type;
        }

        /// <summary>
        /// Called when [components update].
        /// </summary>
        /// <param name="args">The <see cref="BaseDataUpdatedEventArgs"/> instance containing the event data.</param>
        private void OnComponentsUpdate(BaseDataUpdatedEventArgs args)
        {
            // The work runs on a thread-pool thread, so the publisher of the data update is not
            // held up by the removal and the events it publishes.
            ThreadPool.QueueUserWorkItem(o =>
            {
                IEnumerable<ComponentFileQueue> cmpsToRemove = null;
                if (args is ServerRemovedEventArgs)
                {
                    var sargs = args as ServerRemovedEventArgs;
                    // For a removed server, every queue carrying that server key is taken. The
                    // lazy Where runs over a copied list, so removing map entries below does not
                    // disturb it, even though it is enumerated again for Count and the loops.
                    cmpsToRemove = new List<ComponentFileQueue>(this._filesToUpload.Values)
                        .Where(c => c.ServerKey.Equals(sargs.ServerKey));
                }
                else if (args is ComponentsDataUpdatedEventArgs)
                {
                    // For a component update, only queues whose IDs appear in RemovedComponents
                    // are taken; IDs without a queue are skipped.
                    var cargs = args as ComponentsDataUpdatedEventArgs;
                    List<ComponentFileQueue> list = new List<ComponentFileQueue>();
                    cmpsToRemove = list;
                    foreach (var removed in cargs.RemovedComponents)
                    {
                        ComponentFileQueue queue;
                        if (this._filesToUpload.TryGetValue(removed, out queue))
                        {
                            list.Add(queue);
                        }
                    }
                }
                // Queues are dropped from the map first. Then each one gets its canceled file list
                // and a Missing component status through FireRemoveComponentEvent.
                if (cmpsToRemove != null && cmpsToRemove.Count() > 0)
                {
                    foreach (var queue in cmpsToRemove)
                    {
                        this._filesToUpload.Remove(queue.ComponentID);
                    }
                    FireRemoveComponentEvent(cmpsToRemove);
                }
            });
        }

        /// <summary>
        /// Fires the remove component event.
        /// </summary>
        /// <param name="cmpsToRemove">The CMPS to remove.</param>
        private void FireRemoveComponentEvent(IEnumerable<ComponentFileQueue> cmpsToRemove)
        {
            // Publishes two events per queue on UploadFileStatusChangedEvent: first the file
            // statuses returned by CancelAll(true), then a ProceesComponentStatus with Missing and
            // the queue's current process progress.
            foreach (var queue in cmpsToRemove)
            {
                //fire canceled
                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(queue.ServerKey, queue.ComponentID, new List<FileUploadDownloadStatus>(queue.CancelAll(true))));
                //fire proces stop
                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new ProceesComponentStatus(queue.ServerKey, queue.ComponentID, queue.ProcessProgress, ComponentTransferFilesStatus.Missing, true));
            }

        }

        /// <summary>
        /// Initializes -life after constructed.
        /// </summary>
        public override void Init()
        {

        }

        /// <summary>
        /// Validates the files and folders and returns cofimation message
        /// </summary>
        /// <param name="filesAndFoldersToLoad">The files and folders to load.</param>
        /// <param name="includeInvestigationFileFormat">if set to <c>true</c> [include investigation file format].</param>
        /// <param name="uploadMethod"></param>
        /// <param name="removeUnclassifiedFiles"></param>
        /// <returns></returns>
        public async Task<UploadFilesObject> ValidateFilesAndFoldersAsync(IEnumerable<string> filesAndFoldersToLoad, bool includeInvestigationFileFormat = false, UploadMethodType uploadMethod = UploadMethodType.FolderMonitoring, bool removeUnclassifiedFiles = true)
        {
            // Runs the same synchronous validation, including any recursive disk scan, on a
            // thread-pool task, so a caller on the UI thread can await it without blocking.
            return await Task.Run(() => { return ValidateFilesAndFolders(filesAndFoldersToLoad, includeInvestigationFileFormat, uploadMethod, removeUnclassifiedFiles); });
        }

        /// <summary>
        /// Updates the process operation handler. Call each 2.5 seconds to scan for process of files
        /// </summary>
        private void UpdateProcessOperationHandler()
        {
            // Groups the queues by server. A server whose key is already in
            // _runningServicesProgressScan is skipped on this tick; otherwise its key is marked
            // before the requests go out. GroupBy reads all queues at the first step, so later
            // removals from _filesToUpload do not break this loop.
            foreach (var item in from queue in this._filesToUpload.Values
                                 group queue by queue.ServerKey)
            {
                if (HasToScanServer(item))
                {
                    _runningServicesProgressScan.Add(item.Key);
                    SendProceesProgressUpdate(item.Key, item);
                }

            }
        }

        /// <summary>
        /// Determines whether has to scan server.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        private bool HasToScanServer(IGrouping<ServerCompositeKey, ComponentFileQueue> item)
        {
            // True when no poll for this server is currently marked in the scan set.
            return !_runningServicesProgressScan.Contains(item.Key);
        }

        /// <summary>
        /// Sends the proceesProgress update.
        /// </summary>
        /// <param name="serverKey"></param>
        /// <param name="componentsToRequest">The components to request.</param>
        private void SendProceesProgressUpdate(ServerCompositeKey serverKey, IEnumerable<ComponentFileQueue> componentsToRequest)
        {
            // Splits one server's queues by component status and handles each status group. Each
            // request sent from here is async void, so this method returns before any answer
            // arrives.
            var groupOfComp = from c in componentsToRequest
                              group c by c.Status;
            foreach (var state in groupOfComp)
            {
                switch (state.Key)
                {
                    // NotStarted queues get a process-files request that also publishes each
                    // component's status.
                    case ComponentTransferFilesStatus.NotStarted:
                        SendUpdateProcessRequest(serverKey, state);
                        break;
                    // DataProcessing queues get a historical progress request. Those that still
                    // have files in processing also get a process-files request without component
                    // notifications, because the historical request publishes the component
                    // status.
                    case ComponentTransferFilesStatus.DataProcessing:
                        SendUpdateHistoricalDataCalculation(serverKey, state);
                        var listFiles = new List<ComponentFileQueue>();
                        foreach (ComponentFileQueue queue in state)
                        {
                            if (queue.HasFilesToProcess)
                            {
                                listFiles.Add(queue);
                            }
                        }
                        if (listFiles.Count > 0)
                        {
                            SendUpdateProcessRequest(serverKey, listFiles, false);
                        }
                        break;
                    // Uploading is handled with the end states here. A queue in any of these
                    // states is dropped from the map once it has no files to process; a Finished
                    // queue that still has some gets both requests again.
                    case ComponentTransferFilesStatus.Uploading:
                    case ComponentTransferFilesStatus.Finished:
                    case ComponentTransferFilesStatus.Error:
                    case ComponentTransferFilesStatus.Canceled:
                    case ComponentTransferFilesStatus.Missing:
                        foreach (var s in state)
                        {
                            if (!s.HasFilesToProcess)
                            {
                                _filesToUpload.Remove(s.ComponentID);
                            }
                            else if (state.Key == ComponentTransferFilesStatus.Finished)
                            {
                                // The historical request is built from the whole Finished group;
                                // its builder skips queues already at 100 overall or fully
                                // canceled.
                                SendUpdateHistoricalDataCalculation(serverKey, state);
                                SendUpdateProcessRequest(serverKey, new List<ComponentFileQueue>() { s }, false);
                            }
                        }
                        // When all of this server's queues share this one status, the scan mark is
                        // cleared here. Otherwise it is cleared only in the finally of a request,
                        // and when no queue has files to process no request is sent. Example:
                        // three queues all in Error give counts 3 and 3, so the mark is cleared.
                        if (componentsToRequest.Count() == state.Count())
                        {
                            _runningServicesProgressScan.Remove(serverKey);
                        }


                        break;
                }
            }

        }

        /// <summary>
        /// Sends the update historical data calculation.
        /// </summary>
        /// <param name="serverKey"></param>
        /// <param name="components">The components.</param>
        private async void SendUpdateHistoricalDataCalculation(ServerCompositeKey serverKey, IGrouping<ComponentTransferFilesStatus, ComponentFileQueue> components)
        {
            // As an async void method, its caller does not wait for it; exceptions from the
            // request or from reading the answer end in the catch below and are logged.
            try
            {
                Dictionary<Guid, ComponentFileQueue> componentsMap = new Dictionary<Guid, ComponentFileQueue>();
                // An unknown server key skips the request, and the finally still clears the scan
                // mark.
                var server = _dataService.GetServer(serverKey);
                if (server != null)
                {
                    var request = BuildHistoricalDataProgressRequest(components, componentsMap, server);
                    // No records means every queue in the group is fully canceled or already at
                    // 100 overall, so nothing is sent.
                    if (request.RecordsCount > 0)
                    {
                        var result = await _communicationService.RequestAsync(request, server.RootServer.URL);
                        if (result.ResponseStatus == PQZStatus.OK)
                        {
                            foreach (var record in result.Response.GetRecords())
                            {
                                ComponentFileQueue queue;
                                // Answers are matched by record ObjectID, which is the component
                                // ID the request was built with. Components no longer in the map,
                                // because they were canceled or removed meanwhile, are ignored.
                                if (_filesToUpload.TryGetValue(record.ObjectID.Value, out queue))
                                {
                                    if (record is ErrorRecord)
                                    {
                                        // An error record only publishes an Error component status
                                        // with NaN progress; the queue's own status and overall
                                        // value are left unchanged.
                                        _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new ProceesComponentStatus(queue.ServerKey, queue.ComponentID, Double.NaN, ComponentTransferFilesStatus.Error, false));
                                    }
                                    else
                                    {
                                        var instRecord = record as InstantConfigurationRecord;
                                        if (instRecord != null)
                                        {
                                            float progress = instRecord.Configuration.GetConfigurationValue<float>(StandardConfigurationEnum.PROCESS_PROGRESS);
                                            bool isRunning = instRecord.Configuration.GetConfigurationValue<bool>(StandardConfigurationEnum.PROCESS_RUNNING);
                                            bool isNeeded = instRecord.Configuration.GetConfigurationValue<bool>(StandardConfigurationEnum.PROCESS_IS_NEEDED);
                                            bool isLastCanceled = instRecord.Configuration.GetConfigurationValue<bool>(StandardConfigurationEnum.PROCESS_WAS_CANCELED);
                                            PQZDateTime processEndTime = instRecord.Configuration.GetConfigurationValue<PQZDateTime>(StandardConfigurationEnum.PROCESS_HISTORICAL_DATA_END_TIME);

                                            // The overall value gives upload the first half and
                                            // server processing the second: overall = 50 +
                                            // progress / 2, rounded to two places. Example:
                                            // progress 40 gives 70 and DataProcessing; progress
                                            // 100 gives 100 and Finished.
                                            if (isRunning && isNeeded)
                                            {
                                                //status process
                                                ComponentTransferFilesStatus componentStatus = (Math.Round(progress, 2) >= 100) ? ComponentTransferFilesStatus.Finished : ComponentTransferFilesStatus.DataProcessing;
                                                queue.OverallProcess = Math.Round(50f + 0.5f * progress, 2);
                                                queue.Status = componentStatus;
                                                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new ProceesComponentStatus(queue.ServerKey, queue.ComponentID, Math.Round(50f + 0.5f * progress, 2), componentStatus, false));
                                            }

                                            else if ((!isNeeded || queue.OverallProcess > 50.5) || (isLastCanceled))
                                            {
                                                //is canceled -> if was canceled --> finish, else we dont need anymore process
                                                ComponentTransferFilesStatus statusf = ComponentTransferFilesStatus.Finished;
                                                queue.OverallProcess = 100;
                                                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new ProceesComponentStatus(queue.ServerKey, queue.ComponentID, 100, statusf, false));
                                                queue.Status = statusf;
                                            }
                                            else if (processEndTime == PQZDateTime.MinValue)
                                            {
                                                ComponentTransferFilesStatus statusf = ComponentTransferFilesStatus.Finished;
                                                queue.OverallProcess = 100;
                                                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new ProceesComponentStatus(queue.ServerKey, queue.ComponentID, 100, statusf, false));
                                                queue.Status = statusf;
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
            finally
            {
                // Clears the in-flight mark so the 2.5 second timer may poll this server again.
                _runningServicesProgressScan.Remove(serverKey);
            }
        }

        /// <summary>
        /// Builds the historical data progress request.
        /// </summary>
        /// <param name="components">The components.</param>
        /// <param name="componentsMap">The components map.</param>
        /// <param name="server">The server.</param>
        /// <returns></returns>
        private static FENROBEXRequest BuildHistoricalDataProgressRequest(IGrouping<ComponentTransferFilesStatus, ComponentFileQueue> components, Dictionary<Guid, ComponentFileQueue> componentsMap, Server server)
        {
            // Adds one GetInstantConfigurationRecord per queue that is not fully canceled and is
            // below 100 overall. Each record asks for the five process parameters read back in
            // SendUpdateHistoricalDataCalculation; PROCESS_PROGRESS is requested explicitly as
            // REAL4, matching the float read there.
            FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);
            foreach (var component in components)
            {
                if (!component.AllIsCanceled && component.OverallProcess < 100)
                {
                    // componentsMap is filled with each queue that was asked about, but the caller
                    // matches the answers through _filesToUpload.
                    componentsMap[component.ComponentID] = component;
                    var record = new GetInstantConfigurationRecord(component.ComponentID, new List<ConfigurationParameterBase>()
                    {
                        new StandardConfiguration(StandardConfigurationEnum.PROCESS_PROGRESS, FENROBEXType.REAL4),
                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PROCESS_RUNNING),
                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PROCESS_IS_NEEDED),
                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PROCESS_WAS_CANCELED),
                        StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.PROCESS_HISTORICAL_DATA_END_TIME)
                    });
                    request.AddRecord(record);
                }
            }
            return request;
        }

        /// <summary>
        /// Sends the update historical data calculation.
        /// </summary>
        /// <param name="serverKey"></param>
        /// <param name="components">The components.</param>
        /// <param name="notifyOnComponent"></param>
        private async void SendUpdateProcessRequest(ServerCompositeKey serverKey, IEnumerable<ComponentFileQueue> components, bool notifyOnComponent = true)
        {

            // filesMap maps component ID to file name to the status objects returned by
            // GetFilesInProcess. The response then updates those objects, and they are what gets
            // published.
            Dictionary<Guid, Dictionary<string, FileUploadDownloadStatus>> filesMap = new Dictionary<Guid, Dictionary<string, FileUploadDownloadStatus>>();
            try
            {
                Server server = this._dataService.GetServer(serverKey);
                // A missing server returns at once; the finally below still clears the scan mark.
                if (server == null)
                {
                    return;
                }
                if (server != null)
                {
                    var request = BuildUpdateProcessFilesRequest(components, filesMap, server);
                    // No queue has a file in processing, so the mark is cleared and no request is
                    // sent.
                    if (request.RecordsCount == 0)
                    {
                        _runningServicesProgressScan.Remove(serverKey);
                        return;
                    }

                    var result = await _communicationService.RequestAsync(request, server.RootServer.URL);
                    // A failed request returns without touching any file status, and the finally
                    // clears the mark so the next tick asks again.
                    if (result.ResponseStatus != PQZStatus.OK)
                    {
                        return;
                    }

                    // Each response record is matched to its queue by ObjectID, the component ID
                    // used when the record was built.
                    for (int i = 0; i < result.Response.RecordsCount; i++)
                    {
                        var rec = result.Response.GetRecord(i);
                        ComponentFileQueue queue = null;
                        if (_filesToUpload.TryGetValue(rec.ObjectID.Value, out queue))
                        {
                            this.UpdateProcessStatusOfComponent(filesMap, rec, queue);
                            // Only the NotStarted branch leaves notifyOnComponent true. The
                            // DataProcessing and Finished branches pass false, since the
                            // historical progress request publishes their component status.
                            if (notifyOnComponent)
                            {
                                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new ProceesComponentStatus(queue.ServerKey, queue.ComponentID, queue.ProcessProgress, queue.Status, false));
                            }
                        }
                    }

                }
            }
            catch (Exception e)
            {
                _logger.Log(e.Message, Category.Exception, Priority.Medium);
            }
            finally
            {
                _runningServicesProgressScan.Remove(serverKey);
            }

        }

        /// <summary>
        /// Updates the status of component.
        /// </summary>
        /// <param name="filesMap">The files map.</param>
        /// <param name="recBase">The rec.</param>
        /// <param name="queue">The queue.</param>
        private void UpdateProcessStatusOfComponent(Dictionary<Guid, Dictionary<string, FileUploadDownloadStatus>> filesMap, FENROBEXRecordBase recBase, ComponentFileQueue queue)
        {
            Dictionary<string, FileUploadDownloadStatus> map;
            // An error record marks every file of that component as Error and publishes the whole
            // map for it.
            if (recBase is ErrorRecord)
            {
                if (filesMap.TryGetValue(recBase.ObjectID.Value, out map))
                {
                    SetErrorState(map);
                }
                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(queue.ServerKey, queue.ComponentID, new List<FileUploadDownloadStatus>(map.Values)));
                return;
            }
            // Any record that is not an ErrorRecord is treated as an OperationResponseRecord.
            OperationResponseRecord response = recBase as OperationResponseRecord;
            bool ommitStateChange = false;
            if (filesMap.TryGetValue(response.ObjectID.Value, out map))
            {
                // An OK response carries UPLOAD_FILES_PROCESSING_INFO as XML, which is parsed into
                // per-file progress entries applied to this component's files. A non-OK response
                // marks all of them Error.
                if (response.Status == PQZStatus.OK)
                {
                    //* the response has the not finished status of the files all files are statused somehow
                    var processParam = response.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.UPLOAD_FILES_PROCESSING_INFO);
                    // An empty info string changes no file, but the current statuses are still
                    // published below.
                    if (!string.IsNullOrEmpty(processParam))
                    {
                        var processFiles = UploadFileProgressUtil.ReadXMLToUploadFileProgress(processParam);
                        foreach (var item in processFiles)
                        {
                            ParseFileProcess(map, item, queue);
                        }
                        if (queue != null)
                        {
                            // UpdateProcessStatuses receives the updated file statuses; the checks
                            // that follow read queue.Status after this call.
                            queue.UpdateProcessStatuses(map.Values);
                        }

                        if (queue != null)
                        {
                            // An Error status publishes both an UploadStatusArgs and an
                            // UploadParseFilesErrorEvent for the component.
                            if (queue.Status == ComponentTransferFilesStatus.Error) //all files have error
                            {
                                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadStatusArgs(queue.ServerKey, queue.ComponentID));
                                _eventAggregator.GetEvent<UploadParseFilesErrorEvent>().Publish(new UploadParseFilesErrorEventArgs(queue.ServerKey, queue.ComponentID));
                            }
                            // A queue not in Error, Canceled, Missing, Uploading or
                            // DataProcessing, for example NotStarted or Finished, moves to
                            // DataProcessing once its process progress reaches 50. From the next
                            // tick on it goes through the historical progress branch.
                            if (queue.Status != ComponentTransferFilesStatus.Error && queue.Status != ComponentTransferFilesStatus.Canceled && queue.Status != ComponentTransferFilesStatus.Missing && queue.Status != ComponentTransferFilesStatus.Uploading && queue.Status != ComponentTransferFilesStatus.DataProcessing && queue.ProcessProgress >= 50.0)
                            {
                                queue.Status = ComponentTransferFilesStatus.DataProcessing;
                            }
                            //there is no reason to send data,because it is already canceled
                            ommitStateChange = queue.AllIsCanceled;
                        }
                    }
                }
                else
                {
                    SetErrorState(map);
                }
            }

            // The file statuses are published for every outcome except when all files of the queue
            // were canceled.
            if (!ommitStateChange)
            {
                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(queue.ServerKey, queue.ComponentID,
                    new List<FileUploadDownloadStatus>(map.Values)));
            }
        }

        /// <summary>
        /// Parses the file process.
        /// </summary>
        /// <param name="map">The map.</param>
        /// <param name="item">The item.</param>
        /// <param name="queue"></param>
        private static void ParseFileProcess(Dictionary<string, FileUploadDownloadStatus> map, UploadDownloadFileProgress item, ComponentFileQueue queue)
        {
            FileUploadDownloadStatus status;
            // Unknown names and files already Canceled are left alone, so a late server report
            // cannot bring a canceled file back.
            if (map.TryGetValue(item.FileName, out status) && status.Status != FileStatus.Canceled)
            {
                switch (item.Status)
                {
                    case FileProcessStatus.NotStarted:
                        status.Status = FileStatus.WaitingToProcessing;
                        break;
                    // All running variants show Processing with the progress rounded to two
                    // places. Reaching 100 marks the file Finished and reports it to the queue
                    // with FinishedProcess. Example: 99.996 rounds to 100.0 and finishes the file.
                    case FileProcessStatus.ParsingRunning:
                    case FileProcessStatus.RunningWithErrors:
                    case FileProcessStatus.Running:
                        status.Status = FileStatus.Processing;
                        status.Progress = Math.Round(item.Progress, 2);
                        if (status.Progress >= 100.0)
                        {
                            status.Status = FileStatus.Finished;
                            queue.FinishedProcess(status);
                        }
                        break;
                    case FileProcessStatus.AlreadyExists:
                        status.Status = FileStatus.AlreadyExist;
                        break;
                    case FileProcessStatus.Error:
                        status.Status = FileStatus.Error;
                        break;
                    case FileProcessStatus.DataCalculation:
                        status.Status = FileStatus.DataCalculation;
                        break;
                    case FileProcessStatus.Malformed:
                        status.Status = FileStatus.MalFormed;
                        break;
                    case FileProcessStatus.RunningWithMalformedInformation:
                        status.Status = FileStatus.RunningWithMalformedInformation;
                        break;
                    case FileProcessStatus.BadEncryptedFormat:
                        status.Status = FileStatus.BadEncrypted;
                        break;
                    // A file the server reports as Missing goes back to New.
                    case FileProcessStatus.Missing:
                        status.Status = FileStatus.New;
                        break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Builds the update process files request.
        /// </summary>
        /// <param name="components">The components.</param>
        /// <param name="filesMap">The files map.</param>
        /// <param name="server">The server.</param>
        /// <returns></returns>
        private static FENROBEXRequest BuildUpdateProcessFilesRequest(IEnumerable<ComponentFileQueue> components, Dictionary<Guid, Dictionary<string, FileUploadDownloadStatus>> filesMap, Server server)
        {
            // For each queue not fully canceled, registers a name-to-status map in filesMap and
            // asks with GetUploadFilesInformation about the names from GetFilesInProcess. A queue
            // with no such files still gets an empty map but no record.
            FENROBEXRequest request = new FENROBEXRequest(System.Guid.NewGuid(), server.SessionID);
            foreach (var component in components)
            {
                if (!component.AllIsCanceled)
                {
                    Dictionary<string, FileUploadDownloadStatus> map = new Dictionary<string, FileUploadDownloadStatus>();

                    filesMap[component.ComponentID] = map;
                    var param = new ConfigurationParameterAndValueContainer();
                    var list = new ListValuesContainer<string>();
                    param.AddParamWithValue(StandardConfigurationEnum.UPLOAD_FILES_PROCESSING_INFO, list);
                    foreach (var upload in component.GetFilesInProcess())
                    {
                        list.Add(upload.FileName);
                        // A repeated file name keeps only the last status object in the map, and
                        // the name appears twice in the list.
                        map[upload.FileName] = upload;
                    }

                    //if there are anz records to ask 
                    if (list.Count > 0)
                    {
                        var record = new OperationRequestRecord(component.ComponentID, OperationType.GetUploadFilesInformation, param);
                        request.AddRecord(record);
                    }
                }
            }
            return request;
        }

        /// <summary>
        /// Sets the error state.
        /// </summary>
        /// <param name="map">The map.</param>
        private static void SetErrorState(Dictionary<string, FileUploadDownloadStatus> map)
        {
            foreach (var item in map.Values)
            {
                item.Status = FileStatus.Error;
            }
        }

        /// <summary>
        /// Uploads the files.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="componentID">The component identifier.</param>
        /// <param name="files">The files.</param>
        public void UploadFiles(ServerCompositeKey key, Guid componentID, UploadFilesObject files)
        {
            // Only a validated set with OK status is uploaded; any other status returns with
            // nothing published.
            if (files.Status != PQZStatus.OK)
            {
                return;
            }

            // The existence test runs only for FolderMonitoring. In that mode a file that has
            // disappeared since validation is dropped without any status.
            var list = PrepareFilesForUploading(key, componentID, files, files.UploadMethod == UploadMethodType.FolderMonitoring);
            var notSupportedList = PrepareNotValidFiles(key, componentID, files);
            try
            {
                // For FTPGet the server fetches the files itself, so they start in DataCalculation
                // instead of waiting for an upload.
                if (files.UploadMethod == UploadMethodType.FTPGet)
                {
                    foreach (var item in list)
                    {
                        item.Status = FileStatus.DataCalculation;
                    }
                }

                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(key, componentID, list));
                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(key, componentID, notSupportedList));

                ComponentFileQueue queue;
                // An existing queue for the component is reused, so new files join it. A new queue
                // is stored in the map only in the branches below.
                if (!_filesToUpload.TryGetValue(componentID, out queue))
                {
                    queue = new ComponentFileQueue(componentID, key);
                }
                // The queue keeps the original selection of files and folders from the validation
                // result.
                queue.FileAndFolders = files.FilesAndFolders;

                // For FTPGet, one ImportFilesAtServerFromFolder request carries the FTP
                // configuration plus all file paths; the files are then recorded in the queue as
                // downloads.
                if (files.UploadMethod == UploadMethodType.FTPGet)
                {
                    var server = _dataService.GetServer(key);
                    FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.SessionID);

                    //prepare the configuration for upload
                    ConfigurationParameterAndValueContainer config = new ConfigurationParameterAndValueContainer(files.FTPConfigurations);

                    config.AddParamWithValue(StandardConfigurationEnum.UPLOAD_FILES_PROCESSING_INFO, new ListValuesContainer<string>(from p in list
                                                                                                                                     select p.FilePath));
                    OperationRequestRecord record = new OperationRequestRecord(componentID, OperationType.ImportFilesAtServerFromFolder, config);
                    request.AddRecord(record);
                    // The answer to this synchronous request is not read; progress for these files
                    // comes from the later polling.
                    _communicationService.Request(request, server.RootServer.URL);

                    queue.EnqueueDownloadRange(list);

                    // The map entry is written under the queue's lock, the same lock the other
                    // branch uses around IsInUpload.
                    lock (queue)
                    {
                        _filesToUpload[queue.ComponentID] = queue;
                    }
                }
                else
                {
                    // Files are enqueued before the lock. When IsInUpload is already set, only the
                    // enqueue happens and no second task is started for this queue.
                    queue.EnqueueRange(list);
                    lock (queue)
                    {
                        if (!queue.IsInUpload)
                        {
                            queue.IsInUpload = true;
                            _filesToUpload[queue.ComponentID] = queue;
                            // The task owns the transfer from here; UploadFilesAsyncImpl clears
                            // IsInUpload when it finishes.
                            Task.Factory.StartNew(() => UploadFilesAsyncImpl(queue));
                        }
                    }
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Called when [upload canceled].
        /// </summary>
        /// <param name="args">The <see cref="CancelUploadAndProcessFilesEventArgs"/> instance containing the event data.</param>
        private void OnUploadCanceled(CancelUploadAndProcessFilesEventArgs args)
        {
            // Cancels every file of the component, removes its queue so polling stops for it, and
            // publishes the canceled files followed by a Canceled component status. A component
            // without a queue is ignored.
            try
            {
                ComponentFileQueue queue;
                List<FileUploadDownloadStatus> list = new List<FileUploadDownloadStatus>();
                if (_filesToUpload.TryGetValue(args.CompID, out queue))
                {
                    list.AddRange(queue.CancelAll(false));

                    _filesToUpload.Remove(queue.ComponentID);
                    _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(args.ServerKey, args.CompID, list));

                    //fire proces stop
                    _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new ProceesComponentStatus(queue.ServerKey, queue.ComponentID, queue.ProcessProgress, ComponentTransferFilesStatus.Canceled, false));
                }
            }
            catch (Exception e)
            {
                _logger.Log(e.Message, Category.Exception, Priority.Medium);
            }
        }

        /// <summary>
        /// Initializes the file extensions.
        /// </summary>
        private void InitFileExtensions()
        {
            // Keys are lower-case and include the dot, matching the lower-cased FileInfo.Extension
            // used for lookup. Both .cfg and .dat map to Comtrade, so they end up in one group and
            // are validated as pairs.
            _supportedFileFormats[PQZ_SUFFIX] = SupportedFileFormatType.PQZFileFormat;
            _supportedFileFormats[PZIP_SUFFIX] = SupportedFileFormatType.PQZipFileFormat;
            _supportedFileFormats[EPZIP_SUFFIX] = SupportedFileFormatType.EncryptedPQZipFileFormat;
            _supportedFileFormats[COMTRADE_CONGIGURATION_SUFFIX] = SupportedFileFormatType.ComtradeFileFormat;
            _supportedFileFormats[COMTRADE_DATA_SUFFIX] = SupportedFileFormatType.ComtradeFileFormat;
            _supportedFileFormats[CSV_SUFFIX] = SupportedFileFormatType.CsvFileFormat;
            _supportedFileFormats[PQD_SUFFIX] = SupportedFileFormatType.PQDsFileFormat;
            _supportedFileFormats[TIBUTAK_SUFFIX] = SupportedFileFormatType.TibutakFileFormat;
            _supportedFileFormats[INVESTIGATION_SUFFIX] = SupportedFileFormatType.InvestigationFileFormat;
            _supportedFileFormats[PQNZ_SUFFIX] = SupportedFileFormatType.PQNZ_FileFormat;
        }



        /// <summary>
        /// Prepares the files for uploading.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="componentID"></param>
        /// <param name="files">The files.</param>
        /// <param name="isFileExistsTestNeeded"></param>
        /// <returns></returns>
        private List<FileUploadDownloadStatus> PrepareFilesForUploading(ServerCompositeKey key, Guid componentID, UploadFilesObject files, bool isFileExistsTestNeeded)
        {
            // The size is read from disk only together with the existence test; otherwise each
            // status is created with size 0.
            List<FileUploadDownloadStatus> status = new List<FileUploadDownloadStatus>();
            foreach (var file in files.ValidFiles)
            {
                if (isFileExistsTestNeeded)
                {
                    if (File.Exists(file))
                    {
                        var f = new FileInfo(file);
                        status.Add(new FileUploadDownloadStatus(key, componentID, file, f.Length));
                    }
                }
                else
                {
                    status.Add(new FileUploadDownloadStatus(key, componentID, file, 0));
                }

            }
            return status;
        }

        /// <summary>
        /// Determines whether [is local server] [the specified server].
        /// </summary>
        /// <param name="server">The server.</param>
        /// <returns></returns>
        private bool IsLocalServer(Server server)
        {
            // A server counts as local when its root URL equals the client's inner server URL as
            // an exact string comparison.
            return server.GetServerCompositeKey().RootURL == FENROBEXClientGlobals.FENROBEXInnerServerURL;
        }

        /// <summary>
        /// Copies the directory.
        /// </summary>
        /// <param name="sourceDirectory">The source.</param>
        /// <param name="targetDirectory">The target.</param>
        private void CopyDirectory(String sourceDirectory, String targetDirectory)
        {
            // Uses the Visual Basic Computer.FileSystem helper, which copies a whole directory
            // tree in one call.
            Computer cp = new Computer();
            cp.FileSystem.CopyDirectory(sourceDirectory, targetDirectory);
        }

        /// <summary>
        /// Moves the directory.
        /// </summary>
        /// <param name="sourceDirectory">The source.</param>
        /// <param name="targetDirectory">The target.</param>
        private void MoveDirectory(String sourceDirectory, String targetDirectory)
        {
            // Uses the same Visual Basic helper to move a whole directory tree in one call.
            Computer cp = new Computer();
            cp.FileSystem.MoveDirectory(sourceDirectory, targetDirectory);
        }

        /// <summary>
        /// Uploads the files async impl.
        /// </summary>
        /// <param name="queue">The queue.</param>
        private void UploadFilesAsyncImpl(ComponentFileQueue queue)
        {
            // Runs on the task started by UploadFiles and chooses the transfer path once from the
            // queue's server. The local branch walks FilesToUpload in one pass and then clears it.
            // The remote branch dequeues one file at a time until HasFilesToUpload turns false.
            var server = _dataService.GetServer(queue.ServerKey);
            // For the local server, files are copied straight into its incoming folder one after
            // another. The loop marks any file whose copy fails as Error, and JustUploadedFilesCount
            // counts only copied files.
            if (IsLocalServer(server))
            {
                #region  local file server
                try
                {
                    // The incoming folder path is asked from the local server once per run. An
                    // empty answer makes every file of this run fail with Error.
                    var remoteFilePath = GetLocalIncommingFolderPath(queue.ComponentID);
                    var tempFolder = this.GetLocalTempFolder(queue.ComponentID);
                    queue.JustUploadedFilesCount = 0;
                    foreach (var fileToUpload in queue.FilesToUpload)
                    {
                        try
                        {
                            if (String.IsNullOrEmpty(remoteFilePath))
                            {
                                fileToUpload.Status = FileStatus.Error;
                                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(queue.ServerKey, queue.ComponentID, new List<FileUploadDownloadStatus>() { fileToUpload }));
                                continue;
                            }
                            fileToUpload.Status = FileStatus.InUpload;
                            _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(queue.ServerKey, queue.ComponentID, new List<FileUploadDownloadStatus>() { fileToUpload }));

                            var target = Path.Combine(remoteFilePath, fileToUpload.FileName);
                            // File.Copy without overwrite throws when a file of that name already
                            // exists in the incoming folder. The catch then marks only this file
                            // Error, and the loop goes on to the next file.
                            File.Copy(fileToUpload.FilePath, target);
                            // The publish after InsertIntoProcessQueue sends the file's status as
                            // it stands afterwards; this branch itself sets neither Uploaded nor a
                            // progress value.
                            queue.InsertIntoProcessQueue(fileToUpload);
                            _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(queue.ServerKey, queue.ComponentID, new List<FileUploadDownloadStatus>() { fileToUpload }));
                            queue.JustUploadedFilesCount++;
                        }
                        catch (Exception e)
                        {
                            UILoggerUtils.LogException(e);
                            fileToUpload.Status = FileStatus.Error;
                            _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(queue.ServerKey, queue.ComponentID, new List<FileUploadDownloadStatus>() { fileToUpload }));
                        }
                    }
                    // ClearUploadFiles runs after the loop whatever each file's outcome, so failed
                    // files are not retried by a later run.
                    queue.ClearUploadFiles();
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e);
                }
                #endregion
            }
            else
            {
                while (queue.HasFilesToUpload)
                {
                    // A null from the dequeue just loops again while the queue still reports files
                    // to upload.
                    var uploadFile = queue.DequeueFilesToUpload();
                    if (uploadFile != null)
                    {
                        // Files canceled before their turn are removed from the canceled list and
                        // skipped without any request.
                        if (IsUploadCanceled(uploadFile, queue))
                        {
                            queue.RemoveFromCanceledFilesList(uploadFile);
                            continue;
                        }
                        // Set before each transfer; the send paths set it back to false once a
                        // response has been handled.
                        queue.WaitingForResponse = true;

                        if (IsLocalServer(server))
                        {
                            CopyFileToLocalServerIncomminFolder(uploadFile, queue);
                        }
                        else
                        {
                            // Each file is passed alone, and its recorded size decides between a
                            // single zip and the chunked transfer.
                            UploadFilesToRemoteServer(new List<FileUploadDownloadStatus>() { uploadFile }, queue, server);
                        }
                    }
                }
            }
            // Cleared outside any lock once the run ends, which lets the next UploadFiles call
            // start a new task for this queue.
            queue.IsInUpload = false;
        }

        /// <summary>
        /// Uploads the files to remote server.
        /// </summary>
        /// <param name="filesToDownload">The files to download.</param>
        /// <param name="queue">The queue.</param>
        /// <param name="server">The server.</param>
        private void UploadFilesToRemoteServer(IEnumerable<FileUploadDownloadStatus> filesToDownload, ComponentFileQueue queue, Server server)
        {
            //if it is just one file
            if (filesToDownload.Count() == 1)
            {
                // Example: a 150 KB file (153,600 bytes) is at most 204,800 bytes and goes as one
                // zip. A 1 MB file (1,048,576 bytes) goes as six chunks: five of 204,800 bytes and
                // one of 24,576.
                var file = filesToDownload.First();
                if (file.Size <= FILE_CHUNK_SIZE) //not a big file
                {
                    SendCompressedFiles(filesToDownload, queue, server);
                }
                else
                {
                    UILoggerUtils.Log("Upload big files", LogLevel.Debug);
                    StartUploadBigFile(file, queue, server);
                }
            }
            else
            {
                //send all other files
                SendCompressedFiles(filesToDownload, queue, server);
            }
        }

        /// <summary>
        /// Starts the upload big file.
        /// </summary>
        /// <param name="fileToDownload">The file to download.</param>
        /// <param name="queue">The queue.</param>
        /// <param name="server">The server.</param>
        private void StartUploadBigFileAsync(FileUploadDownloadStatus fileToDownload, ComponentFileQueue queue, Server server)
        {
            // Same start as StartUploadBigFile, but it hands the stream to the callback-driven
            // UploadBigFileAsync instead of the blocking loop.
            if (IsUploadCanceled(fileToDownload, queue))
            {
                queue.RemoveFromCanceledFilesList(fileToDownload);
                return;
            }
            FileStream fs = null;
            try
            {
                fs = new FileStream(fileToDownload.FilePath, FileMode.Open, FileAccess.Read);
                MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
                // The hash is taken over the whole file before any chunk is read. Position is then
                // set back to 0 so the first chunk starts at offset 0.
                var hash = BitConverter.ToString(provider.ComputeHash(fs));
                fs.Position = 0;
                UploadBigFileAsync(fs, hash, fileToDownload, queue, server);
            }
            catch (Exception e)
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
                fileToDownload.Status = FileStatus.Error;
                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(fileToDownload.ServerID, fileToDownload.ComponentID, new List<FileUploadDownloadStatus>() { fileToDownload }));
                _logger.Log("StartUploadBigFile: " + e.Message, Category.Exception, Priority.Medium);
            }
        }

        /// <summary>
        /// Starts the upload big file.
        /// </summary>
        /// <param name="fileToDownload">The file to download.</param>
        /// <param name="queue">The queue.</param>
        /// <param name="server">The server.</param>
        private void StartUploadBigFile(FileUploadDownloadStatus fileToDownload, ComponentFileQueue queue, Server server)
        {
            // Computes the MD5 of the whole file first. BitConverter formats it as dash-separated
            // hex pairs, and that string travels with every chunk request.
            if (IsUploadCanceled(fileToDownload, queue))
            {
                queue.RemoveFromCanceledFilesList(fileToDownload);
                return;
            }
            FileStream fs = null;
            try
            {
                // The stream opened here is handed to UploadBigFile, which closes or disposes it
                // when it finishes, fails or is canceled. This catch disposes it only when
                // opening, hashing or the call itself throws here.
                fs = new FileStream(fileToDownload.FilePath, FileMode.Open, FileAccess.Read);
                MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
                var hash = BitConverter.ToString(provider.ComputeHash(fs));
                // Rewinding after hashing is required, since ComputeHash leaves the stream at its
                // end and the first chunk read would otherwise return 0 bytes.
                fs.Position = 0;
                UILoggerUtils.Log("Upload service: Start upload file " + fileToDownload.FileName, LogLevel.Debug);
                UploadBigFile(fs, hash, fileToDownload, queue, server);
            }
            catch (Exception e)
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
                fileToDownload.Status = FileStatus.Error;
                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(fileToDownload.ServerID, fileToDownload.ComponentID, new List<FileUploadDownloadStatus>() { fileToDownload }));
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Determines whether [is upload canceled] [the specified file to download].
        /// </summary>
        /// <param name="fileToDownload">The file to download.</param>
        /// <param name="queue">The queue.</param>
        /// <returns>
        ///   <c>true</c> if [is upload canceled] [the specified file to download]; otherwise, <c>false</c>.
        /// </returns>
        private static bool IsUploadCanceled(FileUploadDownloadStatus fileToDownload, ComponentFileQueue queue)
        {
            // A file counts as canceled if its own IsCanceledByUser flag is set or the queue lists
            // it as canceled, so either cancel route stops the transfer.
            return fileToDownload.IsCanceledByUser || queue.IsFileCanceled(fileToDownload);
        }

        /// <summary>
        /// Uploads the big file.
        /// </summary>
        /// <param name="fs">The fs.</param>
        /// <param name="hash">The hash.</param>
        /// <param name="fileToDownload">The file to download.</param>
        /// <param name="queue">The queue.</param>
        /// <param name="server">The server.</param>
        private void UploadBigFileAsync(FileStream fs, string hash, FileUploadDownloadStatus fileToDownload, ComponentFileQueue queue, Server server)
        {
            if (IsUploadCanceled(fileToDownload, queue))
            {
                CancelCurrentUploadAndContinueToNext(fs, queue, fileToDownload, server);
                return;
            }
            // Sends one chunk per call and continues in UploadBigFileCallback. The state array
            // passes stream, file, queue, server, last-piece flag and hash in this order, and the
            // callback unpacks them by index.
            byte[] buffer = new byte[FILE_CHUNK_SIZE];
            try
            {
                var position = fs.Position;
                bool lastPiece = false;
                int bytesCount = fs.Read(buffer, 0, (int)FILE_CHUNK_SIZE);
                // A short read trims the buffer to the bytes actually read. The piece is last only
                // when the stream is also at its end, and the stream is closed at that point.
                if (bytesCount < FILE_CHUNK_SIZE)
                {
                    //last file, resieze array to appropriate syze
                    byte[] dest = new byte[bytesCount];
                    Array.Copy(buffer, dest, bytesCount);
                    buffer = dest;
                    if (fs.Length == fs.Position)
                    {
                        fs.Close();
                        lastPiece = true;
                    }
                }
                ListValuesContainer<byte> list = new ListValuesContainer<byte>(Compressor.CompressBytesToBytes(buffer, CompressionAlgorithm.GZip));


                var operationConfig = new ConfigurationParameterAndValueContainer();
                operationConfig.Add(StandardConfigurationEnum.UPLOAD_FILE_NAME, new FENROBEXValue<string>(fileToDownload.FileName, FENROBEXType.STRING));
                operationConfig.Add(StandardConfigurationEnum.UPLOAD_FILE_OFFSET, new FENROBEXValue<long>(position, FENROBEXType.INT8));
                operationConfig.Add(StandardConfigurationEnum.UPLOAD_FILE_SIZE, new FENROBEXValue<long>(fileToDownload.Size, FENROBEXType.INT8));
                operationConfig.Add(StandardConfigurationEnum.UPLOAD_FILE_MD5_SUM, new FENROBEXValue<string>(hash, FENROBEXType.STRING));
                operationConfig.AddParamWithValue(StandardConfigurationEnum.CHUNK_BUFFER, list);

                var record = new OperationRequestRecord(fileToDownload.ComponentID, OperationType.UploadFileInChunk, operationConfig);

                var request = new FENROBEXRequest();
                request.ID = Guid.NewGuid();
                request.AddRecord(record);
                request.SessionID = server.SessionID;
                object[] arg = new object[] { fs, fileToDownload, queue, server, lastPiece, hash };
                // Cancellation is checked again after building the chunk, so a cancel during the
                // read and compression sends nothing more.
                if (IsUploadCanceled(fileToDownload, queue))
                {
                    CancelCurrentUploadAndContinueToNext(fs, queue, fileToDownload, server);
                    return;
                }
                _communicationService.RequestAsync(request, server.RootServer.URL, UploadBigFileCallback, arg);
            }
            catch (Exception e)
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
                fileToDownload.Status = FileStatus.Error;
                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(fileToDownload.ServerID, fileToDownload.ComponentID, new List<FileUploadDownloadStatus>() { fileToDownload }));
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Uploads the big file.
        /// </summary>
        /// <param name="fs">The fs.</param>
        /// <param name="hash">The hash.</param>
        /// <param name="fileToDownload">The file to download.</param>
        /// <param name="queue">The queue.</param>
        /// <param name="server">The server.</param>
        private void UploadBigFile(FileStream fs, string hash, FileUploadDownloadStatus fileToDownload, ComponentFileQueue queue, Server server)
        {
            if (IsUploadCanceled(fileToDownload, queue))
            {
                CancelCurrentUploadAndContinueToNext(fs, queue, fileToDownload, server);
                return;
            }
            // Blocking chunk loop. Each pass reads up to 204,800 bytes at the current offset,
            // GZip-compresses only those bytes, sends them in an UploadFileInChunk request and
            // waits for the answer before reading on.
            byte[] buffer = new byte[FILE_CHUNK_SIZE];
            try
            {
                bool lastPiece = false;
                while (!lastPiece)
                {
                    // The offset is taken before Read, so it gives where this chunk starts; the
                    // server receives it as UPLOAD_FILE_OFFSET.
                    var position = fs.Position;
                    if (IsUploadCanceled(fileToDownload, queue))
                    {
                        CancelCurrentUploadAndContinueToNext(fs, queue, fileToDownload, server);
                        return;
                    }
                    UILoggerUtils.Log("Upload service: Uploading  file " + fileToDownload.FileName + "Offset: " + fs.Position + "Size " + fileToDownload.Size, LogLevel.Info);

                    int length = fs.Read(buffer, 0, (int)FILE_CHUNK_SIZE);
                    // Example: 500,000 bytes give full chunks at offsets 0 and 204,800, and the
                    // read at 409,600 gets 90,400 bytes, which is the last piece. A file of
                    // exactly 409,600 bytes ends with an empty last chunk, since a full read never
                    // sets lastPiece.
                    if (length < FILE_CHUNK_SIZE)
                    {
                        //last file, resieze array to appropriate syze
                        byte[] dest = new byte[length];
                        Array.Copy(buffer, dest, length);
                        buffer = dest;
                        if (fs.Length == fs.Position)
                        {
                            UILoggerUtils.Log("Upload service:Finishing  uploading  file " + fileToDownload.FileName + "Offset: " + fs.Position + "Size " + fileToDownload.Size, LogLevel.Info);
                            fs.Close();
                            lastPiece = true;
                        }
                    }
                    // Compression runs per chunk, so the server receives separately compressed
                    // pieces, each tagged with its uncompressed start offset.
                    ListValuesContainer<byte> list = new ListValuesContainer<byte>(Compressor.CompressBytesToBytes(buffer, CompressionAlgorithm.GZip));


                    var operationConfig = new ConfigurationParameterAndValueContainer();
                    // The name, start offset, total file size and whole-file MD5 are sent with
                    // every chunk, not only with the first one.
                    operationConfig.Add(StandardConfigurationEnum.UPLOAD_FILE_NAME, new FENROBEXValue<string>(fileToDownload.FileName, FENROBEXType.STRING));
                    operationConfig.Add(StandardConfigurationEnum.UPLOAD_FILE_OFFSET, new FENROBEXValue<long>(position, FENROBEXType.INT8));
                    operationConfig.Add(StandardConfigurationEnum.UPLOAD_FILE_SIZE, new FENROBEXValue<long>(fileToDownload.Size, FENROBEXType.INT8));
                    operationConfig.Add(StandardConfigurationEnum.UPLOAD_FILE_MD5_SUM, new FENROBEXValue<string>(hash, FENROBEXType.STRING));
                    operationConfig.AddParamWithValue(StandardConfigurationEnum.CHUNK_BUFFER, list);

                    var record = new OperationRequestRecord(fileToDownload.ComponentID, OperationType.UploadFileInChunk, operationConfig);

                    var request = new FENROBEXRequest();
                    request.ID = Guid.NewGuid();
                    request.AddRecord(record);
                    request.SessionID = server.SessionID;
                    // This blocking Request keeps the upload task on this file until the server
                    // answers each chunk.
                    var result = _communicationService.Request(request, server.RootServer.URL);
                    // Cancellation is checked again after the blocking request, so a cancel made
                    // during a send stops before the next chunk.
                    if (IsUploadCanceled(fileToDownload, queue))
                    {
                        CancelCurrentUploadAndContinueToNext(fs, queue, fileToDownload, server);
                        return;
                    }
                    // ParseOperationResponse reduces the raw answer to a status. Anything other
                    // than OK marks the file Error, disposes the stream and ends this file's
                    // transfer.
                    if (IfrastructuresUtils.ParseOperationResponse(result).ResponseStatus == PQZStatus.OK)
                    {
                        if (lastPiece)
                        {
                            UILoggerUtils.Log("Upload service:Finish  uploading  file " + fileToDownload.FileName + "Size " + fileToDownload.Size, LogLevel.Info);

                            // Only the acknowledged last chunk sets Uploaded with progress 100,
                            // moves the file to the process queue and clears WaitingForResponse.
                            fileToDownload.Progress = 100;
                            fileToDownload.Status = FileStatus.Uploaded;
                            _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(fileToDownload.ServerID, fileToDownload.ComponentID, new List<FileUploadDownloadStatus>() { fileToDownload }));
                            queue.InsertIntoProcessQueue(fileToDownload);
                            queue.WaitingForResponse = false;
                        }
                        else
                        {
                            // Progress is a whole percent from the offset reached, because the
                            // long multiplication and division truncate before the cast. Example:
                            // 204,800 of 500,000 bytes gives 20,480,000 / 500,000 = 40.96, stored
                            // as 40.0.
                            fileToDownload.Progress = (double)(fs.Position * 100 / fileToDownload.Size);
                            fileToDownload.Status = FileStatus.InUpload;
                            _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(fileToDownload.ServerID, fileToDownload.ComponentID, new List<FileUploadDownloadStatus>() { fileToDownload }));
                        }
                    }
                    else
                    {
                        fileToDownload.Status = FileStatus.Error;
                        _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(fileToDownload.ServerID, fileToDownload.ComponentID, new List<FileUploadDownloadStatus>() { fileToDownload }));
                        fs.Dispose();
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                if (fs != null)
                {
                    fs.Dispose();
                }
                fileToDownload.Status = FileStatus.Error;
                UILoggerUtils.LogException(e);

                // Publishing is wrapped on its own, so a failure while notifying is logged instead
                // of leaving the upload task.
                try
                {
                    _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(fileToDownload.ServerID, fileToDownload.ComponentID, new List<FileUploadDownloadStatus>() { fileToDownload }));
                }
                catch (Exception e1)
                {
                    UILoggerUtils.LogException(e1);
                }
            }
        }

        /// <summary>
        /// Cancels the current upload and continue to next.
        /// </summary>
        /// <param name="fs">The fs.</param>
        /// <param name="queue">The queue.</param>
        /// <param name="fileToUpload">The file to upload.</param>
        /// <param name="server">The server.</param>
        private void CancelCurrentUploadAndContinueToNext(FileStream fs, ComponentFileQueue queue, FileUploadDownloadStatus fileToUpload, Server server)
        {
            try
            {
                // A stream past offset 0 means at least one chunk was read and possibly sent. The
                // server is then sent a CancelUploadFileInChunk for the file name; a stream still
                // at 0 needs no server call.
                bool isServerSideFile = fs.Position > 0;
                fs.Dispose();

                // The file is taken off the queue's canceled list whether or not the server is
                // told, so the same cancel is not handled twice.
                queue.RemoveFromCanceledFilesList(fileToUpload);

                if (isServerSideFile)
                {
                    #region city go home, already canceled
                    ConfigurationParameterAndValueContainer config = new ConfigurationParameterAndValueContainer();
                    config.Add(StandardConfigurationEnum.UPLOAD_FILE_NAME, new FENROBEXValue<string>(fileToUpload.FileName, FENROBEXType.STRING));

                    OperationRequestRecord record = new OperationRequestRecord(fileToUpload.ComponentID, OperationType.CancelUploadFileInChunk, config);

                    FENROBEXRequest request = new FENROBEXRequest();
                    request.ID = Guid.NewGuid();
                    request.AddRecord(record);
                    request.SessionID = server.SessionID;
                    _communicationService.Request(request, server.RootServer.URL);
                    #endregion
                }

                // A Canceled component status is published only when the queue has nothing left to
                // process.
                if (!queue.HasFilesToProcess)
                {
                    _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new ProceesComponentStatus(queue.ServerKey, queue.ComponentID, queue.ProcessProgress, ComponentTransferFilesStatus.Canceled, true));
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        /// <summary>
        /// Uploads the big file callback.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="requestID">The request identifier.</param>
        /// <param name="state">The state.</param>
        /// <param name="status">The status.</param>
        private void UploadBigFileCallback(FENROBEXResponse response, Guid requestID, object state, PQZStatus status)
        {
            try
            {
                // The array is unpacked by index in the order built in UploadBigFileAsync; a
                // different layout would break these casts.
                object[] args = state as object[];
                FileStream fs = args[0] as FileStream;
                FileUploadDownloadStatus fileToDownload = args[1] as FileUploadDownloadStatus;
                var queue = args[2] as ComponentFileQueue;
                var server = args[3] as Server;
                bool lastPiece = (bool)args[4];
                string hash = (string)args[5];
                if (IsUploadCanceled(fileToDownload, queue))
                {
                    CancelCurrentUploadAndContinueToNext(fs, queue, fileToDownload, server);
                    return;
                }
                FENROBEXResultStatusPair<FENROBEXResponse> result = new FENROBEXResultStatusPair<FENROBEXResponse>(response, status);
                // On OK, the last piece finishes the file as in UploadBigFile, and other pieces
                // publish the new percentage. Any other status marks the file Error.
                if (IfrastructuresUtils.ParseOperationResponse(result).ResponseStatus == PQZStatus.OK)
                {
                    if (lastPiece)
                    {
                        fileToDownload.Progress = 100;
                        fileToDownload.Status = FileStatus.Uploaded;
                        _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(fileToDownload.ServerID, fileToDownload.ComponentID, new List<FileUploadDownloadStatus>() { fileToDownload }));
                        queue.InsertIntoProcessQueue(fileToDownload);
                        queue.WaitingForResponse = false;
                    }
                    else
                    {
                        fileToDownload.Progress = (double)(fs.Position * 100 / fileToDownload.Size);
                        fileToDownload.Status = FileStatus.InUpload;
                        _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(fileToDownload.ServerID, fileToDownload.ComponentID, new List<FileUploadDownloadStatus>() { fileToDownload }));
                    }
                }
                else
                {
                    fileToDownload.Status = FileStatus.Error;
                    _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(fileToDownload.ServerID, fileToDownload.ComponentID, new List<FileUploadDownloadStatus>() { fileToDownload }));
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }

        #region old zip send
        /// <summary>
        /// Sends the compressed files.
        /// </summary>
        /// <param name="filesToDownload">The files to download.</param>
        /// <param name="queue">The queue.</param>
        /// <param name="server">The server.</param>
        public void SendCompressedFilesAsyns(IEnumerable<FileUploadDownloadStatus> filesToDownload, ComponentFileQueue queue, Server server)
        {
            // Zips the files the same way as SendCompressedFiles but sends them with RequestAsync.
            // SendCompressedFilesCalllback gets the queue and file list through the state array
            // and sets the final statuses.
            ConfigurationParameterAndValueContainer operationConfig = new ConfigurationParameterAndValueContainer();
            string[] filePaths = new string[filesToDownload.Count()];
            int i = 0;
            foreach (var file in filesToDownload)
            {
                filePaths[i] = file.FilePath;

                i++;
                file.Status = FileStatus.InUpload;
            }

            try
            {
                ListValuesContainer<byte> list = new ListValuesContainer<byte>(FilesCompressor.CompressFilesToZipByteArray(filePaths));
                operationConfig.AddParamWithValue(StandardConfigurationEnum.INPUT_BUFFER, list);

                OperationRequestRecord record = new OperationRequestRecord(queue.ComponentID, OperationType.ImportFilesAtServerFromClientData, operationConfig);
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                request.AddRecord(record);

                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(queue.ServerKey, queue.ComponentID, new List<FileUploadDownloadStatus>(filesToDownload)));

                object[] args = new object[] { queue, filesToDownload };
                _communicationService.RequestAsync(request, server.RootServer.URL, SendCompressedFilesCalllback, args);
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
                foreach (var file in filesToDownload)
                {
                    file.Status = FileStatus.Error;
                }
                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(queue.ServerKey, queue.ComponentID, new List<FileUploadDownloadStatus>(filesToDownload)));
            }
        }
        #endregion

        /// <summary>
        /// Sends the compressed files.
        /// </summary>
        /// <param name="filesToDownload">The files to download.</param>
        /// <param name="queue">The queue.</param>
        /// <param name="server">The server.</param>
        public void SendCompressedFiles(IEnumerable<FileUploadDownloadStatus> filesToDownload, ComponentFileQueue queue, Server server)
        {
            // Marks the files InUpload, zips them into one byte array and sends it as INPUT_BUFFER
            // of an ImportFilesAtServerFromClientData request. The single answer decides all files
            // together.
            ConfigurationParameterAndValueContainer operationConfig = new ConfigurationParameterAndValueContainer();
            // Count() and the loop enumerate filesToDownload separately, so the sequence has to
            // yield the same files both times.
            string[] filePaths = new string[filesToDownload.Count()];
            int i = 0;
            foreach (var file in filesToDownload)
            {
                filePaths[i] = file.FilePath;

                i++;
                file.Status = FileStatus.InUpload;
            }

            try
            {
                ListValuesContainer<byte> list = new ListValuesContainer<byte>(FilesCompressor.CompressFilesToZipByteArray(filePaths));
                operationConfig.AddParamWithValue(StandardConfigurationEnum.INPUT_BUFFER, list);

                OperationRequestRecord record = new OperationRequestRecord(queue.ComponentID, OperationType.ImportFilesAtServerFromClientData, operationConfig);
                FENROBEXRequest request = new FENROBEXRequest(Guid.NewGuid(), server.RootServer.SessionID);

                request.AddRecord(record);

                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(queue.ServerKey, queue.ComponentID, new List<FileUploadDownloadStatus>(filesToDownload)));

                var result = _communicationService.Request(request, server.RootServer.URL);
                try
                {
                    // All files share one outcome: Uploaded or Error, with progress set to 100
                    // either way.
                    bool isDone = IfrastructuresUtils.ParseOperationResponse(result).ResponseStatus == PQZStatus.OK;
                    foreach (var file in filesToDownload)
                    {
                        file.Status = isDone ? FileStatus.Uploaded : FileStatus.Error;
                        file.Progress = 100;
                    }

                    _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(queue.ServerKey, queue.ComponentID, new List<FileUploadDownloadStatus>(filesToDownload)));
                    // Only files marked Uploaded are added to the queue's process queue.
                    foreach (var file in filesToDownload)
                    {
                        if (file.Status == FileStatus.Uploaded)
                        {
                            queue.InsertIntoProcessQueue(file);
                        }
                    }
                    // Cleared even when the server reported failure; only an exception while
                    // handling the answer leaves it set.
                    queue.WaitingForResponse = false;
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e);
                }
            }
            catch (Exception e)
            {
                // Zipping or sending failed, so every file in the batch becomes Error.
                UILoggerUtils.LogException(e);
                foreach (var file in filesToDownload)
                {
                    file.Status = FileStatus.Error;
                }

                try
                {
                    _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(queue.ServerKey, queue.ComponentID, new List<FileUploadDownloadStatus>(filesToDownload)));
                }
                catch (Exception e1)
                {
                    UILoggerUtils.LogException(e1);
                }
            }
        }

        /// <summary>
        /// Sends the compressed files calllback.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="requestID">The request identifier.</param>
        /// <param name="state">The state.</param>
        /// <param name="status">The status.</param>
        private void SendCompressedFilesCalllback(FENROBEXResponse response, Guid requestID, object state, PQZStatus status)
        {
            // args[0] is the queue and args[1] the file list, as packed in
            // SendCompressedFilesAsyns.
            object[] args = state as object[];
            ComponentFileQueue queue = args[0] as ComponentFileQueue;
            IEnumerable<FileUploadDownloadStatus> files = args[1] as IEnumerable<FileUploadDownloadStatus>;
            bool isDone = false;

            FENROBEXResultStatusPair<FENROBEXResponse> result = new FENROBEXResultStatusPair<FENROBEXResponse>(response, status);
            try
            {
                // Same all-or-nothing outcome as the synchronous path: every file becomes Uploaded
                // or Error with progress 100, and only Uploaded files go on to the process queue.
                isDone = IfrastructuresUtils.ParseOperationResponse(result).ResponseStatus == PQZStatus.OK;
                foreach (var file in files)
                {
                    file.Status = isDone ? FileStatus.Uploaded : FileStatus.Error;
                    file.Progress = 100;
                }

                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(queue.ServerKey, queue.ComponentID, new List<FileUploadDownloadStatus>(files)));
                foreach (var file in files)
                {
                    if (file.Status == FileStatus.Uploaded)
                    {
                        queue.InsertIntoProcessQueue(file);
                    }
                }
                queue.WaitingForResponse = false;
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
            }
        }
        /// <summary>
        /// Copies the file to local server incomminFolder
        /// </summary>
        /// <param name="fileToUpload">The file to download.</param>
        /// <param name="queue">The queue.</param>
        private void CopyFileToLocalServerIncomminFolder(FileUploadDownloadStatus fileToUpload, ComponentFileQueue queue)
        {
            // Copies into the component's temp folder first, then moves the file into the incoming
            // folder, so the incoming folder receives it only by a move. Progress shows 95 after
            // the copy and 100 after the move. Cancellation is checked before the copy, after it
            // and before the move.
            try
            {
                if (IsUploadCanceled(fileToUpload, queue))
                {
                    queue.RemoveFromCanceledFilesList(fileToUpload);
                    return;
                }
                fileToUpload.Status = FileStatus.InUpload;
                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(queue.ServerKey, queue.ComponentID, new List<FileUploadDownloadStatus>() { fileToUpload }));
                var tempFolder = this.GetLocalTempFolder(fileToUpload.ComponentID);
                var remoteFilePath = this.GetLocalIncommingFolderPath(fileToUpload.ComponentID);
                // Either folder lookup failing, which shows as an empty string, marks the file
                // Error without any copy.
                if (!String.IsNullOrEmpty(remoteFilePath) && !String.IsNullOrEmpty(tempFolder))
                {
                    var targetTemp = Path.Combine(tempFolder, fileToUpload.FileName);
                    // The temp copy may overwrite an earlier file, but File.Move throws when the
                    // target already exists in the incoming folder; the catch turns that into
                    // Error.
                    File.Copy(fileToUpload.FilePath, targetTemp, true);
                    if (IsUploadCanceled(fileToUpload, queue))
                    {
                        queue.RemoveFromCanceledFilesList(fileToUpload);
                        return;
                    }
                    fileToUpload.Progress = 95; //95%
                    var target = Path.Combine(remoteFilePath, fileToUpload.FileName);
                    _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(queue.ServerKey, queue.ComponentID, new List<FileUploadDownloadStatus>() { fileToUpload }));
                    if (IsUploadCanceled(fileToUpload, queue))
                    {
                        queue.RemoveFromCanceledFilesList(fileToUpload);
                        return;
                    }
                    File.Move(targetTemp, target);
                    fileToUpload.Status = FileStatus.Uploaded;
                    fileToUpload.Progress = 100;
                }
                else
                {
                    fileToUpload.Status = FileStatus.Error;
                }

                if (fileToUpload.Status == FileStatus.Uploaded)
                {
                    queue.InsertIntoProcessQueue(fileToUpload);
                }
            }
            catch (Exception e)
            {
                fileToUpload.Status = FileStatus.Error;
                UILoggerUtils.LogException(e);


            }

            // Reached after success, Error or an exception; the cancel returns above leave the
            // method before this point.
            if (!IsUploadCanceled(fileToUpload, queue))
            {
                _eventAggregator.GetEvent<UploadFileStatusChangedEvent>().Publish(new UploadFileStatusArg(queue.ServerKey, queue.ComponentID, new List<FileUploadDownloadStatus>() { fileToUpload }));
            }
            queue.WaitingForResponse = false;
        }

        /// <summary>
        /// Gets the local temporary folder.
        /// </summary>
        /// <returns></returns>
        string GetLocalTempFolder(Guid componentID)
        {
            // Asks the local server for the component's TEMP_FOLDER_PATH; an empty string stands
            // for a failed lookup.
            return ResolvePath(StandardConfigurationEnum.TEMP_FOLDER_PATH, componentID);
        }

        /// <summary>
        /// Gets the incomming folder path.
        /// </summary>
        /// <returns></returns>
        string GetLocalIncommingFolderPath(Guid componentID)
        {
            // Asks the local server for the component's INCOMING_FOLDER_PATH; callers treat an
            // empty string as failure and mark the file Error.
            return ResolvePath(StandardConfigurationEnum.INCOMING_FOLDER_PATH, componentID);
        }

        /// <summary>
        /// Resolves the path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="componentID"></param>
        /// <returns></returns>
        string ResolvePath(StandardConfigurationEnum path, Guid componentID)
        {
            // Sends one synchronous GetInstantConfigurationRecord for a single string parameter of
            // the component to the local server. A non-OK request or an error record gives an
            // empty string.
            var localServer = _dataService.GetLocalServer();
            FENROBEXRequest request = new FENROBEXRequest();

            localServer.GetServerCompositeKey();

            request.SessionID = localServer.SessionID;
            GetInstantConfigurationRecord record = new GetInstantConfigurationRecord(componentID, new List<ConfigurationParameterBase>() { new StandardConfiguration(path, FENROBEXType.STRING) });
            request.AddRecord(record);
            // Each call is a blocking round trip, so CopyFileToLocalServerIncomminFolder makes two
            // of them per file before copying.
            var result = _communicationService.Request(request, localServer.URL);
            if (result.ResponseStatus != PQZStatus.OK)
            {
                return String.Empty;
            }
            // Only record 0 is read, since the request holds exactly one record.
            FENROBEXRecordBase rec = result.Response.GetRecord(0);
            if (rec is ErrorRecord || rec == null)
            {
                UILoggerUtils.LogError("UploadService.SetIncomingFolderForLocalServer - failed to set incomming folder path");
                return String.Empty;
            }
            // The value is read back with the same enum that was requested, as a string.
            var path1 = (rec as InstantConfigurationRecord).Configuration.GetConfigurationValue<string>(path);
            return path1;
        }
    }
}
