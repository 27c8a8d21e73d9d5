/*
 * Scans physical components for files to fetch and checks whether an upgrade connection can be
 * made. ScanFilesToDownloadOpp walks the component list under a reentrancy flag, skips components
 * outside their schedule, and passes the rest to ScanComponent, which runs the scan through a
 * retry policy read from configuration. ValidateUpgradeConnection resolves host, port, folder and
 * credentials from an operation configuration and tests an FTP or SFTP connection, raising a
 * system event when an SFTP check fails with a message. The static helpers adjust file lists for a
 * custom folder prefix, turn error strings into events, and parse a '$'-delimited listing from a
 * response into folder and file records plus a next index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using FENROBEX.AddOn.HostView;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.File;
using FENROBEX.Data.File.Common;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.FTP;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.Events;
using FENROBEX.Service;
using Polly;
using System.IO;
using System.ComponentModel.Composition;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Events;
using System.DirectoryServices.ActiveDirectory;
using TelroLor;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Common;
using System.Net.Sockets;
using System.Security.Authentication;

namespace FENROBEX.Server.Managers.FileFetcher
{
  public sealed partial class FENROBEXFileFetcherManager : FENROBEXService
  {
    #region Private Methods

    /// <summary>
    /// Runs one pass over the physical components; the _CurrentlyScanning flag makes a call that
    /// arrives while a pass is running return at once.
    /// </summary>
    private void ScanFilesToDownloadOpp()
    {
      if (!_CurrentlyScanning)
      {
        try
        {
          _CurrentlyScanning = true;

          // Each component on this list is checked in turn; a failure on one component does not
          // stop the pass over the others.
          var physicalComponents = SolsaVelsManager.Instance.GetPhysicalComponents(false);
          foreach (var localComponent in physicalComponents)
          {
            try
            {
              // Emergency break and we might be already in shutdown mode as well
              if (_serviceStatus == FENROBEXServiceStatusEnum.Deactivated)
              {
                // Leaving the loop still reaches the finally block, so the scanning flag is
                // cleared.
                break;
              }

              // Check need to scan
              if (IsComponentNeedToScan(localComponent))
              {
                // Check if this component need to scan due time?
                if (!IsComponentInScheduleTime(localComponent))
                {
                  // A component that needs a scan but is outside its schedule window is marked as
                  // not scanning and Scheduling, and no scan starts for it.
                  localComponent.IsComponentScanning = false;
                  localComponent.FileFetcherStatus = FileFetcherStatusEnum.Scheduling;
                  continue;
                }

                ScanComponent(localComponent);
              }
            }
            catch(Exception)
            {
              // Any exception for this component clears its scanning mark so a later pass can pick
              // it up again; the loop then goes on to the next component.
              localComponent.IsComponentScanning = false;
            }
          }
        }
        catch (Exception)
        {
          // Errors outside the per-component handler end the pass quietly; the finally below still
          // runs.
          return;
        }
        finally
        {
          // Always cleared, so the next timer call can start a new pass.
          _CurrentlyScanning = false;
        }
      }
    }

    /// <summary>
    /// Builds the connectivity policy for this component's guid and runs the three-argument
    /// overload through it with top scan order and the FTP fetch type.
    /// </summary>
    private async Task ScanComponent(FENROBEXPhysicalComponent localComponent)
    {
      var connectivityPolicy = 
        RetryPolicyFactory.GetStandardComponentConnectivityPolicyFromConfiguration(localComponent.CompGuid);
      
      await connectivityPolicy.ExecuteAsync(async () => await ScanComponent(localComponent,ScanOrder.TOP,FetchTypeEnum.FTP));
    }

    /// <summary>
    /// Returns the status of a trial connection; it throws ErrorException with
    /// PQZ_E_CONFIGURATION_NOT_VALID when the unit type cannot be found or parsed, or when the type
    /// is neither FTP, FTP_PASSIVE nor SFTP.
    /// </summary>
    internal PQZStatus ValidateUpgradeConnection(ConfigurationParameterAndValueContainer operationConfiguration)
    {

      // defeults
      string UnitName = string.Empty;
      string ComputerName = string.Empty;
      string ContainerID = string.Empty;
      string FtpUsername = string.Empty;
      string FtpPassword = string.Empty;
      string folder = string.Empty;
      string FTPUsername = string.Empty;
      string FTPPassword = string.Empty;
      string UnitType = string.Empty;

      bool fetcherPasive=true;
      bool uncompressed = false;

      // Host, port, username and password each try the primary key first and fall back to the
      // matching _PBParam key when the primary is missing or empty.
      if (!operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.UA_CONFIGURATION_FTPHost, out ComputerName) ||
          String.IsNullOrEmpty(ComputerName))
        operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.UA_CONFIGURATION_FtpHost_PBParam, out ComputerName);

      if (!operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.UA_CONFIGURATION_FTPPort, out ContainerID) ||
          String.IsNullOrEmpty(ContainerID))
        operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.UA_CONFIGURATION_FtpPort_PBParam, out ContainerID);

      operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.UA_CONFIGURATION_FTPDirectory, out folder);

      if (!operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.UA_CONFIGURATION_FTPUsername, out FTPUsername) ||
          String.IsNullOrEmpty(FTPUsername))
        operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.UA_CONFIGURATION_FTPUsername_PBParam, out FTPUsername);

      if (!operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.UA_CONFIGURATION_FTPPassword, out FTPPassword) ||
          String.IsNullOrEmpty(FTPPassword))
        operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.UA_CONFIGURATION_FtpPassword_PBParam, out FTPPassword);

      operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.UA_CONFIGURATION_FetcherConnection_Ftp_Password, out FtpPassword);
      operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.UA_CONFIGURATION_FetcherConnection_Ftp_Username, out FtpUsername);
      operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.UA_CONFIGURATION_UNIT_NAME, out UnitName);
      operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.UA_CONFIGURATION_UNIT_TYPE, out UnitType);

      // The flag falls back to true when the key is absent; the SFTP flag below falls back to
      // false.
      if(!operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.UA_CONFIGURATION_INVERT_FETCH_PASSIVE, out fetcherPasive))
      {
        fetcherPasive = true;
      }

      if(!operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.UA_CONFIGURATION_ENABLE_SFTP_UNCOMPRESSED, out uncompressed))
      {
        uncompressed = false;
      }

      // Validate
      if (String.IsNullOrEmpty(UnitType))
      {
        // An empty unit type can only be resolved through the unit name's default configuration,
        // so both being empty is an error.
        if(String.IsNullOrEmpty(UnitName))
        {
          throw new ErrorException(PQZStatus.PQZ_E_CONFIGURATION_NOT_VALID, "failed to get unit type");
        }

        UnitType = (FENROBEXConfigurationManager.Instance.GetConfigurationDefaultValueOfUnit(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.UA_CONFIGURATION_UNIT_TYPE),UnitName).ConfigurationValue as FENROBEXValue<string>).Value;
      }

      FetchTypeEnum fetchType;
      // The unit type string must match a FetchTypeEnum name, for example "SFTP".
      if (!Enum.TryParse(UnitType, out fetchType))
      {
        throw new ErrorException(PQZStatus.PQZ_E_CONFIGURATION_NOT_VALID, "failed to get fetching type");

      }

      switch (fetchType)
      {
        case FetchTypeEnum.FTP:
        case FetchTypeEnum.FTP_PASSIVE:
          if(!String.IsNullOrEmpty(ContainerID))
            ComputerName = ComputerName + ":" + ContainerID;

          // The _FTPUsername/_PBParam credentials come first; the fetcher-connection username and
          // password are used only when those are empty.
          string loginUser = FTPUsername;
          if (String.IsNullOrEmpty(loginUser))
            loginUser = FtpUsername;

          string loginPassword = FTPPassword;
          if (String.IsNullOrEmpty(loginPassword))
            loginPassword = FtpPassword;

          // The fetch type decides the second-to-last flag: it is true only for FTP_PASSIVE, while
          // fetcherPasive comes from the configuration.
          return FTPClient.ValidateConnection(loginUser, loginPassword, fetcherPasive, FTP_PREFIX + ComputerName, folder, false, fetchType == FetchTypeEnum.FTP_PASSIVE,uncompressed);

        case FetchTypeEnum.SFTP:
          int port;
          // An empty or non-numeric port leaves port at 0, because int.TryParse sets its out value
          // to zero on failure.
          int.TryParse(ContainerID, out port);

          // The SFTP check receives the host without a port suffix, the separate port, and the SSH
          // fingerprints the security manager holds.
          var fingerPrint = FENROBEXSecurityManager.Instance.GetListOfSHHFingerPrints();
          string exception;
          var st = SFTPClient.ValidateConnection(FTPUsername,
                                             FTPPassword,
                                             ComputerName,
                                             port, folder, fingerPrint,out exception, false);
          // A failed SFTP check raises an event only when the client gave a message; the status is
          // returned either way.
          if (st !=PQZStatus.OK
            && !String.IsNullOrEmpty(exception))
          {
            // The host is put in front of the message so the stored event shows which server
            // failed.
            exception = ComputerName + " ex : " + exception;

            var systemEvent = new SystemEvent(
              FENROBEXGlobalConfigurations.Instance.ServerGuid,
              EventClass.UA_SFTP_FINGERPRINT_FAILED,
              PQZDateTime.UtcNowTelroLor,
              new List<string>() { exception },
              120,
              string.Empty,
              GeneratedByEnum.UA_SERVER.ToString(),
              "",
              "",
              EventStatusEnum.None
            );

            FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
          }       
          return st;
         
        default:
          throw new ErrorException(PQZStatus.PQZ_E_CONFIGURATION_NOT_VALID, "Not support fetching type");

      }
    }

    
    private async Task ScanComponent(FENROBEXPhysicalComponent localComponent, ScanOrder scanOrder, FetchTypeEnum type)
    {
      return;
    }



    /// <summary>
    /// Returns the same list when customFolder is null, the list is empty, or the first entry
    /// already contains the prefix; otherwise it returns a new list with every name prefixed, so
    /// "a.pqz" with prefix "custom/" becomes "custom/a.pqz".
    /// </summary>
    private static List<FileRecord> AddCustomFolderPrefixIfNeeded(List<FileRecord> fileList, string customFolder,string customFolderWithSlash)
    {
      if (customFolder == null)
        return fileList;

      if (fileList.Count <= 0)
        return fileList;

      // Only the first entry is checked, so the list is treated as all prefixed or all unprefixed.
      if (fileList.First().FullName.Contains(customFolderWithSlash))
        return fileList;

      var newFileList = new List<FileRecord>();
      foreach (var fileRecord in fileList)
      {
        var fileName = customFolderWithSlash + fileRecord.FullName;
        // Every rebuilt record passes true as the second constructor argument, whatever the source
        // record held.
        newFileList.Add(new FileRecord(fileName, true));
      }
      return newFileList;
    }

    /// <summary>
    /// Returns true only when the prefix is non-null, the list is non-empty and its first entry
    /// contains the prefix.
    /// </summary>
    private static bool IsFilesContainCustom(List<FileRecord> fileList, string customFolderWithSlash)
    {
      if (customFolderWithSlash == null)
      {
        return false;
      }

      if (fileList.Count <= 0)
      {
        return false;
      }

      if (fileList.First().FullName.Contains(customFolderWithSlash))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Raises and stores one event per error string under the component's guid; a null or empty
    /// list raises nothing.
    /// </summary>
    private static void PrintErrors(FENROBEXPhysicalComponent localComponent, List<String> errorList)
    {
      if (errorList != null && errorList.Count > 0)
      {
        foreach (String error in errorList)
        {
          var systemEvent = new SystemEvent(
           localComponent.CompGuid,
           EventClass.UA_ServerFileUploader_EXCEPTION,
           PQZDateTime.UtcNowTelroLor,
           new List<string>() { error },
           120,
           string.Empty,
           "",
           "",
           "",
           EventStatusEnum.None
          );

          FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
        }
      }
    }

    /// <summary>
    /// Builds the lists only from OperationResponse records and throws on a null response or on any
    /// ERROR record; isFinishedScanFolder takes the value from the last OperationResponse record
    /// read.
    /// </summary>
    private static void ParseHTTPResponse(FENROBEXResponse respones, string path,List<string> fileExtensionList ,out List<FileRecord> FolderList, out List<FileRecord> FileList,out bool isFinishedScanFolder,out uint maxIndex)
    {
      if (respones == null)
      {
        throw new Exception("Response NULL in HTTP file fecher request");
      }

      FolderList = new List<FileRecord>();
      FileList = new List<FileRecord>();
      isFinishedScanFolder = true;
      maxIndex = 0;

      foreach (FENROBEXRecordBase record in respones.GetRecords())
      {

        if (record.RecordType == RecordType.OperationResponse)
        {
          OperationResponseRecord opRes = record as OperationResponseRecord;

          string fileAndFolderRes = opRes.OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.UA_CONFIGURATION_FILE_AND_FOLDER_DATA_PBParam);
          isFinishedScanFolder = opRes.OperationConfigurationResult.GetConfigurationValue<bool>(StandardConfigurationEnum.UA_CONFIGURATION_ALL_DIR_LIST_SENT_PBParam);
          // The payload holds '$'-separated entries, each a type letter and a name separated by a
          // space, such as "d logs$r F_1_17.pqz".
          string[] files = fileAndFolderRes.Split(new char[] { '$' });

          foreach (string token in files)
          {
            try
            {
              string[] attributes = token.Split(new char[] { ' ' });
              // Entries with no name part are skipped; for a name that contains spaces, only the
              // part up to the first space is kept.
              if (attributes.Length < 2)
                continue;

              string type = attributes[0];
              string name = attributes[1];

              FileRecord fileRecord; string fullName;

              // Entry names are joined under the requested path, so path "/data" and name "x" give
              // "/data/x".
              fullName = path + "/" + name;

              if (type.Equals("d"))
              {
                fileRecord = new FileRecord(fullName, true);
                FolderList.Add(fileRecord);
              }
              else if (type.Equals("r"))
              {
                // The extension test is run on the upper-cased name, so only upper-case entries in
                // fileExtensionList can match.
                string nameUC = name.ToUpperInvariant();

                // Validate File Type
                bool isValidFile = false;
                foreach (var ext in fileExtensionList)
                {
                  if (nameUC.EndsWith(ext))
                  {
                    isValidFile = true;
                    break;
                  }
                }

                // A file without an accepted extension is skipped before the index step, so its
                // number never affects maxIndex.
                if (isValidFile == false)
                  continue;

                fileRecord = new FileRecord(fullName, false);
                FileList.Add(fileRecord);
              }

              // While the listing is still incomplete, the number after the last underscore is
              // tracked; entries whose type is neither "d" nor "r" also reach this step.
              if (!isFinishedScanFolder)
              {
                uint Index;
                string fileLastName = name.Split(new char[] { '_' }).ToList().Last();
                //get F_*_*_PQZ index without pqz extention 
                if (fileLastName.ToLower().EndsWith("pqz"))
                {
                  // Removing four characters strips ".pqz", so "F_1_17.pqz" gives "17" and
                  // maxIndex becomes at least 17.
                  fileLastName =fileLastName.Remove(fileLastName.Length-4,4);
                }
                // Parts that are not a whole number, such as "log", leave maxIndex as it is.
                if (uint.TryParse(fileLastName, out Index))
                {
                  if (Index > maxIndex)
                    maxIndex = Index;
                }
              }


            }
            catch
            {
            }
          }
        }
        else if (record.RecordType == RecordType.ERROR)
        {
          // The first error record ends parsing with an exception that carries its status.
          ErrorRecord err = record as ErrorRecord;

          throw new Exception("Error Record: " + err.Status.ToString());
        }
      }

      // Index continue from last max index sent
      maxIndex = maxIndex + 1;
    }


    #endregion


  }
}
