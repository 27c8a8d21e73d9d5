/*
 * Shows events in a read-only DevExpress grid and lets the user open files reported by
 * file-detection events. SetData flattens a dictionary of event lists, keyed by physical name,
 * into a DataTable bound to the grid. It also keeps the same events in _EventsDictionary, keyed by
 * physical name and event ID, so the style, mouse and menu handlers can recover the EventBase
 * behind a row from its PhysicalName and ID cells. After binding, FilterView sets column
 * visibility and GroupColumns sets sorting and grouping, both for the current EventView. A
 * double-click or the context menu passes a detected file's name and event ID to
 * frmOpenOrSaveFile.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FENROBEX.Client.Winform.Utils;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Logger;


namespace FENROBEX.Client.Winform.UIElements.Main
{
#region Partial Classes
    public partial class ucEventViewerData : UserControl
    {
#region Delegates
        /// <summary>
        /// Lets LoadLanguage run OnUILoadLanguage on the control's UI thread through Invoke.
        /// </summary>
        protected delegate void LoadLanguage_delegate();

#endregion

#region Enumerators
        /// <summary>
        /// Visual treatment of a Description or Result cell. The Get...ValueAndAppearance helpers
        /// choose it, and gvViewer_RowCellStyle turns it into colours.
        /// </summary>
        private enum CellStyle { Normal, Interrupted, Link, Error }
        /// <summary>
        /// Selects which columns FilterView shows and whether GroupColumns groups rows. All only
        /// clears column filters and applies no grouping.
        /// </summary>
        public enum EventView { All, JobsOnly, System, PowerQuality, SystemAndPowerQuality }
        /// <summary>
        /// Member names double as grid column names and DataTable field names, so handlers use
        /// Enum.Parse on a column's Name to get a member back; renaming a member breaks that link.
        /// EventStatus has neither a grid column nor a table column.
        /// </summary>
        public enum ColumnHeaders { PhysicalName,   ComponentName, JobInstanceID, ID, StartTime,   EndTime, Duration, 	 Severity, EventStatus, EventCode, Phases, Deviation, PQValue, Quality, Result, Description }
#endregion

#region Constants
        private const string DEFAULT_FILE_BROWSER = "explorer.exe"; 
        /// <summary>
        /// Prefix for the translation key of an event code, e.g.
        /// Event_System_File_Detected_In_Folder.
        /// </summary>
        private const string EVENT_PREFIX = "Event_";
#endregion


#region Fields
        /// <summary>
        /// Current view, read by FilterView and GroupColumns. Both run at the end of each SetData,
        /// so changing the view alone does not redraw the grid.
        /// </summary>
        private EventView _View;
        /// <summary>
        /// Events from past SetData calls, keyed first by the raw physical name given to SetData
        /// and then by event ID. Handlers find a row's event here from the row's PhysicalName and
        /// ID cells.
        /// </summary>
        private Dictionary<string,Dictionary<int, EventBase>> _EventsDictionary;
        /// <summary>
        /// Component whose events are shown. SetData reads its RelatedServer, and the open-file
        /// paths check its type to fill in the server and site names.
        /// </summary>
        private SolsaVelRecord _Component;

#endregion

#region Properties

        /// <summary>
        /// Passes straight through to the grid view. OnUILoadLanguage overwrites it with the
        /// translated default text.
        /// </summary>
        [
            Category("Behavior"),
            Description("Sets the group panel text of the grid view."),
        ]
        public String GroupPanelText
        {
            get
            {
                return  gvViewer.GroupPanelText;
            }
            set
            {
                gvViewer.GroupPanelText = value;
            }
        } 

        /// <summary>
        /// Reports the grid view's row count, not the number of rows in the bound table.
        /// </summary>
        public  int  RecordCount
        {
            get
            {
                return  gvViewer.RowCount;
            }
        }
 
        /// <summary>
        /// Setting View does not reapply columns; call FilterView or SetData afterwards for it to
        /// show.
        /// </summary>
        public  EventView   View
        {
            get
            {
                return  _View;
            }
            set
            {
                _View   =   value;
            }
        }

        /// <summary>
        /// Must be set before SetData, which reads Component.RelatedServer for every key it loads.
        /// </summary>
        public SolsaVelRecord Component
        {
            get
            {
                return _Component;
            }
            set
            {
                _Component = value;
            }
        }
        
#endregion

#region Construction
        /// <summary>
        /// Creates the grid columns before any data is bound. Their FieldName values must match the
        /// DataTable column names built in SetData.
        /// </summary>
        public ucEventViewerData()
        {
            InitializeComponent();

            _EventsDictionary = new Dictionary<string, Dictionary<int, EventBase>>();
            CreateGridColumns();
            // All is the default, so FilterView only clears filters until another view is chosen.
            _View     =   EventView.All;
        }

        /// <summary>
        /// Chains to the default constructor, then replaces the All view set there.
        /// </summary>
        public ucEventViewerData(EventView view)    :   this()
        {
            _View     =   view;
        }

        /// <summary>
        /// Same effect as the View setter; it takes effect on the next FilterView or SetData.
        /// </summary>
        public void SetDefaultView(EventView view)
        {
            _View     =   view;
        }
#endregion

#region Public Methods
        /// <summary>
        /// Re-applies translated captions. It does nothing in the designer, and when called from
        /// another thread it blocks on Invoke until the UI thread has finished.
        /// </summary>
        public void LoadLanguage()
        {
            if (this.DesignMode ) { return; }

            if (this.InvokeRequired)
            {
                this.Invoke(new LoadLanguage_delegate(OnUILoadLanguage));
                return;
            }

            OnUILoadLanguage();
        }

        /// <summary>
        /// Overwrites the group panel text and every caption except PhysicalName, which
        /// CreateGridColumns gives a fixed untranslated caption. Looking up Columns by enum name
        /// relies on CreateColumn using that same string.
        /// </summary>
        protected virtual void OnUILoadLanguage()
        {
            gvViewer.GroupPanelText = LanguagePack.Instance.Translate("EventViewer_GroupPanel_Text");
            gvViewer.Columns[ColumnHeaders.ComponentName.ToString()].Caption = LanguagePack.Instance.Translate("EventViewer_Column_ComponentName");
            gvViewer.Columns[ColumnHeaders.JobInstanceID.ToString()].Caption = LanguagePack.Instance.Translate("EventViewer_Column_JobInstanceID");
            gvViewer.Columns[ColumnHeaders.ID.ToString()].Caption = LanguagePack.Instance.Translate("EventViewer_Column_ID");
            gvViewer.Columns[ColumnHeaders.EventCode.ToString()].Caption = LanguagePack.Instance.Translate("EventViewer_Column_EventCode");
            gvViewer.Columns[ColumnHeaders.StartTime.ToString()].Caption = LanguagePack.Instance.Translate("EventViewer_Column_StartTime");
            gvViewer.Columns[ColumnHeaders.EndTime.ToString()].Caption = LanguagePack.Instance.Translate("EventViewer_Column_EndTime");
            gvViewer.Columns[ColumnHeaders.Duration.ToString()].Caption = LanguagePack.Instance.Translate("EventViewer_Column_Duration");
            gvViewer.Columns[ColumnHeaders.Severity.ToString()].Caption = LanguagePack.Instance.Translate("EventViewer_Column_Severity");
            gvViewer.Columns[ColumnHeaders.Phases.ToString()].Caption = LanguagePack.Instance.Translate("EventViewer_Column_Phases");
            gvViewer.Columns[ColumnHeaders.Deviation.ToString()].Caption = LanguagePack.Instance.Translate("EventViewer_Column_Deviation");
            gvViewer.Columns[ColumnHeaders.PQValue.ToString()].Caption = LanguagePack.Instance.Translate("EventViewer_Column_PQValue");
            gvViewer.Columns[ColumnHeaders.Quality.ToString()].Caption = LanguagePack.Instance.Translate("EventViewer_Column_Quality");
            gvViewer.Columns[ColumnHeaders.Result.ToString()].Caption = LanguagePack.Instance.Translate("EventViewer_Column_Result");
            gvViewer.Columns[ColumnHeaders.Description.ToString()].Caption = LanguagePack.Instance.Translate("EventViewer_Column_Description");
         }

        /// <summary>
        /// Loads events into the grid; Data maps a physical name to its events, and a null Data is
        /// ignored. With ClearPreviousResults a new table replaces the old one and
        /// _EventsDictionary is emptied; otherwise rows are appended to the table already bound to
        /// the grid.
        /// </summary>
        public void SetData(Dictionary<string, List<EventBase>> Data, bool ClearPreviousResults)
        {
            DataTable table = null;

            if (Data == null) { return; }

            if (ClearPreviousResults)
            {
                // Column order here is the order of the positional values in Rows.Add below, not
                // the ColumnHeaders order. For example, EventCode is the fourth field here but
                // comes after ID in the enum, so inserting a column means updating both.
                table = new DataTable();
                DataColumn colPhysicalName      =   new    DataColumn("PhysicalName",       typeof(string));               table.Columns.Add(colPhysicalName);
                DataColumn colComponentName     =   new    DataColumn("ComponentName",      typeof(string));               table.Columns.Add(colComponentName);
                DataColumn colJobInstanceID     =   new    DataColumn("JobInstanceID",      typeof(int));                  table.Columns.Add(colJobInstanceID);
                DataColumn colEventCode         =   new    DataColumn("EventCode",          typeof(string));               table.Columns.Add(colEventCode);
                // ID is stored as text although EventBase.ID is used as an int key. The handlers
                // read it back with int.Parse, so 42 becomes "42" and parses back to 42.
                DataColumn colID                =   new    DataColumn("ID",                 typeof(string));               table.Columns.Add(colID);
                // Start and end times are kept as formatted text, so sorting on them compares
                // strings that begin with the day.
                DataColumn colStartTime         =   new    DataColumn("StartTime",          typeof(string));               table.Columns.Add(colStartTime);
                DataColumn colEndTime           =   new    DataColumn("EndTime",            typeof(string));               table.Columns.Add(colEndTime);             
                DataColumn colDuration          =   new    DataColumn("Duration",           typeof(TimeSpan));             table.Columns.Add(colDuration);              
                DataColumn colSeverity          =   new    DataColumn("Severity",           typeof(int));                  table.Columns.Add(colSeverity);            
                DataColumn colPhases            =   new    DataColumn("Phases",             typeof(string));             table.Columns.Add(colPhases);                
                DataColumn colDeviation         =   new    DataColumn("Deviation",          typeof(float));                table.Columns.Add(colDeviation);
                 DataColumn colPQValue          =   new    DataColumn("PQValue",           typeof(float));            table.Columns.Add(colPQValue);
                DataColumn colQuality           =   new    DataColumn("Quality",            typeof(int));                 table.Columns.Add(colQuality);
                DataColumn colResult            =   new    DataColumn("Result",             typeof(string));              table.Columns.Add(colResult);
                DataColumn colDescription       =   new    DataColumn("Description",        typeof(string));            table.Columns.Add(colDescription);

                // Emptied together with the table so that row lookups only see events of the new
                // data.
                _EventsDictionary.Clear();
            }
            else
            {
                // Append mode reuses whatever table the grid is bound to, whose columns must be
                // the ones built above.
                table = grdEventViewer.DataSource as DataTable;
            }


            // Any exception in the loop, including one from an unset Component or RelatedServer,
            // is logged. The method then returns before the grid is rebound, filtered or grouped.
            try
            {
                foreach (KeyValuePair<string, List<EventBase>> kvp in Data)
                {
                    // This physical name's events keyed by ID. A repeated ID replaces the earlier
                    // entry here, though both events still get table rows.
                    Dictionary<int, EventBase> events = new Dictionary<int, EventBase>();
                    string name = kvp.Key;
                    SolsaVelRecord component;
                    // The display name starts as the raw key. It is replaced by the repository's
                    // virtual name when the component is found under the related server's physical
                    // name.
                    if (FENROBEXRepository.Instance.TryGetComponent(this.Component.RelatedServer.PhysicalName, kvp.Key, out component))
                    {
                        name = component.VirtualName;
                    }

                    foreach (EventBase eventBase in kvp.Value)
                    {
                        // Type-specific fields stay null or empty unless the event is a JobEvent
                        // or PQEvent, leaving those cells blank for other events.
                        int?     jobInstanceID = null;
                        string   rowName = name;
                        int?     phases = null;
                        string   phasesText = string.Empty;
                        float?   deviation = null;
                        float?   pqvalue   =   null;
                        int?     quality = null;
                        string   result = string.Empty;
                        string   description = string.Empty;
                        string   tooltipText = string.Empty;

                        if (eventBase is JobEvent)
                        {
                            JobRecord job = null;
                            // A job event on a site shows the job's name instead of the component
                            // name, when the site has a job by that name. If the lookup above
                            // failed, component does not pass the is-test and the component name
                            // stays.
                            if (component is SolsaVelSiteRecord && (component as SolsaVelSiteRecord).Jobs.TryGetValue((eventBase as JobEvent).JobName, out job))
                            {
                                rowName = job.Job.JobName;
                            }

                            jobInstanceID = (eventBase as JobEvent).JobInstanceID;
                        }
                        else if (eventBase is PQEvent)
                        {
                            // Phases is cast to int to pick its translated text; a value with no
                            // match gives an empty cell.
                            phases = (int)(eventBase as PQEvent).Phases;
                            phasesText = TranslatePhase(phases.Value);
                            deviation = (eventBase as PQEvent).Deviation;
                            pqvalue   =  (eventBase as PQEvent).Value; 
                            quality   = (int)(eventBase as PQEvent).Quality;
                        }

                        // Only the displayed texts go through local-time conversion. Duration is
                        // taken from the unconverted times, e.g. 10:00:00.000 to 10:00:01.500
                        // gives 1.5 seconds.
                        DateTime dtStart    =   Globals.FromUTCToLocalTime(eventBase.StartTime);
                        DateTime dtEnd    =   Globals.FromUTCToLocalTime(eventBase.EndTime);
                        string startTime    =   dtStart.ToString("dd/MM/yyyy HH:mm:ss.fff");
                        string endTime = dtEnd.ToString("dd/MM/yyyy HH:mm:ss.fff");

                        CellStyle style;

                        // Both helpers write tooltipText and style, so the second call overwrites
                        // what the first wrote. Neither output is stored, because
                        // gvViewer_RowCellStyle recomputes the style whenever a cell is drawn.
                        GetDescriptionValueAndAppearance(eventBase, out description, out tooltipText, out style);
                        GetResultValueAndAppearance(eventBase, out result, out tooltipText, out style);

                        string code = TranslateEventName(eventBase.Code);

                        // Values are positional and must follow the DataTable column order built
                        // above.
                        table.Rows.Add(kvp.Key,  rowName, jobInstanceID, code, eventBase.ID,
                        startTime,
                        endTime,
                        eventBase.EndTime - eventBase.StartTime,
                        eventBase.Severity,
                        phasesText,
                        deviation, pqvalue, quality, result,
                        description);
                        events[eventBase.ID] = eventBase;
                    }

                    // When a key already exists from an earlier append, only new IDs are added, so
                    // the first event stored under an ID is kept.
                    if (!_EventsDictionary.ContainsKey(kvp.Key))
                    {

                        _EventsDictionary.Add(kvp.Key, events);
                    }
                    else
                    {
                        foreach (KeyValuePair<int, EventBase> kvpEvents in events)
                        {
                            if (!_EventsDictionary[kvp.Key].ContainsKey(kvpEvents.Key))
                            {
                                _EventsDictionary[kvp.Key].Add(kvpEvents.Key, kvpEvents.Value);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Globals.Log.Report(LogType.Error, "Failed to populate Event Viewer.", e, "system");
                return;
            }

                 // The grid is rebound in append mode too, where the table is the one already
                 // bound.
                 grdEventViewer.DataSource =   table;

            // Sizes columns to their content before FilterView hides any of them.
            gvViewer.BestFitColumns();

            // Column visibility and grouping are reapplied after every load because both depend on
            // _View.
            FilterView();
            GroupColumns();
        }

        public void ClearData()
        {

        }

        public void AddData(List<EventBase> Data)
        {

        }


        /// <summary>
        /// Sets which columns are visible and which ones the user can restore from the
        /// customization form. Columns not listed in a case keep their earlier state, and All only
        /// clears column filters, so columns hidden by an earlier view stay hidden after switching
        /// back to All. PhysicalName is hidden in each named view but stays in the data for row
        /// lookups.
        /// </summary>
        public void FilterView()
       {
            switch(_View)
            {
                // Job view: shows component name and job instance; hides ID, end time, duration,
                // severity and all power-quality columns.
                case EventView.JobsOnly:
                    gvViewer.Columns[ColumnHeaders.PhysicalName.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.PhysicalName.ToString()].OptionsColumn.ShowInCustomizationForm = false;

                    gvViewer.Columns[ColumnHeaders.ComponentName.ToString()].Visible = true;
                    gvViewer.Columns[ColumnHeaders.ComponentName.ToString()].OptionsColumn.ShowInCustomizationForm = true;
                    gvViewer.Columns[ColumnHeaders.JobInstanceID.ToString()].Visible = true;
                    gvViewer.Columns[ColumnHeaders.ID.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.ID.ToString()].OptionsColumn.ShowInCustomizationForm = false;
                    gvViewer.Columns[ColumnHeaders.EndTime.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.Duration.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.PQValue.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.PQValue.ToString()].OptionsColumn.ShowInCustomizationForm = false;
                    gvViewer.Columns[ColumnHeaders.Phases.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.Phases.ToString()].OptionsColumn.ShowInCustomizationForm = false;
                    gvViewer.Columns[ColumnHeaders.Deviation.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.Deviation.ToString()].OptionsColumn.ShowInCustomizationForm = false;
                    gvViewer.Columns[ColumnHeaders.Quality.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.Quality.ToString()].OptionsColumn.ShowInCustomizationForm = false;
                    gvViewer.Columns[ColumnHeaders.Severity.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.Severity.ToString()].OptionsColumn.ShowInCustomizationForm = false;
                    break;

                // Power-quality view: shows end time, duration, phases, deviation, value and
                // severity. Quality is hidden but the user can add it back.
                case EventView.PowerQuality:
                    gvViewer.Columns[ColumnHeaders.PhysicalName.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.PhysicalName.ToString()].OptionsColumn.ShowInCustomizationForm = false;

                    gvViewer.Columns[ColumnHeaders.ComponentName.ToString()].Visible = true;
                    gvViewer.Columns[ColumnHeaders.ComponentName.ToString()].OptionsColumn.ShowInCustomizationForm = true;
                    gvViewer.Columns[ColumnHeaders.JobInstanceID.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.JobInstanceID.ToString()].OptionsColumn.ShowInCustomizationForm = false;
                    gvViewer.Columns[ColumnHeaders.ID.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.ID.ToString()].OptionsColumn.ShowInCustomizationForm = false;
                    gvViewer.Columns[ColumnHeaders.EndTime.ToString()].Visible = true;
                    gvViewer.Columns[ColumnHeaders.Duration.ToString()].Visible = true;
                    gvViewer.Columns[ColumnHeaders.PQValue.ToString()].Visible = true;
                    gvViewer.Columns[ColumnHeaders.Phases.ToString()].Visible = true;
                    gvViewer.Columns[ColumnHeaders.Deviation.ToString()].Visible = true;
                    gvViewer.Columns[ColumnHeaders.Quality.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.Quality.ToString()].OptionsColumn.ShowInCustomizationForm = true;
                    gvViewer.Columns[ColumnHeaders.Severity.ToString()].Visible = true;
                    break;

                // System view: shows component, times and duration; hides job, ID, severity and
                // the power-quality columns.
                case EventView.System:
                    gvViewer.Columns[ColumnHeaders.PhysicalName.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.PhysicalName.ToString()].OptionsColumn.ShowInCustomizationForm = false;

                    gvViewer.Columns[ColumnHeaders.ComponentName.ToString()].Visible = true;
                    gvViewer.Columns[ColumnHeaders.ComponentName.ToString()].OptionsColumn.ShowInCustomizationForm = true;
                    gvViewer.Columns[ColumnHeaders.JobInstanceID.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.JobInstanceID.ToString()].OptionsColumn.ShowInCustomizationForm = false;
                    gvViewer.Columns[ColumnHeaders.ID.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.ID.ToString()].OptionsColumn.ShowInCustomizationForm = false;
                    gvViewer.Columns[ColumnHeaders.EndTime.ToString()].Visible = true;
                    gvViewer.Columns[ColumnHeaders.Duration.ToString()].Visible = true;
                    gvViewer.Columns[ColumnHeaders.PQValue.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.PQValue.ToString()].OptionsColumn.ShowInCustomizationForm = false;
                    gvViewer.Columns[ColumnHeaders.Phases.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.Phases.ToString()].OptionsColumn.ShowInCustomizationForm = false;
                    gvViewer.Columns[ColumnHeaders.Deviation.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.Deviation.ToString()].OptionsColumn.ShowInCustomizationForm = false;
                    gvViewer.Columns[ColumnHeaders.Quality.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.Quality.ToString()].OptionsColumn.ShowInCustomizationForm = false;
                    gvViewer.Columns[ColumnHeaders.Severity.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.Severity.ToString()].OptionsColumn.ShowInCustomizationForm = false;
                    break;

                // Deviation and Quality are assigned twice in this case and the later assignments
                // win. Quality ends hidden but offered in the customization form, and end time and
                // duration are hidden.
                case EventView.SystemAndPowerQuality:
                    gvViewer.Columns[ColumnHeaders.PhysicalName.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.PhysicalName.ToString()].OptionsColumn.ShowInCustomizationForm = false;

                    gvViewer.Columns[ColumnHeaders.ComponentName.ToString()].Visible = true;
                    gvViewer.Columns[ColumnHeaders.ComponentName.ToString()].OptionsColumn.ShowInCustomizationForm = true;
                    gvViewer.Columns[ColumnHeaders.JobInstanceID.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.JobInstanceID.ToString()].OptionsColumn.ShowInCustomizationForm = false;
                    gvViewer.Columns[ColumnHeaders.ID.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.ID.ToString()].OptionsColumn.ShowInCustomizationForm = false;
                    gvViewer.Columns[ColumnHeaders.Deviation.ToString()].Visible = true; 
                    gvViewer.Columns[ColumnHeaders.Quality.ToString()].Visible = true;
                    gvViewer.Columns[ColumnHeaders.EndTime.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.Duration.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.PQValue.ToString()].Visible = true;
                    gvViewer.Columns[ColumnHeaders.PQValue.ToString()].OptionsColumn.ShowInCustomizationForm = true;
                    gvViewer.Columns[ColumnHeaders.Phases.ToString()].Visible = true;
                    gvViewer.Columns[ColumnHeaders.Phases.ToString()].OptionsColumn.ShowInCustomizationForm = true;
                    gvViewer.Columns[ColumnHeaders.Deviation.ToString()].Visible = true;
                    gvViewer.Columns[ColumnHeaders.Deviation.ToString()].OptionsColumn.ShowInCustomizationForm = true;
                    gvViewer.Columns[ColumnHeaders.Quality.ToString()].Visible = false;
                    gvViewer.Columns[ColumnHeaders.Quality.ToString()].OptionsColumn.ShowInCustomizationForm = true;
                    gvViewer.Columns[ColumnHeaders.Severity.ToString()].Visible = true;
                    gvViewer.Columns[ColumnHeaders.Severity.ToString()].OptionsColumn.ShowInCustomizationForm = true;
                    break;

                default:
                    gvViewer.ClearColumnsFilter();
                    break;
            }
       }


#endregion

#region Private Methods

        /// <summary>
        /// Works out the Description cell's text and style from the event code and its Params;
        /// SetData uses the text and gvViewer_RowCellStyle the style. Codes not listed give an
        /// empty cell in the Normal style. This method can only return Link or Normal.
        /// </summary>
        private void GetDescriptionValueAndAppearance(EventBase eventBase, out string text, out string tooltipText, out CellStyle style)
       {
            text = string.Empty;
            tooltipText = string.Empty;
            style = CellStyle.Normal;

            if (eventBase == null) { return; }

            switch(eventBase.Code)
            {
                case EventCode.System_File_Detected_In_Folder:
                    // The full file path becomes the text and the cell is drawn as a link;
                    // OpenFile and the double-click handler later read this text back to build a
                    // FileInfo. TryGetValue must assign its out argument even on a miss, so the
                    // empty default above is not kept then.
                    if (eventBase.Params.TryGetValue("FullFileName", out text))
                    {
                        style = CellStyle.Link;
                    }
                    break;

               // Only an Error result puts the ErrorMessage param in the description; other
               // results leave it empty, and the result itself goes to the Result column.
               case EventCode.Information_Task_End_With_Result:
                    if (eventBase.Params.ContainsKey("Result"))
                    {
                        if (eventBase.Params["Result"] == "Error")
                        {
                            eventBase.Params.TryGetValue("ErrorMessage", out text);
                        }

                        style = CellStyle.Normal;
                    }
                    break;

               case EventCode.Information_Module_Prepare_Result_Success:
                    if (eventBase.Params.TryGetValue("ParameterName", out text))
                    {
                        style = CellStyle.Normal;
                    }
                    break;

                // Each of these codes shows its ErrorMessage param as plain text.
                case EventCode.Error_Task_Prepare_Failed:
                case EventCode.Error_Task_Begin_Aborted:
                case EventCode.Error_Task_Start_Failed:
                case EventCode.Error_Task_Cancel_Failed:
                case EventCode.Information_Task_End_With_ManualSuccess:
                    if (eventBase.Params.TryGetValue("ErrorMessage", out text))
                    {
                        style = CellStyle.Normal;
                    }
                    break;
            }
       }

       /// <summary>
       /// Reads the Result param of task-end events. "Error" gives Error (red), "Interrupted" gives
       /// Interrupted (orange), and any other value gives Normal (black). Other codes give an empty
       /// cell in the Normal style.
       /// </summary>
       private void GetResultValueAndAppearance(EventBase eventBase, out string text, out string tooltipText, out CellStyle style)
       {
            text = string.Empty;
            tooltipText = string.Empty;
            style = CellStyle.Normal;

            if (eventBase == null) { return; }

            switch (eventBase.Code)
            {
                case EventCode.Information_Task_End_With_Result:

                    if (eventBase.Params.TryGetValue("Result", out text))
                    {
                        if (text == "Error")
                        {
                            style = CellStyle.Error;
                        }
                        else if (text == "Interrupted")
                        {
                            style = CellStyle.Interrupted;
                        }
                        else
                        {
                            style = CellStyle.Normal;
                        }
                    }

                    break;
            }
       }


        /// <summary>
        /// Opens the file named in the focused row's Description through frmOpenOrSaveFile. Only
        /// the file-name part is passed, so a path ending in data.csv gives data.csv, along with
        /// the event ID parsed from the row. The server name is the component's own when it is a
        /// server record and its related server's otherwise; the site name is set only for a site
        /// record.
        /// </summary>
        private void OpenFile()
        {
            DataRow row = null;
            row = gvViewer.GetDataRow(gvViewer.FocusedRowHandle);

            FileInfo fileInfo = new FileInfo((string)row["Description"]);
            int id = int.Parse((string)row[ColumnHeaders.ID.ToString()]);
            frmOpenOrSaveFile openForm = new frmOpenOrSaveFile(id, fileInfo.Name);
            openForm.LoadLanguage();
            if (this.Component is SolsaVelServerRecord)
            {
                openForm.ServerPhysicalName = this.Component.PhysicalName;
            }
            else
            {
                openForm.ServerPhysicalName = this.Component.RelatedServer.PhysicalName;
            }
            if (this.Component is SolsaVelSiteRecord)
            {
                openForm.SitePhysicalName = this.Component.PhysicalName;
            }
            
            // Modal, with this control as owner.
            openForm.ShowDialog(this);
        }

        /// <summary>
        /// Only the JobsOnly view is configured; other views leave sorting and grouping as they
        /// are.
        /// </summary>
        private void GroupColumns()
        {

            switch (_View)
            {
                // Runs on every SetData in this view, so these sort entries and event
                // subscriptions are added once per call.
                case EventView.JobsOnly:
                    // -- Sorting
                    gvViewer.SortInfo.Add(gvViewer.Columns[ColumnHeaders.JobInstanceID.ToString()], DevExpress.Data.ColumnSortOrder.Descending);
                    // Newest job instance first, then that instance's events by start time.
                    // Because StartTime is text, this compares the formatted strings.
                    gvViewer.SortInfo.Add(gvViewer.Columns[ColumnHeaders.StartTime.ToString()],     DevExpress.Data.ColumnSortOrder.Ascending);

                    // -- Grouping
                    gvViewer.OptionsView.ShowGroupPanel = false;

                    // Users cannot regroup or resort, which keeps the job grouping fixed.
                    gvViewer.OptionsCustomization.AllowGroup = false;
                    gvViewer.OptionsCustomization.AllowColumnMoving = true;
                    gvViewer.OptionsCustomization.AllowSort = false;
                    gvViewer.OptionsCustomization.AllowColumnMoving = true;

                    // -- Custom context menu to the column header
                    gvViewer.ShowGridMenu += new DevExpress.XtraGrid.Views.Grid.GridMenuEventHandler(gvViewer_ShowGridMenu);
                    // In the DevExpress group format, {1} is the group value (the job instance ID)
                    // and {2} the group summary text. A group row therefore reads like "17 - "
                    // followed by a start time.
                    gvViewer.GroupFormat = "[#image]{1} {2}";
                    // Grouping by job instance puts all events of one run under one group row.
                    gvViewer.Columns[ColumnHeaders.JobInstanceID.ToString()].GroupIndex = 0;

                    // The custom summary supplies the StartTime of a group's first data row, shown
                    // after the dash.
                    gvViewer.CustomSummaryCalculate += new DevExpress.Data.CustomSummaryEventHandler(gvViewer_CustomSummaryCalculate);
                    DevExpress.XtraGrid.GridGroupSummaryItem item = new DevExpress.XtraGrid.GridGroupSummaryItem();
                    item.SummaryType = DevExpress.Data.SummaryItemType.Custom;
                    item.FieldName = ColumnHeaders.StartTime.ToString();
                    item.DisplayFormat = "- {0}";
                    item.Tag = ColumnHeaders.StartTime.ToString();
                    // Cleared first so that only this summary is shown.
                    gvViewer.GroupSummary.Clear();
                    gvViewer.GroupSummary.Add(item);

                    break;

                case EventView.All:
                case EventView.System:
                case EventView.PowerQuality:
                    break;

                default:
                    break;
            }
      }

        /// <summary>
        /// Translates the event name
        /// </summary>
        /// <param name="Event"></param>
        /// <returns></returns>
        private string TranslateEventName(EventCode Event)
        {
            string value = string.Empty;
            string tmp = string.Empty;
          
            // A result equal to the key is taken to mean no translation exists, and the enum name
            // is shown instead, e.g. Event_Error_Task_Start_Failed falls back to
            // Error_Task_Start_Failed.
            tmp = EVENT_PREFIX + Event.ToString();
            value = LanguagePack.Instance.Translate(tmp) ;
            if (value == tmp)
            {
                value = Event.ToString();
            }

            return value;
        }

        /// <summary>
        /// Translates the power quality phase
        /// </summary>
        /// <param name="phase"></param>
        /// <returns></returns>
        private string TranslatePhase(int phase)
        {
            string value = string.Empty;
            // Combined phases map to their own keys, with L13 and L23 using keys ending in 31 and
            // 32. Any other value returns an empty string.
            switch (phase)
            {
                case (int)PhaseTypes.L1:
                    value = LanguagePack.Instance.Translate("General_PhaseTypes_1");
                    break;
                case (int)PhaseTypes.L2:
                    value = LanguagePack.Instance.Translate("General_PhaseTypes_2");
                    break;
                case (int)PhaseTypes.L12:
                    value = LanguagePack.Instance.Translate("General_PhaseTypes_12");
                    break;
                case (int)PhaseTypes.L3:
                    value = LanguagePack.Instance.Translate("General_PhaseTypes_3");
                    break;
                case (int)PhaseTypes.L13:
                    value = LanguagePack.Instance.Translate("General_PhaseTypes_31");
                    break;
                case (int)PhaseTypes.L23:
                    value = LanguagePack.Instance.Translate("General_PhaseTypes_32");
                    break;
                case (int)PhaseTypes.L123:
                    value = LanguagePack.Instance.Translate("General_PhaseTypes_123");
                    break;
            }

            return value;
        }


       /// <summary>
       /// Rebuilds the context menu for the focused column and event. Clearing removes every item,
       /// including the Open file item created in the designer, so the menu then holds only what is
       /// added here. A Description cell shows the menu, which is empty unless the event is a
       /// detected file; any other column hides it.
       /// </summary>
       private void BuildContextMenu(ColumnHeaders column, EventCode eventCode)
       {
           ToolStripMenuItem file = null;
                   
           cmEventViewer.Items.Clear();

           switch (column)
            {
                case ColumnHeaders.Description:
                   switch (eventCode)
                    {
                       case EventCode.System_File_Detected_In_Folder:
                            file = new ToolStripMenuItem(LanguagePack.Instance.Translate("EventViewer_ContextMenu_OpenFile"), null, new EventHandler(tsmiOpenFile_Click));
                            if (!cmEventViewer.Items.Contains(file))
                            {
                                cmEventViewer.Items.Add(file);
                            }
                        break;
                    }

                    cmEventViewer.Show();
                    break;

                default:
                    cmEventViewer.Hide();
                    break;
            }

       }


      /// <summary>
      /// This item and the designer's item both lead to OpenFile.
      /// </summary>
      private void tsmiOpenFile_Click(object sender, EventArgs e)
      {
          OpenFile();
      }
        /// <summary>
        /// Creates the grid columns.
        /// </summary>
        protected virtual void CreateGridColumns()
        {
            // Each column's Name and FieldName is the enum name, which binds it to the DataTable
            // column of the same name; creation order sets the initial display order. PhysicalName
            // gets a fixed caption that OnUILoadLanguage leaves alone.
            CreateColumn(ColumnHeaders.PhysicalName.ToString(),     "PhysicalName");
            CreateColumn(ColumnHeaders.ComponentName.ToString(),    LanguagePack.Instance.Translate("EventViewer_Column_ComponentName"));
            CreateColumn(ColumnHeaders.JobInstanceID.ToString(),    LanguagePack.Instance.Translate("EventViewer_Column_JobInstanceID"));
            CreateColumn(ColumnHeaders.ID.ToString(),               LanguagePack.Instance.Translate("EventViewer_Column_ID"));
            CreateColumn(ColumnHeaders.EventCode.ToString(),        LanguagePack.Instance.Translate("EventViewer_Column_EventCode")); 
            CreateColumn(ColumnHeaders.StartTime.ToString(),        LanguagePack.Instance.Translate("EventViewer_Column_StartTime")); 
            CreateColumn(ColumnHeaders.EndTime.ToString(),          LanguagePack.Instance.Translate("EventViewer_Column_EndTime")); 
            CreateColumn(ColumnHeaders.Duration.ToString(),         LanguagePack.Instance.Translate("EventViewer_Column_Duration")); 
            CreateColumn(ColumnHeaders.Severity.ToString(),         LanguagePack.Instance.Translate("EventViewer_Column_Severity")); 
            CreateColumn(ColumnHeaders.Phases.ToString(),           LanguagePack.Instance.Translate("EventViewer_Column_Phases")); 
            CreateColumn(ColumnHeaders.Deviation.ToString(),        LanguagePack.Instance.Translate("EventViewer_Column_Deviation")); 
            CreateColumn(ColumnHeaders.PQValue.ToString(),          LanguagePack.Instance.Translate("EventViewer_Column_PQValue"));

            CreateColumn(ColumnHeaders.Quality.ToString(),          LanguagePack.Instance.Translate("EventViewer_Column_Quality")); 
            CreateColumn(ColumnHeaders.Result.ToString(),           LanguagePack.Instance.Translate("EventViewer_Column_Result")); 
            CreateColumn(ColumnHeaders.Description.ToString(),      LanguagePack.Instance.Translate("EventViewer_Column_Description"));
        }


        /// <summary>
        /// Adds a read-only bound column. VisibleIndex is read after the add, so the first column
        /// gets 1, the second 2 and so on, keeping creation order.
        /// </summary>
        private void CreateColumn(string name, string translation)
        {
            DevExpress.XtraGrid.Columns.GridColumn column = gvViewer.Columns.Add();
            column.Name = name;
            column.Caption = translation;
            column.FieldName = name;
            column.VisibleIndex = gvViewer.Columns.Count;
            column.OptionsColumn.ReadOnly = true;
            column.OptionsColumn.AllowEdit = false;
        }
#endregion

#region Event Handlers
        /// <summary>
        /// Colours Description and Result cells as the grid draws them, by recomputing the style
        /// from the row's event; nothing is done before data is loaded. The event is found through
        /// the row's PhysicalName and ID cells, and rows whose ID is not in _EventsDictionary keep
        /// the default colours.
        /// </summary>
        private void gvViewer_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {


            string text = string.Empty;
            string tooltipText = string.Empty;
            CellStyle style = CellStyle.Normal;

            if (_EventsDictionary.Count == 0) { return; }
            string columnName    =   e.Column.Name;
            // Works because every grid column is named after a ColumnHeaders member.
            ColumnHeaders column = (ColumnHeaders)Enum.Parse(typeof(ColumnHeaders), columnName);

            int  rowhandle = e.RowHandle;
            DataRow row = gvViewer.GetDataRow(rowhandle);

            string physicalName = (string)row[ColumnHeaders.PhysicalName.ToString()];
            int id = int.Parse((string)row[ColumnHeaders.ID.ToString()]);

            if (_EventsDictionary[physicalName].ContainsKey(id) == false) { return; }

            EventBase eventBase = _EventsDictionary[physicalName][id];


            switch (column)
            {
                case ColumnHeaders.Description:
                    GetDescriptionValueAndAppearance(eventBase, out text, out tooltipText, out style);
                    switch (style)
                    {
                        case CellStyle.Normal:
                            e.Appearance.ForeColor = Color.Black;
                            break;

                        case CellStyle.Link:
                            e.Appearance.ForeColor = Color.Blue;
                            // Link cells are blue and underlined; a new Font is built from the
                            // current one each time the cell is styled.
                            e.Appearance.Font = new Font(e.Appearance.Font, FontStyle.Underline);
                            break;

                        case CellStyle.Error:
                            e.Appearance.ForeColor = Color.Red;
                            break;

                        case CellStyle.Interrupted:
                            e.Appearance.ForeColor = Color.Orange;
                            break;
                    }

                    break;

                case ColumnHeaders.Result:
                    GetResultValueAndAppearance(eventBase, out text, out tooltipText, out style);
                    switch (style)
                    {
                        case CellStyle.Normal:
                            e.Appearance.ForeColor = Color.Black;
                            break;

                        case CellStyle.Link:
                            e.Appearance.ForeColor = Color.Blue;
                            e.Appearance.Font = new Font(e.Appearance.Font, FontStyle.Underline);
                            break;

                        case CellStyle.Error:
                            e.Appearance.ForeColor = Color.Red;
                            break;

                        case CellStyle.Interrupted:
                            e.Appearance.ForeColor = Color.Orange;
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// Shows a hand cursor over the Description cell of a detected-file event, as a hint that
        /// it opens. The column and row come from the point under the mouse, while the description
        /// text tested comes from the focused cell. Each failed check resets the cursor to the
        /// default.
        /// </summary>
        private void gvViewer_MouseMove(object sender, MouseEventArgs e)
        {
            DevExpress.XtraGrid.Views.Grid.GridView grid = sender as DevExpress.XtraGrid.Views.Grid.GridView;
            DevExpress.XtraGrid.Views.Grid.ViewInfo.GridHitInfo hitInfo = grid.CalcHitInfo(new Point(e.X, e.Y));

            // Hit-testing outside any data row gives a null row, which is checked below.
            DataRow row = grid.GetDataRow(hitInfo.RowHandle);

            if (hitInfo.Column == null)
            {
                grdEventViewer.Cursor = Cursors.Default;
                return;
            }

            if (hitInfo.Column.Name != ColumnHeaders.Description.ToString())
            {
                grdEventViewer.Cursor = Cursors.Default;
                return;
            }

            if (!(grid.GetFocusedValue() is string))
            {
                grdEventViewer.Cursor = Cursors.Default;
                return;
            }

            if (row == null)
            {
                grdEventViewer.Cursor = Cursors.Default;
                return;
            }

               string description = (string)gvViewer.GetFocusedValue();

            string physicalName = (string)row[ColumnHeaders.PhysicalName.ToString()];
            int id = int.Parse((string)row[ColumnHeaders.ID.ToString()]);

            if (_EventsDictionary[physicalName].ContainsKey(id) == false) { return; }

            EventBase eventBase = _EventsDictionary[physicalName][id];

            if (row != null && string.IsNullOrEmpty(description) == false)
            {
                switch (eventBase.Code)
                {
                    case EventCode.System_File_Detected_In_Folder:
                        grdEventViewer.Cursor = Cursors.Hand;
                            break;

                        default:
                        grdEventViewer.Cursor = Cursors.Default;
                        break;
                }


            }
        }

          /// <summary>
          /// Replaces the column header menu with one item that opens the column customization
          /// form. Only columns left with ShowInCustomizationForm set appear there.
          /// </summary>
          private void gvViewer_ShowGridMenu(object sender, DevExpress.XtraGrid.Views.Grid.GridMenuEventArgs e)
          {
            if (e.Menu is DevExpress.XtraGrid.Menu.GridViewColumnMenu)
            {
                ((DevExpress.Utils.Menu.DXSubMenuItem)e.Menu).Items.Clear();
                DevExpress.Utils.Menu.DXMenuItem item = new DevExpress.Utils.Menu.DXMenuItem(LanguagePack.Instance.Translate("EventViewer_Menu_ChooseColumns"));
                item.Click += new EventHandler(chooseColumnsMenuItem_Click);
                ((DevExpress.Utils.Menu.DXSubMenuItem)e.Menu).Items.Add(item);
            }   
         }
    
          private void chooseColumnsMenuItem_Click(object sender, EventArgs e)
          {
              gvViewer.ShowCustomization();
          }

          /// <summary>
          /// For the StartTime group summary, sets the group's value to the StartTime of its first
          /// data row. With the JobsOnly sort, that is the lowest start-time text in the group.
          /// Other summaries and earlier summary stages are left alone.
          /// </summary>
          private void gvViewer_CustomSummaryCalculate(object sender, DevExpress.Data.CustomSummaryEventArgs e)
          {
            DevExpress.XtraGrid.Views.Grid.GridView view = sender as DevExpress.XtraGrid.Views.Grid.GridView;
            if (e.SummaryProcess == DevExpress.Data.CustomSummaryProcess.Finalize &&
                e.IsGroupSummary && (e.Item as DevExpress.XtraGrid.GridGroupSummaryItem).Tag.ToString() == ColumnHeaders.StartTime.ToString())
            {
                  int dataSourceRowIndex = view.GetDataRowHandleByGroupRowHandle(e.GroupRowHandle);
                  e.TotalValue = view.GetRowCellValue(dataSourceRowIndex, ColumnHeaders.StartTime.ToString());
            }
          }

          /// <summary>
          /// Opens the file behind a detected-file event when its Description cell is
          /// double-clicked, setting up the dialog the same way as OpenFile. The focused cell must
          /// hold non-empty text and the focused column must be Description.
          /// </summary>
          private void gvViewer_DoubleClick(object sender, EventArgs e)
          {
              DataRow row = null;
              row = gvViewer.GetDataRow(gvViewer.FocusedRowHandle);

              if (!(gvViewer.GetFocusedValue() is string))
              {
                  return;
              }

              string description = (string)gvViewer.GetFocusedValue();
              
              string physicalName   =   (string) row[ColumnHeaders.PhysicalName.ToString()];
              int    id             =   int.Parse((string) row[ColumnHeaders.ID.ToString()]);

              EventBase eventBase = _EventsDictionary[physicalName][id];


              if (row != null && string.IsNullOrEmpty(description) == false)
                {
                    switch (eventBase.Code)
                    {
                        case EventCode.System_File_Detected_In_Folder:
                            if (gvViewer.FocusedColumn.Name == ColumnHeaders.Description.ToString())
                            {
                                FileInfo fileInfo = new FileInfo((string)row["Description"]);
                                frmOpenOrSaveFile openForm = new frmOpenOrSaveFile(id, fileInfo.Name);
                                openForm.LoadLanguage();
                                if (this.Component is SolsaVelServerRecord)
                                {
                                    openForm.ServerPhysicalName = this.Component.PhysicalName;
                                }
                                else
                                {
                                    openForm.ServerPhysicalName = this.Component.RelatedServer.PhysicalName;
                                }
                                if (this.Component is SolsaVelSiteRecord)
                                {
                                    openForm.SitePhysicalName = this.Component.PhysicalName;
                                }

                                openForm.ShowDialog(this);
                            }
                            break;

                        default:
                            break;
                    }
                }
          }


          /// <summary>
          /// On a right-click, when the focused row exists and its focused cell holds non-empty
          /// text, rebuilds the context menu for that cell's column and event. In every other case
          /// the menu is hidden.
          /// </summary>
          private void gvViewer_MouseUp(object sender, MouseEventArgs e)
          {
              DataRow row = null;
              row = gvViewer.GetDataRow(gvViewer.FocusedRowHandle);

              if (row == null)
              {
                  cmEventViewer.Hide();
                  return;
              }

              // if right mouse button
              if (e.Button != MouseButtons.Right)
              {
                  cmEventViewer.Hide();
                  return;
              }


              if (!(gvViewer.GetFocusedValue() is string))
              {
                  cmEventViewer.Hide();
                  return;
              }

              string description = (string)gvViewer.GetFocusedValue();

              if (string.IsNullOrEmpty(description))
              {
                  cmEventViewer.Hide();
                  return;
              }


              string physicalName = (string)row[ColumnHeaders.PhysicalName.ToString()];
              int id = int.Parse((string)row[ColumnHeaders.ID.ToString()]);

              EventBase eventBase = _EventsDictionary[physicalName][id];

              ColumnHeaders col = (ColumnHeaders)Enum.Parse(typeof(ColumnHeaders), gvViewer.FocusedColumn.Name);



              BuildContextMenu(col, eventBase.Code);
          }

          /// <summary>
          /// Handler wired up in the designer for the Open file menu item.
          /// </summary>
          private void openFileToolStripMenuItem_Click(object sender, EventArgs e)
          {
              OpenFile();
          }
#endregion
    }
#endregion





}
