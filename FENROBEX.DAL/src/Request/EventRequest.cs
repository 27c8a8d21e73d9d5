/*
 * Defines event filter objects: EventRequest holds the criteria shared by every event query, and
 * three subclasses add fields for system, job and PQ events. Each criterion is a private field
 * behind a property, and nullable values stay null until assigned. The list criteria have only
 * getters, so callers fill the lists the constructor creates instead of replacing them. No
 * filtering happens here; the objects only carry criteria.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Event;

namespace FENROBEX.DAL.Request
{
  public class EventRequest : DALRequest
  {
    private bool _GetParams;
    private List<int> _EventIDs;
    /// <summary>
    /// Protected rather than private, so subclasses can reach the code list without going through
    /// the property.
    /// </summary>
    protected List<EventCode> _EventCodes;
    private EventTimeOption _EventTimeOption;
    private long? _StartTime;
    private long? _EndTime;
    private List<String> _Components;
    private List<int> _SourceEventIDs;
    private int?   _FromSeverity;
    private int?   _ToSeverity;
    private int?   _MaxNumberOfEvents;
    private int?   _NumberOfEventsToSkip;
    private int?   _MaxNumberOfEventsPerEventDef;
    private EventSortField? _PrimarySortField;
    private SortDirection? _PrimarySortDirection;
    private EventSortField? _SecondarySortField;
    private SortDirection? _SecondarySortDirection;

    public EventRequest()
      : base()
    {
      // The lists are created here and the shown code never reassigns them, so the getter-only
      // list properties do not return null.
      _EventIDs = new List<int>();
      _EventCodes = new List<EventCode>();
      // Events that overlap the time range are the default time option until a caller sets another
      // one.
      _EventTimeOption = EventTimeOption.EventOverlapsTimeRange;  
      _Components = new List<string>();
      _SourceEventIDs = new List<int>();
      _GetParams = false;                               
    }

    public bool GetParams { get { return _GetParams; } set { _GetParams = value; } }
    /// <summary>
    /// The getter returns the same list each time, so codes a caller adds to it stay part of this
    /// request.
    /// </summary>
    public List<EventCode> EventCodes { get { return _EventCodes; } }
    public EventTimeOption EventTimeOption { get { return _EventTimeOption; } set { _EventTimeOption = value; } }
    public long? StartTime { get { return _StartTime; } set { _StartTime = value; } }
    public long? EndTime { get { return _EndTime; } set { _EndTime = value; } }
    public List<string> Components { get { return _Components; } }
    public List<int> SourceEventIDs { get { return _SourceEventIDs; } }
    public int? FromSeverity { get { return _FromSeverity; } set { _FromSeverity = value; } }
    public int? ToSeverity { get { return _ToSeverity; } set { _ToSeverity = value; } }
    /// <summary>
    /// Nullable counts and sort settings let a caller leave any of them unset.
    /// </summary>
    public int? MaxNumberOfEvents { get { return _MaxNumberOfEvents; } set { _MaxNumberOfEvents = value; } }
    public int? NumberOfEventsToSkip { get { return _NumberOfEventsToSkip; } set { _NumberOfEventsToSkip = value; } }
    public int? MaxNumberOfEventsPerEventDef { get { return _MaxNumberOfEventsPerEventDef; } set { _MaxNumberOfEventsPerEventDef = value; } }
    public EventSortField? PrimarySortField { get { return _PrimarySortField; } set { _PrimarySortField = value; } }
    public SortDirection? PrimarySortDirection { get { return _PrimarySortDirection; } set { _PrimarySortDirection = value; } }
    public EventSortField? SecondarySortField { get { return _SecondarySortField; } set { _SecondarySortField = value; } }
    public SortDirection? SecondarySortDirection { get { return _SecondarySortDirection; } set { _SecondarySortDirection = value; } }
    public List<int> EventIDs { get { return _EventIDs; } }
  }

  /// <summary>
  /// The parameterless constructor chains to EventRequest, so this subclass starts with the same
  /// empty lists and defaults.
  /// </summary>
  public class SystemEventRequest : EventRequest
  {
    bool _GetAditionalData;
    public bool GetAditionalData { get { return _GetAditionalData; } set { _GetAditionalData = value; } }
  }

  /// <summary>
  /// JobName starts as null and JobInstanceID as unset until a caller assigns them.
  /// </summary>
  public class JobEventRequest : EventRequest
  {
    private string _JobName;
    private int? _JobInstanceID;
    public string JobName { get { return _JobName; } set { _JobName = value; } }
    public int? JobInstanceID { get { return _JobInstanceID; } set { _JobInstanceID = value; } }
  }

  public class PQEventRequest : EventRequest
  {
    private int? _FromQuality;
    private int? _ToQuality;
    private int? _Phases;
    public int? FromQuality { get { return _FromQuality; } set { _FromQuality = value; } }
    public int? ToQuality { get { return _ToQuality; } set { _ToQuality = value; } }
    public int? Phases { get { return _Phases; } set { _Phases = value; } }
  }  
}
