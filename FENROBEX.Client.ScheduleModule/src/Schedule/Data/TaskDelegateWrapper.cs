/*
 * Forwards requests passed in as XML text or as binary messages to the server named by the stored
 * key. It adds that server's current session ID, and sends the reply back in the same encoding.
 * Parse failures, a missing server, a non-OK status and any exception all give a ProtocolError
 * response, so callers always get a well-formed message.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data.Common;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZBinary;
using FENROBEX.PQZxml;

namespace FENROBEX.Client.Schedule.Data
{
    public class TaskDelegateWrapper
    {
		private ICommunicationService _communicationService;
		private IDataService _dataService;
		private ServerCompositeKey _serverKey;

		public TaskDelegateWrapper(IDataService dataService, ICommunicationService communicationService, ServerCompositeKey serverKey)
		{
			_dataService = dataService;
			_communicationService = communicationService;
			_serverKey = serverKey;
		}
		public string XMLRequest(string request)
		{
			try
			{
				// A message that parses into something other than a request counts as a failure.
				FENROBEXRequest parameter = PQZxmlReader.ReadMessage(request) as FENROBEXRequest;
				if (parameter == null)
				{
					return BuildErrorRecord();
				}

				Server currentServer = _dataService.GetServer(_serverKey);
				if (currentServer == null)
				{
					return BuildErrorRecord();
				}

				parameter.SessionID = currentServer.SessionID;
				// The XML path sends to the URL of the server's root server record, while the
				// binary path sends to the key's RootURL.
				var responseFromServer = _communicationService.Request(parameter, currentServer.RootServer.URL, null, true, "Schedule_TaskUI");
				if (responseFromServer.ResponseStatus != PQZStatus.OK)
				{
					return BuildErrorRecord();
				}

				return PQZxmlWriter.WriteMessage(responseFromServer.Response, true);
			}
			catch
			{
				// Catches every exception, so the caller gets the error record and never the
				// cause.
				return BuildErrorRecord();
			}
		}

		public byte[] BinaryRequest(byte[] request)
		{
			try
			{
				FENROBEXRequest parameter = PQZBinaryReader.ReadMessage(request) as FENROBEXRequest;
				if (parameter == null)
				{
					return BuildBinaryErrorRecord();
				}

				Server currentServer = _dataService.GetServer(_serverKey);
				if (currentServer == null)
				{
					return BuildBinaryErrorRecord();
				}

				parameter.SessionID = currentServer.SessionID;
				var responseFromServer = _communicationService.Request(parameter, _serverKey.RootURL, null, true, "Schedule_TaskUI");
				if (responseFromServer.ResponseStatus != PQZStatus.OK)
				{
					return BuildBinaryErrorRecord();
				}

				return PQZBinaryWriter.WriteMessage(responseFromServer.Response);
			}
			catch
			{
				return BuildBinaryErrorRecord();
			}
		}

		private string BuildErrorRecord()
		{
			// The record has a null first argument and only the ProtocolError status.
			// BuildBinaryErrorRecord builds the same response in binary form.
			ErrorRecord record = new ErrorRecord(null, PQZStatus.ProtocolError); 
			FENROBEXResponse response = new FENROBEXResponse();
			response.AddRecord(record);
			return PQZxmlWriter.WriteMessage(response, true);
		}

		private byte[] BuildBinaryErrorRecord()
		{
			ErrorRecord record = new ErrorRecord(null, PQZStatus.ProtocolError);
			FENROBEXResponse response = new FENROBEXResponse();
			response.AddRecord(record);
			return PQZBinaryWriter.WriteMessage(response);
		}
	}
}
