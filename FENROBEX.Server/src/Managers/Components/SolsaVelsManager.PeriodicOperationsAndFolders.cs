/*
 * Runs the periodic work of the component manager and lays out the on-disk folders of servers and
 * components. The remote list refresh, status refresh, event import and backup pruning each start
 * by testing and setting their own flag, so an overlapping call returns at once. The operations
 * that reach remote servers first copy _remoteServersDirectlyConnected under its read lock and
 * then work on that copy. The folder helpers build every path from one naming rule, a prefix plus
 * the guid without hyphens, so creation, lookup and deletion agree. The deletion helpers wrap each
 * cleanup step in its own try block, so one failure doesn't stop the rest.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.Compression;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Service;
using TelroLor;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Components;
using static FENROBEX.Server.DataBase.DBFramework.DataAgents.DataAgent;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Server.Managers.InstantData;
using FENROBEX.Server.Managers.Tasks;

namespace FENROBEX.Server.Managers.Components
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
	public partial class SolsaVelsManager : FENROBEXService
	{
		/// <summary>
		/// Gives each remote component that has no stored last event id a starting id, taken from
		/// its LAST_SYSTEM_ID configuration. A GetRemoteEvent result of -1 is treated as none
		/// stored; components that already have an id are left as they are.
		/// </summary>
		private void UpdateLastEventIDInNewComponents(IEnumerable<FENROBEXRemoteComponent> components)
		{
			foreach (var comp in components)
			{
				var lastEventID = _serverDAL.GetRemoteEvent(comp.CompGuid);
				if (lastEventID == -1)
				{
					lastEventID = comp.GetLastConfiguration<long>(StandardConfigurationEnum.LAST_SYSTEM_ID);
					_serverDAL.InsertRemoteEvent(comp.CompGuid, lastEventID);
				}
			}
		}

		/// <summary>
		/// Refreshes list of remote servers.
		/// </summary>
		private void RefreshRemoteServersListOp()
		{
			// Re-entry guard: if a previous run is still going, this call returns without doing
			// any work. The finally below clears the flag on every exit path.
			if (_doRefreshRemoteServerListNow)
			{
				return;
			}

			_doRefreshRemoteServerListNow = true;

			try
			{
				// Without a database connection there is nothing to refresh. RefreshServerDAL sets
				// _serverDAL to null when the connection can't be opened.
				if (_serverDAL == null)
				{
					_doRefreshRemoteServerListNow = false;
					return;
				}

				List<FENROBEXRemoteServer> remoteServers;
				// Copy the servers under the read lock, so the network calls below run on a
				// snapshot and the lock is already released while they run.
				_remoteServerOfDirectlyConnectedLock.EnterReadLock();
				try
				{
					remoteServers = _remoteServersDirectlyConnected.Values.ToList();
				}
				finally
				{
					_remoteServerOfDirectlyConnectedLock.ExitReadLock();
				}

				// First pass: only running servers are asked to refresh their own server lists. A
				// failure on one server is ignored, so the other servers still refresh.
				Parallel.ForEach(remoteServers, server =>
				{
					try
					{
						if (server.Status == ServerStatus.Running)
						{
							server.RefreshRemoteServersList();
						}
					}
					catch (Exception)
					{

					}
				});

				// Second pass: servers whose start failed or that hit an I/O error are tried again
				// by identifying and then starting them.
				Parallel.ForEach(remoteServers, server =>
				{
					if (server.Status == ServerStatus.StartFailed || server.Status == ServerStatus.IOException)
					{
						try
						{
							server.RequestIdentify();
							server.Start();
						}
						catch (ErrorException er)
						{
							// A certificate policy error on a server with a known URI raises a
							// server certificate error event that names that URI. Any other
							// failure from the retry is dropped.
							if (er.ErrorStatus == PQZStatus.SSLPolicyErrors &&
								!string.IsNullOrEmpty(server.URI))
							{
								var message = "Remote server certificate error - please remove it from secondary servers and add it again \n" +
											  "Remote server: " + server.URI;
								var systemEvent = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid,
																  EventClass.SystemServerEventServerCertificateError,
																  PQZDateTime.UtcNowTelroLor,
																  120,
																  message,
																  "",
																  "",
																  "",
																  EventStatusEnum.New);
								FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
							}
						}
						catch (Exception)
						{

						}
					}

				});
				// Merge the lists the servers just refreshed into _remoteServersOfRemoteServers.
				UpdateRemoteServers();
			}
			finally
			{
				_doRefreshRemoteServerListNow = false;
			}
		}

		/// <summary>
		/// Keeps _remoteServersOfRemoteServers in step with what the directly connected servers
		/// report. Entries whose stored server no longer confirms its own guid are removed, with an
		/// event for each. Then newly reported servers are added.
		/// </summary>
		private void UpdateRemoteServers()
		{
			List<FENROBEXRemoteServer> remoteServers;
			_remoteServerOfDirectlyConnectedLock.EnterReadLock();
			try
			{
				remoteServers = _remoteServersDirectlyConnected.Values.ToList();
			}
			finally
			{
				_remoteServerOfDirectlyConnectedLock.ExitReadLock();
			}

			// A write lock is needed because entries are both removed and added here. The directly
			// connected list was copied and its lock released first, so the two locks are never
			// held together.
			_remoteServersOfRemoteServersLock.EnterWriteLock();
			try
			{
				// The guids to drop are gathered first, because removing from a Dictionary while
				// enumerating it throws.
				var deleteServersGuid = new List<Guid>();
				foreach (var entry in _remoteServersOfRemoteServers)
				{
					if (!entry.Value.IsServerExist(entry.Key))
						deleteServersGuid.Add(entry.Key);
				}

				foreach (var serverGuid in deleteServersGuid)
				{
					_remoteServersOfRemoteServers.Remove(serverGuid);
					var informationMessage = "Remote server was deleted";
					// Each removed server raises an unable-to-connect event under its own guid.
					var systemEvent = new SystemEvent(serverGuid, EventClass.SystemServerEventUnableToConnect, PQZDateTime.UtcNowTelroLor, 30,
																			informationMessage, "", "", "", EventStatusEnum.New);
					FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
				}

				foreach (var remoteServer in remoteServers)
				{
					foreach (var fenrobexRemoteServer in remoteServer.GetAllRemoteServers())
					{
						// Only new guids are added. An existing entry is kept, not replaced, even
						// when another server reports the same guid.
						if (!_remoteServersOfRemoteServers.ContainsKey(fenrobexRemoteServer.ServerGuid))
						{
							_remoteServersOfRemoteServers.Add(fenrobexRemoteServer.ServerGuid, fenrobexRemoteServer);
						}
					}
				}
			}
			finally
			{
				_remoteServersOfRemoteServersLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Asks every directly connected server to update its status in parallel, behind its own
		/// re-entry flag.
		/// </summary>
		private void RefreshRemoteServersStatus()
		{
			if (_doRefreshRemoteServerStatusNow)
			{
				return;
			}

			_doRefreshRemoteServerStatusNow = true;

			try
			{
				if (_serverDAL == null)
				{
					_doRefreshRemoteServerStatusNow = false;
					return;
				}
				List<FENROBEXRemoteServer> remoteServers;
				_remoteServerOfDirectlyConnectedLock.EnterReadLock();
				try
				{
					remoteServers = _remoteServersDirectlyConnected.Values.ToList();
				}
				finally
				{
					_remoteServerOfDirectlyConnectedLock.ExitReadLock();
				}

				// Parallel.ForEach throws an AggregateException if any server's update fails. That
				// is logged as one information message for the whole batch, not one per server.
				try
				{
					Parallel.ForEach(remoteServers, (server) =>
					{
						server.UpdateServerStatus();
					});
				}
				catch
				{
					WriteMessageLog("Failed UpdateServerStatus", EventLogEntryType.Information);
				}
			}
			finally
			{
				_doRefreshRemoteServerStatusNow = false;
			}
		}

		/// <summary>
		/// Pulls new events from every directly connected server in parallel and raises them
		/// locally, behind its own re-entry flag. Exceptions aren't caught here, so they leave
		/// through Parallel.ForEach after the finally has cleared the flag.
		/// </summary>
		private void UpdateRemoteEventsOp()
		{
			if (_doUpdateRemoteEventsNow)
			{
				return;
			}
			try
			{
				_doUpdateRemoteEventsNow = true;

				if (_serverDAL == null)
				{
					_doUpdateRemoteEventsNow = false;
					return;
				}
				List<FENROBEXRemoteServer> remoteServers;
				_remoteServerOfDirectlyConnectedLock.EnterReadLock();
				try
				{
					remoteServers = _remoteServersDirectlyConnected.Values.ToList();
				}
				finally
				{
					_remoteServerOfDirectlyConnectedLock.ExitReadLock();
				}

				// RaiseRemoteEvents runs on several threads at once here, one per server.
				Parallel.ForEach(remoteServers, (server) =>
				{
					var events = server.GetRemoteEvents();
					RaiseRemoteEvents(events);
				});
			}
			finally
			{
				_doUpdateRemoteEventsNow = false;
			}
		}

		/// <summary>
		/// For each container, raises every event, then stores the highest SystemIndex seen as the
		/// last event id, under the ObjectID of the container's last event. For indices 5, 9 and 7
		/// the stored id is 9, so the order of events inside a container doesn't change the result.
		/// </summary>
		private void RaiseRemoteEvents(ICollection<EventsContainer> events)
		{
			foreach (var container in events)
			{
				var newEvents = container.GetAllEvents();
				var compGuid = Guid.Empty;
				var lastID = long.MinValue;
				foreach (var newEvent in newEvents)
				{
					FENROBEXEventManager.Instance.RaiseAndStoreEvent(newEvent);
					compGuid = newEvent.ObjectID;
					lastID = Math.Max(lastID, newEvent.SystemIndex);
				}

				_serverDAL.InsertRemoteEvent(compGuid, lastID);
			}
		}

		/// <summary>
		/// Prunes the backup folder of each started component once the folder grows past its
		/// MAX_BACK_UP_FOLDER_SIZE_IN_MB limit, deleting the oldest files first.
		/// </summary>
		private void CheckBackupDirectoryOp()
		{
			if (_doCheckBackupDirectoryNow)
			{
				return;
			}
			_doCheckBackupDirectoryNow = true;
			try
			{
				var solsaVels = GetPhysicalComponents(false);
				foreach (var comp in solsaVels)
				{
					// A failure on one component ends the pruning of that component only; the
					// other components are still checked.
					try
					{
						var backupDirectorySize = 0UL;
						// A component that isn't started, has no size limit configured or has no
						// existing backup folder is skipped.
						if (comp.CompStatus != ComponentStatus.Started)
						{
							continue;
						}
						if (!comp.TryGetLastConfiguration(StandardConfigurationEnum.MAX_BACK_UP_FOLDER_SIZE_IN_MB, out backupDirectorySize))
						{
							continue;
						}
						var directoryPath = GetBackupFolderPath(comp);
						if (string.IsNullOrEmpty(directoryPath) || !Directory.Exists(directoryPath))
						{
							continue;
						}
						var directory = new DirectoryInfo(directoryPath);
						// Files are sorted newest first, so the last item in the list is always
						// the oldest file that remains.
						var files = directory.GetFiles().OrderByDescending(x => x.LastWriteTime).ToList();
						var sumOfFiles = 0L;
						foreach (var fileInfo in files)
						{
							sumOfFiles += fileInfo.Length;
						}
						var realSizeOfFiles = (ulong)sumOfFiles;
						// The limit is given in MB. For 100 it is 104,857,600 bytes, and the
						// folder is left alone while its total is at or below that.
						var backupDirectorySizeInBytes = backupDirectorySize * 1024UL * 1024UL;
						if (realSizeOfFiles <= backupDirectorySizeInBytes)
						{
							continue;
						}
						// Pruning goes below the limit, down to 80% of it. With a 100 MB limit and
						// 120 MB of files, the oldest files are deleted until the total is at most
						// 83,886,080 bytes.
						var estimateSizeOfFilesInBytes = (ulong)(backupDirectorySizeInBytes * 0.8);
						while (realSizeOfFiles > estimateSizeOfFilesInBytes)
						{
							var oldestFileInfo = files.Last();
							File.Delete(oldestFileInfo.FullName);
							realSizeOfFiles -= (ulong)oldestFileInfo.Length;
							files.Remove(oldestFileInfo);
						}
					}
					catch
					{

					}
				}
			}
			catch
			{

			}
			// The flag is reset after the outer catch, which absorbs every exception, so the next
			// run can start.
			_doCheckBackupDirectoryNow = false;
		}

		/// <summary>
		/// Keeps the database link alive. An existing DAL retries its connection; without one,
		/// _manager is initialized and started again. Both branches on _isServerExists call Init
		/// and Start, and the first branch also clears the flag.
		/// </summary>
		private void RefreshServerDAL()
		{
			try
			{
				if (this.ServerDAL != null)
				{
					this.ServerDAL.TryToOpenConnection();
				}
				else
				{
					if (_isServerExists)
					{
						if (_manager != null)
						{
							_manager.Init();
							_manager.Start();
						}

						_isServerExists = false;
					}
					else
					{
						if (_manager != null)
						{
							_manager.Init();
							_manager.Start();
						}
					}
				}
			}
			catch (Exception e)
			{
				// Only a failed connection is acted on. _serverDAL is cleared, so the periodic
				// operations that test it skip their work. Then _manager is stopped, or the
				// service status is set to Stopped when there is no manager. Other exceptions are
				// ignored.
				if (e is UnableToOpenConnectionException)
				{
					_serverDAL = null;
					if (_manager != null)
					{
						_manager.Stop();
					}
					else
					{
						_serviceStatus = FENROBEXServiceStatusEnum.Stopped;
					}
				}
			}
		}

		/// <summary>
		/// With no white list every component is allowed, so nothing is checked.
		/// </summary>
		private void CheckComponentsAgainstWhiteListOperation()
		{
			if (FENROBEXGlobalConfigurations.Instance.WhiteList == null || FENROBEXGlobalConfigurations.Instance.WhiteList.Count == 0)
				return;
			foreach (var component in _localComponents)
			{
				MoveInOrOutFromBlackList(component.Value);
			}
		}

		/// <summary>
		/// Moves a component into or out of black-list mode by comparing its white-list result with
		/// its stored IS_BLACK_LIST value. isBlackList records whether the setting could be read,
		/// and wasBlackList holds its value.
		/// </summary>
		private void MoveInOrOutFromBlackList(FENROBEXLocalComponent comp)
		{
			var isBlackList = false;
			var wasBlackList = false;
			if (comp.TryGetLastConfiguration(StandardConfigurationEnum.IS_BLACK_LIST, out wasBlackList))
			{
				isBlackList = true;
			}
			if (!CheckIfComponentInWhiteList(comp))
			{
				// A newly rejected component is flagged, its sample rate is set to 1 and user
				// sample-rate configuration is enabled. Then one event is raised on the component
				// and one on the server naming it. A component already flagged raises nothing
				// again.
				if (!wasBlackList)
				{
					comp.SetConfiguration(
						new ConfigurationParameterAndValue(StandardConfigurationEnum.IS_BLACK_LIST, new FENROBEXValue<bool>(true, FENROBEXType.BOOL)),
						PQZDateTime.NowTelroLor);
					comp.SetConfiguration(
						new ConfigurationParameterAndValue(StandardConfigurationEnum.SAMPLE_RATE, new FENROBEXValue<double>(1, FENROBEXType.REAL8)), PQZDateTime.NowTelroLor);
					comp.SetConfiguration(
						new ConfigurationParameterAndValue(StandardConfigurationEnum.ENABLE_SAMPLE_RATE_CONFIGURATION_BY_USER,
															new FENROBEXValue<bool>(true, FENROBEXType.BOOL)), PQZDateTime.NowTelroLor);
					var compNotInWhiteListEvent = new SystemEvent(comp.CompGuid, EventClass.SystemEventComponentNotInWhiteList, PQZDateTime.UtcNowTelroLor, 120);
					var name = string.Empty;
					// The name falls back to the guid when DeviceName is missing or empty.
					if (!comp.TryGetLastConfiguration(StandardConfigurationEnum.DeviceName, out name))
					{
						name = comp.CompGuid.ToString();
					}
					if (string.IsNullOrEmpty(name))
					{
						name = comp.CompGuid.ToString();
					}
					var compNotInWhiteListEventLocal = new SystemEvent(FENROBEXGlobalConfigurations.Instance.ServerGuid,
																	   EventClass.SystemEventLocalComponentNotInWhiteList, PQZDateTime.UtcNowTelroLor, new List<string> { name }, 60);

					FENROBEXEventManager.Instance.RaiseAndStoreEvent(compNotInWhiteListEvent);
					FENROBEXEventManager.Instance.RaiseAndStoreEvent(compNotInWhiteListEventLocal);
				}
			}
			else
			{
				// A component that is allowed again and stored as black-listed gets the flag and
				// user sample-rate configuration cleared. The sample rate set when it entered the
				// black list is not changed back here.
				if (isBlackList && wasBlackList)
				{
					comp.SetConfiguration(
						new ConfigurationParameterAndValue(StandardConfigurationEnum.IS_BLACK_LIST, new FENROBEXValue<bool>(false, FENROBEXType.BOOL)),
						PQZDateTime.NowTelroLor);
					comp.SetConfiguration(
						new ConfigurationParameterAndValue(StandardConfigurationEnum.ENABLE_SAMPLE_RATE_CONFIGURATION_BY_USER,
															new FENROBEXValue<bool>(false, FENROBEXType.BOOL)), PQZDateTime.NowTelroLor);
				}
			}
		}

		/// <summary>
		/// Returns false only when the white list has an entry for the component's unit type, the
		/// component reports a non-empty serial, and the upper-cased serial isn't in that entry's
		/// set. An unlisted unit type, an empty serial or an empty list all pass. For example, a
		/// serial ab12 is looked up as AB12.
		/// </summary>
		public bool CheckIfComponentInWhiteList(FENROBEXLocalComponent comp)
		{
			if (FENROBEXGlobalConfigurations.Instance.WhiteList == null || FENROBEXGlobalConfigurations.Instance.WhiteList.Count == 0)
				return true;
			HashSet<string> validSerialsList;
			if (FENROBEXGlobalConfigurations.Instance.WhiteList.TryGetValue(comp.UnitType, out validSerialsList))
			{
				var compSerial = comp.GetComponentSerial();
				if (string.IsNullOrEmpty(compSerial))
				{
					return true;
				}
				if (!validSerialsList.Contains(compSerial.ToUpper()))
				{
					return false;
				}
			}
			return true;
		}

		private string GetServerDataBaseName(Guid serverGuid)
		{
			// Hyphens are removed and the text is lower-cased invariantly. The guid
			// 12345678-9abc-def0-1234-56789abcdef0 gives Server_123456789abcdef0123456789abcdef0.
			var guidStr = serverGuid.ToString().Replace("-", "").ToLower(System.Globalization.CultureInfo.InvariantCulture);
			return "Server_" + guidStr;
		}

		private string GetComponentDataBaseName(Guid compGuid)
		{
			// Uses the same rule as the server name, with the Comp_ prefix. Every component path
			// below is built from this name.
			var guidStr = compGuid.ToString().Replace("-", "").ToLower(System.Globalization.CultureInfo.InvariantCulture);
			return "Comp_" + guidStr;
		}

		private string GetServerRootFolder(Guid serverGuid)
		{
			var dbName = GetServerDataBaseName(serverGuid);
			return Path.Combine(ServersBaseDirectory, dbName);
		}

		/// <summary>
		/// Creates the server root with its DB, reports and temp subfolders. Each level is checked
		/// first, so calling this again on an existing tree changes nothing.
		/// </summary>
		private void CreateServerFolders(Guid serverGuid)
		{
			var serverDirectory = GetServerRootFolder(serverGuid);

			var serverDBFolder = Path.Combine(serverDirectory, DB_FOLDER);
			var serverReportFolder = Path.Combine(serverDirectory, REPORTS_FOLDER);
			var serverTempFolder = Path.Combine(serverDirectory, TEMP_FOLDER);

			if (!Directory.Exists(ServersBaseDirectory))
			{
				Directory.CreateDirectory(ServersBaseDirectory);
			}
			if (!Directory.Exists(serverDirectory))
			{
				Directory.CreateDirectory(serverDirectory);
			}
			if (!Directory.Exists(serverDBFolder))
			{
				Directory.CreateDirectory(serverDBFolder);
			}

			if (!Directory.Exists(serverReportFolder))
			{
				Directory.CreateDirectory(serverReportFolder);
			}

			if (!Directory.Exists(serverTempFolder))
			{
				Directory.CreateDirectory(serverTempFolder);
			}
		}

		private string GetComponentRootFolder(Guid compGuid)
		{
			var dbName = GetComponentDataBaseName(compGuid);
			return Path.Combine(ComponentsBaseDirectory, dbName);
		}

		/// <summary>
		/// Resolves the database folder without creating it. An empty dbFolder means the default
		/// root, ComponentsBaseDirectory; otherwise the given path is the root. Either way the
		/// result is the root, then the Comp_ name, then DB_FOLDER.
		/// </summary>
		private void GetComponentDBFolder(Guid compGuid, ref string dbFolder)
		{
			var dbName = GetComponentDataBaseName(compGuid);
			if (string.IsNullOrEmpty(dbFolder))
			{
				dbFolder = Path.Combine(ComponentsBaseDirectory, dbName);
			}
			else
			{
				dbFolder = Path.Combine(dbFolder, dbName);
			}

			dbFolder = Path.Combine(dbFolder, DB_FOLDER);
		}

		/// <summary>
		/// Creates a physical component's folder tree and returns through dbFolder the database
		/// folder actually used. An empty dbFolder puts the database inside the component root; a
		/// given path gets the same Comp_ and DB_FOLDER layout beneath it.
		/// </summary>
		private void CreateComponentFolders(Guid compGuid, ref string dbFolder)
		{
			var compDirectory = GetComponentRootFolder(compGuid);
			var compIncomingFolder = Path.Combine(compDirectory, INCOMING_FOLDER);
			var compIncomingFolder2 = Path.Combine(compDirectory, INCOMING2_FOLDER);
			var compBackupFolder = Path.Combine(compDirectory, BACKUP_FOLDER);
			var badFilesFolderPath = Path.Combine(compDirectory, BAD_FILES_FOLDER);
			var tmpPath = Path.Combine(compDirectory, TEMP_FOLDER);
			if (string.IsNullOrEmpty(dbFolder))
			{
				dbFolder = Path.Combine(compDirectory, DB_FOLDER);
			}
			else
			{
				// Only the custom database folder is created inside this try, so access and I/O
				// errors there become ErrorException statuses. Failures while creating the default
				// folders below propagate unchanged.
				try
				{
					var dbName = GetComponentDataBaseName(compGuid);
					dbFolder = Path.Combine(dbFolder, dbName);
					dbFolder = Path.Combine(dbFolder, DB_FOLDER);
					if (!Directory.Exists(dbFolder))
					{
						Directory.CreateDirectory(dbFolder);
					}
				}
				catch (UnauthorizedAccessException)
				{
					throw new ErrorException(PQZStatus.DataBase_UnauthorizedAccess);
				}
				catch (IOException)
				{
					throw new ErrorException(PQZStatus.DataBase_FailedCreateRepository);
				}
			}
			if (!Directory.Exists(ComponentsBaseDirectory))
			{
				Directory.CreateDirectory(ComponentsBaseDirectory);
			}

			if (!Directory.Exists(compDirectory))
			{
				Directory.CreateDirectory(compDirectory);
			}

			if (!Directory.Exists(compIncomingFolder))
			{
				Directory.CreateDirectory(compIncomingFolder);
			}

			if (!Directory.Exists(compIncomingFolder2))
			{
				Directory.CreateDirectory(compIncomingFolder2);
			}

			if (!Directory.Exists(compBackupFolder))
			{
				Directory.CreateDirectory(compBackupFolder);
			}

			if (!Directory.Exists(badFilesFolderPath))
			{
				Directory.CreateDirectory(badFilesFolderPath);
			}

			if (!Directory.Exists(tmpPath))
			{
				Directory.CreateDirectory(tmpPath);
			}

			// For the default layout the database folder is created here. For a custom one it
			// already exists from the step above.
			if (!Directory.Exists(dbFolder))
			{
				Directory.CreateDirectory(dbFolder);
			}
		}

		/// <summary>
		/// Works like CreateComponentFolders but for virtual components: only the root and the
		/// database folder are made, with no incoming, backup, bad files or temp folders.
		/// </summary>
		private void CreateVirtualComponentFolders(Guid compGuid, ref string dbFolder)
		{
			var compDirectory = GetComponentRootFolder(compGuid);

			if (string.IsNullOrEmpty(dbFolder))
			{
				dbFolder = Path.Combine(compDirectory, DB_FOLDER);
			}
			else
			{
				try
				{
					var dbName = GetComponentDataBaseName(compGuid);
					dbFolder = Path.Combine(dbFolder, dbName);
					dbFolder = Path.Combine(dbFolder, DB_FOLDER);
					if (!Directory.Exists(dbFolder))
					{
						Directory.CreateDirectory(dbFolder);
					}
				}
				catch (UnauthorizedAccessException)
				{
					throw new ErrorException(PQZStatus.DataBase_UnauthorizedAccess);
				}
				catch (IOException)
				{
					throw new ErrorException(PQZStatus.DataBase_FailedCreateRepository);
				}
			}

			if (!Directory.Exists(ComponentsBaseDirectory))
			{
				Directory.CreateDirectory(ComponentsBaseDirectory);
			}

			if (!Directory.Exists(compDirectory))
			{
				Directory.CreateDirectory(compDirectory);
			}

			if (!Directory.Exists(dbFolder))
			{
				Directory.CreateDirectory(dbFolder);
			}
		}

		/// <summary>
		/// Adds the folders that only physical components have to a component root, matching what
		/// CreateComponentFolders makes, and leaves the database folder alone.
		/// </summary>
		private void AddFoldersToPhysicalComponentType(Guid compGuid)
		{
			var compDirectory = GetComponentRootFolder(compGuid);
			var compIncomingFolder = Path.Combine(compDirectory, INCOMING_FOLDER);
			var compIncomingFolder2 = Path.Combine(compDirectory, INCOMING2_FOLDER);
			var compBackupFolder = Path.Combine(compDirectory, BACKUP_FOLDER);
			var badFilesFolderPath = Path.Combine(compDirectory, BAD_FILES_FOLDER);
			var tmpPath = Path.Combine(compDirectory, TEMP_FOLDER);

			if (!Directory.Exists(compIncomingFolder))
			{
				Directory.CreateDirectory(compIncomingFolder);
			}

			if (!Directory.Exists(compIncomingFolder2))
			{
				Directory.CreateDirectory(compIncomingFolder2);
			}

			if (!Directory.Exists(compBackupFolder))
			{
				Directory.CreateDirectory(compBackupFolder);
			}

			if (!Directory.Exists(badFilesFolderPath))
			{
				Directory.CreateDirectory(badFilesFolderPath);
			}

			if (!Directory.Exists(tmpPath))
			{
				Directory.CreateDirectory(tmpPath);
			}
		}

		/// <summary>
		/// Removes the server root recursively, including its database, reports and temp folders.
		/// </summary>
		private void DeleteServerFolders(Guid servGuid)
		{
			var serverRootFolder = GetServerRootFolder(servGuid);

			if (Directory.Exists(serverRootFolder))
			{
				Directory.Delete(serverRootFolder, true);
			}
		}

		/// <summary>
		/// Removes only the default component root. A database folder placed under a custom root is
		/// outside this tree and is not deleted.
		/// </summary>
		private void DeleteComponentFolders(Guid compGuid)
		{
			var compRootFolder = GetComponentRootFolder(compGuid);

			if (Directory.Exists(compRootFolder))
			{
				Directory.Delete(compRootFolder, true);
			}
		}

		/// <summary>
		/// Tears a local component down in order: stop real-time parameters, remove it from the
		/// instant data, task and event managers, set stop mode, and close its gateways. Then it
		/// optionally removes the database and folders, then the server record, and finally the
		/// in-memory entry. Each stage catches its own errors so the later stages still run.
		/// </summary>
		private void DeleteLocalComponent(FENROBEXLocalComponent localComponent, bool deleteDB, Guid sessionID)
		{
			var compGuid = localComponent.CompGuid;
			try
			{
				var physicalComponent = localComponent as FENROBEXPhysicalComponent;
				if (physicalComponent != null && physicalComponent.DeviceGateway != null)
				{
					try
					{
						physicalComponent.StopRealTimeParameters();
					}
					catch (Exception e)
					{
						WriteMessageLog(e.Message, EventLogEntryType.Error);
					}
				}
				FENROBEXInstantDataManager.Instance.DeleteComponent(compGuid);
				FENROBEXTaskManager.Instance.DeleteComponent(compGuid);
				FENROBEXEventManager.Instance.DeleteComponent(compGuid);
				localComponent.SetComponentOnStopMode();
				var fenrobexPhysicalComponent = localComponent as FENROBEXPhysicalComponent;
				if (fenrobexPhysicalComponent != null && fenrobexPhysicalComponent.DeviceGateway != null)
				{
					try
					{
						try
						{
							fenrobexPhysicalComponent.DeviceGateway.CloseConnection();
							fenrobexPhysicalComponent.FileFetchGateway?.CloseConnection();
						}
						catch (Exception e)
						{
							WriteMessageLog(e.Message, EventLogEntryType.Error);
						}
					}
					finally
					{
						// The gateways are set to null even when closing failed, so the component
						// keeps no reference to them.
						fenrobexPhysicalComponent.DeviceGateway = null;
						fenrobexPhysicalComponent.FileFetchGateway = null;
					}
				}
			}
			catch (Exception ex)
			{
				WriteMessageLog(ex.Message, EventLogEntryType.Error);
			}

			if (deleteDB)
			{
				try
				{
					// Non-physical components pass an empty folder to DeleteComponent; physical
					// ones pass the path from GetDBFolderPath.
					var dbFolder = string.Empty;
					var comp = localComponent as FENROBEXPhysicalComponent;
					if (comp != null)
					{
						dbFolder = GetDBFolderPath(comp);
					}
					localComponent.DeleteComponent(dbFolder);
				}
				catch
				{

				}

				try
				{
					DeleteComponentFolders(compGuid);
				}
				catch
				{

				}
			}

			try
			{
				_serverDAL.DeleteComponent(localComponent.CompGuid);
			}
			catch
			{

			}

			_localComponentsLock.EnterWriteLock();
			try
			{
				// A guid not found in _localComponents is removed from _needToUpgradeComponents
				// instead.
				if (!_localComponents.Remove(compGuid))
				{
					_needToUpgradeComponents.Remove(compGuid);
				}
			}
			finally
			{
				_localComponentsLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Forgets a component whose database couldn't be reached. It drops the component's instant
		/// data and server record, ignoring a failure in either step, then removes it from
		/// _componentsNoDataBase.
		/// </summary>
		private void DeleteComponentNoDataBase(Guid compID)
		{
			try
			{
				FENROBEXInstantDataManager.Instance.DeleteComponent(compID);
			}
			catch
			{

			}

			try
			{
				_serverDAL.DeleteComponent(compID);
			}
			catch
			{

			}

			_componentsNoDataBase.Remove(compID);
		}

		/// <summary>
		/// The remote server is asked to remove the component, with deleteDB passed on. The local
		/// entry is removed even when that request fails.
		/// </summary>
		private void RemoveRemoteComponent(FENROBEXRemoteComponent remoteComponent, bool deleteDB)
		{
			var compGuid = remoteComponent.CompGuid;
			try
			{
				remoteComponent.RemoteServer.RemoveComponent(compGuid, deleteDB);
			}
			catch
			{

			}

			_remoteComponentsLock.EnterWriteLock();
			try
			{
				_remoteComponents.Remove(compGuid);
			}
			finally
			{
				_remoteComponentsLock.ExitWriteLock();
			}
		}

		/// <summary>
		/// Builds the set of configuration parameters to refresh: the server's tag configuration
		/// plus DeviceName and the time zone offset. Adding an entry the HashSet already holds
		/// leaves it unchanged. Throws when there is no database.
		/// </summary>
		private HashSet<ConfigurationParameterBase> GetConfigurationToRefresh()
		{
			if (_serverDAL == null)
			{
				throw new Exception("Server must have data base.");
			}
			var confs = _serverDAL.GetTagConfiguration();
			confs.Add(StandardConfigurationMapping.Instance[StandardConfigurationEnum.DeviceName]);
			confs.Add(StandardConfigurationMapping.Instance[StandardConfigurationEnum.DEVICE_COMPONENT_TIMEZONEOFFSET]);
			return confs;
		}

		/// <summary>
		/// Sorts stored devices into ones that load and ones whose database needs an upgrade first.
		/// </summary>
		private void GetPhysicalAndVirtualComponentsFromServerDAL(out List<FENROBEXLocalComponent> connectedComponents,
																  out List<FENROBEXLocalComponent> needUpgradeComponents)
		{
			// The stored components are loaded as InitCompDALAndDivideToGroups loads them (it also
			// links virtual components to their members). Those whose database can't be reached
			// now go to _componentsNoDataBase, which the retry loop of InitializeLocalComponents
			// works through.
			List<Guid> notConnectedComponents;
			InitCompDALAndDivideToGroups(_serverDAL.GetPhysicalAndVirtualComponents(), out connectedComponents, out needUpgradeComponents, out notConnectedComponents);
			foreach (var compGuid in notConnectedComponents)
			{
				_componentsNoDataBase.Add(compGuid);
			}
		}
	}
}
