using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.DAL.Request;
using FENROBEX.Server.Common.Data.FromStorage;
using FENROBEX.Server.Common.Data.ToStorage;
using FENROBEX.DBFramework;

namespace FENROBEX.DAL
{
  /// <summary>
  /// Interface for inserting/retrieving Events to/from the database.
  /// </summary>
  public interface IEvents
  {
    /// <summary>
    /// Inserts jospackage event into db
    /// </summary>
    void InsertEvent(EventBase Event);

    /// <summary>
    /// Inserts non-jobpackage event into the DB
    /// </summary>
    void InsertEventRecord(FENROBEX.Server.Common.Data.ToStorage.EventRecord Record);

    /// <summary>
    /// Gets the events by time range and other options
    /// </summary>
    FENROBEX.Server.Common.Data.FromStorage.EventRecord GetEvents(EventRequest Request);

    /// <summary>
    /// Get the event by ID
    /// </summary>
    EventBase GetEvent(int ID);

    /// <summary>
    /// Gets the last event ID in the databse
    /// </summary>
    int GetLastEventID();

    /// <summary>
    /// Gets the last event ID in the databse
    /// </summary>
    int GetLastPQEventID();

    /// <summary>
    /// Gets the last event ID in the databse
    /// </summary>
    int GetLastSystemEventID();

    #region Job events

    /// <param name="Time">should be in UTC time</param>
    void AddJobEvent(System.DateTime Time, string JobName, string JobDescription, EventCode JobEventCode, IDictionary<string, string> AdditionalData, out int JobInstanceID);

    /// <param name="Time">should be in UTC time</param>
    void AddJobEvent(System.DateTime Time, string JobName, string JobDescription, int JobInstanceID, EventCode JobEventCode, IDictionary<string, string> AdditionalData);

    /// <summary>
    /// Records an out-of-memory error for a running job instance; JobInstance is the ID returned by
    /// the first AddJobEvent overload.
    /// </summary>
    void AddJobErrorEvent_OutOfMemoryError(string JobName, string JobDescription,int JobInstance, string ErrorMessage);

    /// <summary>
    /// Gets the start, end, endOfStart & startOfEnd events for the last finished (means JobEnd exists) job with name JobName
    /// </summary>
    void GetJobEvents(string JobName, out JobEvent Start, out JobEvent EndOfStart, out JobEvent End, out JobEvent StartOfEnd);


    #endregion

    /// <summary>
    /// Returns the output path of an event's file ('output path' + 'file name') 
    /// </summary>
    /// <returns>FullFileName. null if it could not be calculated</returns>
    string GetOutputFullName(int EventID, DataAgent DataAgent);
  }
}
