/*
 * Handles file-transfer operation requests for a component identified by GUID. It covers chunked
 * uploads into a component's incoming folder or the server temp folder, cancelling a transfer,
 * reporting processing progress for one or several files, and reporting the size of a file
 * attached to an event. Most methods resolve the GUID through SolsaVelsManager and then branch: a
 * FENROBEXPhysicalComponent is handled here, a FENROBEXRemoteComponent gets the request forwarded
 * unchanged to its remote server, and anything else yields an ErrorRecord. Temp-folder uploads
 * arrive as fragments, and the fragment at offset 0 has to come first because it creates the part
 * file that later fragments open. Exceptions inside each try block are turned into
 * OperationResponseRecords that carry a status instead of propagating.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.FileProcess;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Service;

namespace FENROBEX.Server.Managers.Requests
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
  public partial class FENROBEXRequestManager : FENROBEXService
  {
    /// <summary>
    /// Writes one uploaded fragment into a component's incoming folder. A null objectGuid makes
    /// objectGuid.Value throw inside the try, so the caller gets
    /// COMMAND_EXECUTION_FAIL_OTHER_EXCEPTION rather than an exception.
    /// </summary>
    private FENROBEXRecordBase TransferFileToIncoming(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, System.Guid sessionID, Guid? objectGuid)
    {
      FENROBEXRecordBase result;
      try
      {
        //Return an error record if user does not have sufficient permissions
        FENROBEX.Data.Permissions.PermissionLevel permissionLevel;
        // The permission rule applies only when a level is found for this session and component;
        // then any level other than C returns an insufficient-permission ErrorRecord before the
        // component is looked up.
        if (FENROBEXSecurityManager.Instance.TryGetComponentPermissionLevel(sessionID, objectGuid.Value, out permissionLevel))
        {
          String username = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);

          if (permissionLevel != FENROBEX.Data.Permissions.PermissionLevel.C)
          {
            return new ErrorRecord(objectGuid, PQZStatus.EXTERN_ERROR_USER_ACCOUNT_INSUFFICIENT_PERMISSION);
          }
        }

        SolsaVel solsaVel;
        if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out solsaVel))
        {
          FENROBEXPhysicalComponent fenrobexPhysicalComponent = solsaVel as FENROBEXPhysicalComponent;
          if (fenrobexPhysicalComponent != null)
          {
            // Push components must also pass CheckCompatibilityWithPush, which is seeded with true
            // and returns the verdict. A false verdict is reported as COMPONENT_NOT_FOUND, not as
            // a separate status.
            if (fenrobexPhysicalComponent.IsPushComponent())
            {
              bool bIsCompatible = true;
              bIsCompatible = CheckCompatibilityWithPush(operationConfiguration, bIsCompatible);
              if (bIsCompatible == false)
              {
                return new ErrorRecord(objectGuid, PQZStatus.COMPONENT_NOT_FOUND);
              }
            }

            var fileName = operationConfiguration.GetConfigurationValue<String>(StandardConfigurationEnum.STD_FILE_NAME);
            var fileSourceOffsetInBytes = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.FILE_SOURCE_OFFSET);
            var fileFragmentSizeInBytes = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.FILE_FRAGMENT_SIZE);
            var fileChecksum = operationConfiguration.GetConfigurationValue<String>(StandardConfigurationEnum.FILE_CHECKSUM);

            // The fragment arrives as a ListValuesContainer of bytes and is copied into a plain
            // array for the component call.
            byte[] fileContent = operationConfiguration.GetConfigurationValue<ListValuesContainer<byte>>(StandardConfigurationEnum.FILE_FRAGMENT).ToList().ToArray();
            // Storing the fragment and any checksum handling are left to the component; an
            // ErrorException or other exception it throws is mapped by the catch blocks below.
            fenrobexPhysicalComponent.TransferFileToIncomingFolder(fileName, fileContent, fileSourceOffsetInBytes, fileFragmentSizeInBytes, fileChecksum, false, true);

            // The response type is always UPLOAD_FILE, whatever operationType was passed in.
            result = new OperationResponseRecord(new Guid?(objectGuid.Value), OperationType.UPLOAD_FILE, PQZStatus.OK, null);
          }
          else
          {
            if (solsaVel is FENROBEXRemoteComponent)
            {
              FENROBEXRemoteComponent fenrobexRemoteComponent = solsaVel as FENROBEXRemoteComponent;
              // The forwarded record targets the remote component's CompGuid and reuses the
              // caller's configuration as is, so the remote server does the permission and push
              // checks itself.
              OperationRequestRecord operationRequestRecord = new OperationRequestRecord(new Guid?(fenrobexRemoteComponent.CompGuid), operationType, operationConfiguration);
              FENROBEXRequest request = new FENROBEXRequest();
              request.AddRecord(operationRequestRecord);
              FENROBEXResponse response = fenrobexRemoteComponent.RemoteServer.Request(request);
              // Only the first record of the remote response is returned; an exception thrown by
              // Request is still caught below.
              return response.GetRecord(0);
            }
            else
            {
              result = new ErrorRecord(objectGuid, PQZStatus.COMPONENT_NOT_FOUND);
            }
          }

        }
        else
        {
          // A GUID that SolsaVelsManager cannot resolve is reported as MANAGER_NOT_FOUND.
          result = new ErrorRecord(objectGuid, PQZStatus.MANAGER_NOT_FOUND);
        }

      }
      catch (ErrorException error)
      {
        // An ErrorException keeps its own status in the response, so callers see the specific
        // failure rather than the generic one.
        result = new OperationResponseRecord(objectGuid, operationType, error.ErrorStatus, null);
        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + error + ". Error Status : " + error.ErrorStatus.ToString(), System.Diagnostics.EventLogEntryType.Error);
      }
      catch (Exception ex)
      {
        result = new OperationResponseRecord(objectGuid, operationType, PQZStatus.COMMAND_EXECUTION_FAIL_OTHER_EXCEPTION, null);
        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, System.Diagnostics.EventLogEntryType.Error);
      }

      return result;
    }

    /// <summary>
    /// Assembles an upload from fragments in the server temp folder, one fragment per call. Only
    /// the name part of STD_FILE_NAME is used, so any directory the client sends is dropped.
    /// </summary>
    private FENROBEXRecordBase TransferFileToServerTempFolder(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, System.Guid sessionID, Guid? objectGuid)
    {
      FENROBEXRecordBase result;
      try
      {
        if (IsRunningServer(objectGuid))
        {
          var fileName = operationConfiguration.GetConfigurationValue<String>(StandardConfigurationEnum.STD_FILE_NAME);
          var fileOffset = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.FILE_SOURCE_OFFSET);
          // FILE_FRAGMENT_SIZE is read here as the total size of the whole file; completion is
          // detected by comparing against it.
          var fileTotalSize = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.FILE_FRAGMENT_SIZE);
          byte[] fileContent = operationConfiguration.GetConfigurationValue<ListValuesContainer<byte>>(StandardConfigurationEnum.FILE_FRAGMENT).ToList().ToArray();

          //Get the temp folder path.
          var tempFolder = SolsaVelsManager.Instance.GetTempFolderPath();

          //해당 폴더에 UPLOADING 중임을 표시하기 위해 ".Uploading"을 마지막에 붙임.
          FileInfo fileInfo = new FileInfo(fileName);
          var tempFileExtension = fileInfo.Extension;
          // The part-file name swaps the extension for UPLOADING_FORMAT, or appends it when there
          // is none; for example "report.csv" becomes "report" followed by UPLOADING_FORMAT.
          String partFileName = String.IsNullOrEmpty(tempFileExtension) ? fileInfo.Name + UPLOADING_FORMAT : fileInfo.Name.Replace(tempFileExtension, UPLOADING_FORMAT);
          String uploadingFile = Path.Combine(tempFolder, partFileName);

          // Offset 0 starts a fresh upload: any part file left by an earlier attempt is deleted,
          // so its bytes cannot survive into the new file.
          if (fileOffset == 0)
          {
            if (File.Exists(uploadingFile))
            {
              File.Delete(uploadingFile);
            }

            // Close releases the handle from File.Create so the FileStream below can open the
            // file. A fragment with a non-zero offset and no part file fails at the FileStream and
            // is reported as COMMAND_EXECUTION_FAIL_OTHER_EXCEPTION.
            File.Create(uploadingFile).Close();
          }

          // FileShare.Read lets other readers open the part file while the fragment is written.
          using (FileStream fileStream = new FileStream(uploadingFile, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
          {
            // Seeking to the absolute offset means a resent fragment overwrites the same bytes
            // instead of appending a duplicate.
            fileStream.Seek(fileOffset, SeekOrigin.Begin);
            fileStream.Write(fileContent, 0, fileContent.Length);
          }

          //데이터가 모두 올라온 경우. 그러나 actual file size는 파일시스템 블락 단위 (4KB) 만큼씩 증가할 수 있음.
          var bytesReceivedUntilNow = fileOffset + fileContent.Length;
          String uploadedFilePath = "";
          // Completion is counted from offset plus fragment length, not from the file's length on
          // disk. With a total of 10000 and 4096-byte fragments, offsets 0 and 4096 do not match,
          // and the last fragment at 8192 with 1808 bytes gives exactly 10000 and triggers the
          // rename.
          if (bytesReceivedUntilNow == fileTotalSize)
          {
            // Putting the original extension back where UPLOADING_FORMAT was gives the final path;
            // with no extension the suffix is replaced by an empty string and simply removed.
            uploadedFilePath = uploadingFile.Replace(UPLOADING_FORMAT, tempFileExtension);

            var newUploadedFilePath = uploadedFilePath;

            var duplicateIndex = 1;
            // An existing file is never overwritten; the counter is appended after the full name,
            // so "report.csv" becomes "report.csv(1)", then "report.csv(2)".
            while (File.Exists(newUploadedFilePath))
            {

              newUploadedFilePath = uploadedFilePath + "(" + duplicateIndex++.ToString() + ")";
            }

            File.Move(uploadingFile, newUploadedFilePath);
          }

          ConfigurationParameterAndValueContainer parameterContainer = new ConfigurationParameterAndValueContainer();
          // Earlier fragments return an empty STD_FILE_NAME. The last fragment returns
          // uploadedFilePath, the name computed before any "(n)" suffix was added by the loop
          // above.
          parameterContainer.AddParamWithValue(StandardConfigurationEnum.STD_FILE_NAME, uploadedFilePath);          
          // The OK response carries no object GUID, unlike the component-based handlers.
          result = new OperationResponseRecord(null, OperationType.UPLOAD_FILE, PQZStatus.OK, parameterContainer);
        }
        else
        {
          // If IsRunningServer rejects objectGuid, nothing is written and COMPONENT_NOT_FOUND is
          // returned.
          result = new ErrorRecord(objectGuid, PQZStatus.COMPONENT_NOT_FOUND);
        }
      }
      catch (ErrorException error)
      {
        result = new OperationResponseRecord(objectGuid, operationType, error.ErrorStatus, null);
        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + error + ". Error Status : " + error.ErrorStatus.ToString(), System.Diagnostics.EventLogEntryType.Error);
      }
      catch (Exception ex)
      {
        result = new OperationResponseRecord(objectGuid, operationType, PQZStatus.COMMAND_EXECUTION_FAIL_OTHER_EXCEPTION, null);
        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, System.Diagnostics.EventLogEntryType.Error);
      }

      return result;
    }

    /// <summary>
    /// Cancels a named file transfer on a physical component, or forwards the request for a remote
    /// one. Unlike the upload path, no permission level is checked here.
    /// </summary>
    private FENROBEXRecordBase CancelFileTransfer(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
    {
      FENROBEXRecordBase result;
      try
      {
        SolsaVel solsaVel;
        if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out solsaVel))
        {
          FENROBEXPhysicalComponent fenrobexPhysicalComponent = solsaVel as FENROBEXPhysicalComponent;
          if (fenrobexPhysicalComponent != null)
          {
            var fileName = operationConfiguration.GetConfigurationValue<String>(StandardConfigurationEnum.STD_FILE_NAME);
            // The file is identified only by STD_FILE_NAME; what cancelling does to partial data
            // is up to the component.
            fenrobexPhysicalComponent.CancelTransferFile(fileName);
            // The response type is fixed to CANCEL_UPLOAD_FILE regardless of operationType.
            result = new OperationResponseRecord(new Guid?(objectGuid.Value), OperationType.CANCEL_UPLOAD_FILE, PQZStatus.OK, null);
          }
          else
          {
            if (solsaVel is FENROBEXRemoteComponent)
            {
              FENROBEXRemoteComponent fenrobexRemoteComponent = solsaVel as FENROBEXRemoteComponent;
              OperationRequestRecord operationRequestRecord = new OperationRequestRecord(new Guid?(fenrobexRemoteComponent.CompGuid), operationType, operationConfiguration);
              FENROBEXRequest request = new FENROBEXRequest();
              request.AddRecord(operationRequestRecord);
              FENROBEXResponse response = fenrobexRemoteComponent.RemoteServer.Request(request);
              // The first record from the remote server is returned as is.
              return response.GetRecord(0);
            }
            else
            {
              result = new ErrorRecord(objectGuid, PQZStatus.COMPONENT_NOT_FOUND);
            }
          }
        }
        else
        {
          result = new ErrorRecord(objectGuid, PQZStatus.MANAGER_NOT_FOUND);
        }

      }
      catch (ErrorException error)
      {
        result = new OperationResponseRecord(objectGuid, operationType, error.ErrorStatus, null);
        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + error + ". Error Status : " + error.ErrorStatus.ToString(), System.Diagnostics.EventLogEntryType.Error);
      }
      catch (Exception ex)
      {
        result = new OperationResponseRecord(objectGuid, operationType, PQZStatus.COMMAND_EXECUTION_FAIL_OTHER_EXCEPTION, null);
        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, System.Diagnostics.EventLogEntryType.Error);
      }

      return result;
    }

    /// <summary>
    /// Reports progress for a single file on a physical component as a float under
    /// STD_FILE_PROGRESS. Remote components get the request forwarded.
    /// </summary>
    private FENROBEXRecordBase GetUploadedFileProcessingStatus(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
    {
      FENROBEXRecordBase result;
      try
      {
        SolsaVel solsaVel;
        if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out solsaVel))
        {
          FENROBEXPhysicalComponent fenrobexPhysicalComponent = solsaVel as FENROBEXPhysicalComponent;
          if (fenrobexPhysicalComponent != null)
          {
            var fileName = operationConfiguration.GetConfigurationValue<String>(StandardConfigurationEnum.STD_FILE_NAME);
            FileProgress fileProgress;
            // A file still being tracked reports its live progress from FileProgress.
            bool contains = fenrobexPhysicalComponent.TryGetFileProgress(fileName, out fileProgress);
            float uploadedRatio = 0;
            if (contains == true)
            {
              uploadedRatio = (float)fileProgress.GetFileProgress();
            }
            else
            {
              // A file no longer tracked is asked about separately: processed files report 100.
              // Anything else, such as an unknown name or one not yet started, keeps the initial
              // 0.
              bool isFileProcessed = fenrobexPhysicalComponent.IsFileProcessed(fileName);
              if (isFileProcessed == true)
              {
                uploadedRatio = 100;
              }
            }

            ConfigurationParameterAndValueContainer parameterContainer = new ConfigurationParameterAndValueContainer();
            parameterContainer.AddParamWithValue(StandardConfigurationEnum.STD_FILE_PROGRESS, uploadedRatio);
            // The response type is always GET_UPLOAD_FILE_PROCESSING_STATUS.
            result = new OperationResponseRecord(new Guid?(objectGuid.Value), OperationType.GET_UPLOAD_FILE_PROCESSING_STATUS, PQZStatus.OK, parameterContainer);
          }
          else
          {
            if (solsaVel is FENROBEXRemoteComponent)
            {
              FENROBEXRemoteComponent fenrobexRemoteComponent = solsaVel as FENROBEXRemoteComponent;
              OperationRequestRecord operationRequestRecord = new OperationRequestRecord(new Guid?(fenrobexRemoteComponent.CompGuid), operationType, operationConfiguration);
              FENROBEXRequest request = new FENROBEXRequest();
              request.AddRecord(operationRequestRecord);
              FENROBEXResponse response = fenrobexRemoteComponent.RemoteServer.Request(request);
              return response.GetRecord(0);
            }
            else
            {
              result = new ErrorRecord(objectGuid, PQZStatus.COMPONENT_NOT_FOUND);
            }
          }
        }
        else
        {
          result = new ErrorRecord(objectGuid, PQZStatus.MANAGER_NOT_FOUND);
        }

      }
      catch (ErrorException error)
      {
        result = new OperationResponseRecord(objectGuid, operationType, error.ErrorStatus, null);
        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + error + ". Error Status : " + error.ErrorStatus.ToString(), System.Diagnostics.EventLogEntryType.Error);
      }
      catch (Exception ex)
      {
        result = new OperationResponseRecord(objectGuid, operationType, PQZStatus.COMMAND_EXECUTION_FAIL_OTHER_EXCEPTION, null);
        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, System.Diagnostics.EventLogEntryType.Error);
      }

      return result;
    }

    /// <summary>
    /// Reports progress for a list of files in a single response. The list comes from
    /// FILE_SOURCE_LIST rather than STD_FILE_NAME.
    /// </summary>
    private FENROBEXRecordBase GetUploadedFilesProcessingStatus(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
    {
      FENROBEXRecordBase result;
      try
      {
        SolsaVel solsaVel;
        if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out solsaVel))
        {
          FENROBEXPhysicalComponent fenrobexPhysicalComponent = solsaVel as FENROBEXPhysicalComponent;
          if (fenrobexPhysicalComponent != null)
          {
            var fileNames = operationConfiguration.GetConfigurationValue<ListValuesContainer<String>>(StandardConfigurationEnum.FILE_SOURCE_LIST);
            // The component's progress results are serialised to an XML string, so
            // STD_FILE_PROGRESS holds text here rather than the float used by the single-file
            // handler.
            var fileProgresXMLxml = UploadFileProgressUtil.WrtiteUploadFileProgressToXML(fenrobexPhysicalComponent.GetFilesProgress(fileNames.ToList()), false);

            ConfigurationParameterAndValueContainer parameterContainer = new ConfigurationParameterAndValueContainer();
            parameterContainer.AddParamWithValue(StandardConfigurationEnum.STD_FILE_PROGRESS, fileProgresXMLxml);
            // It uses the same GET_UPLOAD_FILE_PROCESSING_STATUS response type as the single-file
            // handler, so callers tell the two apart by the value type under STD_FILE_PROGRESS.
            result = new OperationResponseRecord(new Guid?(objectGuid.Value), OperationType.GET_UPLOAD_FILE_PROCESSING_STATUS, PQZStatus.OK, parameterContainer);
          }
          else
          {
            if (solsaVel is FENROBEXRemoteComponent)
            {
              FENROBEXRemoteComponent fenrobexRemoteComponent = solsaVel as FENROBEXRemoteComponent;
              OperationRequestRecord operationRequestRecord = new OperationRequestRecord(new Guid?(fenrobexRemoteComponent.CompGuid), operationType, operationConfiguration);
              FENROBEXRequest request = new FENROBEXRequest();
              request.AddRecord(operationRequestRecord);
              FENROBEXResponse response = fenrobexRemoteComponent.RemoteServer.Request(request);
              return response.GetRecord(0);
            }
            else
            {
              result = new ErrorRecord(objectGuid, PQZStatus.COMPONENT_NOT_FOUND);
            }
          }
        }
        else
        {
          result = new ErrorRecord(objectGuid, PQZStatus.MANAGER_NOT_FOUND);
        }

      }
      catch (ErrorException error)
      {
        result = new OperationResponseRecord(objectGuid, operationType, error.ErrorStatus, null);
        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + error + ". Error Status : " + error.ErrorStatus.ToString(), System.Diagnostics.EventLogEntryType.Error);
      }
      catch (Exception ex)
      {
        result = new OperationResponseRecord(objectGuid, operationType, PQZStatus.COMMAND_EXECUTION_FAIL_OTHER_EXCEPTION, null);
        WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, System.Diagnostics.EventLogEntryType.Error);
      }

      return result;
    }

    /// <summary>
    /// Returns the byte size of a file attached to an event. The component lookup and
    /// objectGuid.Value sit outside the try, so a null GUID or a lookup failure propagates to the
    /// caller instead of becoming a status.
    /// </summary>
    private FENROBEXRecordBase GetFileSizeFromEvent(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
    {
      FENROBEXRecordBase result;
      SolsaVel solsaVel;
      if (SolsaVelsManager.Instance.TryGetComponent(objectGuid.Value, true, true, out solsaVel))
      {
        if (solsaVel is FENROBEXPhysicalComponent)
        {
          FENROBEXPhysicalComponent fenrobexPhysicalComponent = solsaVel as FENROBEXPhysicalComponent;
          ConfigurationParameterAndValueContainer parameterContainer = new ConfigurationParameterAndValueContainer();

          try
          {
            var eventFilePath = operationConfiguration.GetConfigurationValue<String>(StandardConfigurationEnum.STD_FILE_NAME);
            var eventId = operationConfiguration.GetConfigurationValue<uint>(StandardConfigurationEnum.EVENT_ID);
            EventBase eventBase = fenrobexPhysicalComponent.GetPqEventByID(eventId);
            // Three conditions must all hold: the event ID resolves, the event's Attachments list
            // contains this exact path, and the file exists. Any miss returns
            // CHECK_FILE_SIZE_FAIL_NOT_EXSIT_ATTACHED_FILE, so paths not listed on the event are
            // never measured.
            if (eventBase == null || !eventBase.Attachments.Contains(eventFilePath) || !File.Exists(eventFilePath))
            {
              result = new OperationResponseRecord(objectGuid, operationType,
                        PQZStatus.CHECK_FILE_SIZE_FAIL_NOT_EXSIT_ATTACHED_FILE,
                        null);
              return result;
            }

            FileInfo fileInfo = new FileInfo(eventFilePath);

            // FileInfo.Length, a long byte count, is returned under FILE_FRAGMENT_SIZE, the same
            // key the upload handlers read as a size.
            parameterContainer.AddParamWithValue(StandardConfigurationEnum.FILE_FRAGMENT_SIZE, fileInfo.Length);

            result = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, parameterContainer);
          }
          catch (UnauthorizedAccessException)
          {
            //No permission for requested file.
            result = new OperationResponseRecord(objectGuid, operationType, PQZStatus.EXTERN_ERROR_USER_ACCOUNT_INSUFFICIENT_PERMISSION, parameterContainer);
          }
          catch (IOException)
          {
            // The access-denied and I/O cases return their own statuses without a log entry. They
            // are caught before the general handlers, so they do not fall through to
            // COMMAND_EXECUTION_FAIL_OTHER_EXCEPTION.
            result = new OperationResponseRecord(objectGuid, operationType, PQZStatus.COMMAND_EXECUTION_FAIL_FILE_IO_FAIL, null);
          }
          catch (ErrorException error)
          {
            result = new OperationResponseRecord(objectGuid, operationType, error.ErrorStatus, null);
            WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + error + ". Error Status : " + error.ErrorStatus.ToString(), System.Diagnostics.EventLogEntryType.Error);
          }
          catch (Exception ex)
          {
            result = new OperationResponseRecord(objectGuid, operationType, PQZStatus.COMMAND_EXECUTION_FAIL_OTHER_EXCEPTION, null);
            WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, System.Diagnostics.EventLogEntryType.Error);
          }
        }
        else if (solsaVel is FENROBEXRemoteComponent)
        {
          // Remote components go through SendOperationRequestToRemoteServer rather than the inline
          // forwarding used by the other handlers.
          result = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
        }
        else
        {
          // An unsupported component type and an unknown GUID both return OBJECT_NOT_FOUND here,
          // not the COMPONENT_NOT_FOUND and MANAGER_NOT_FOUND used by the other handlers.
          result = new ErrorRecord(objectGuid, PQZStatus.OBJECT_NOT_FOUND);
        }
      }
      else
      {
        result = new ErrorRecord(objectGuid, PQZStatus.OBJECT_NOT_FOUND);
      }

      return result;
    }

  }
}
