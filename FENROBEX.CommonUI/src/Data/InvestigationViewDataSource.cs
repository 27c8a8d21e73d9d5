using FENROBEX.CommonUI.Enums.Investigation;
using FENROBEX.Data.Measurements;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace FENROBEX.CommonUI.Data
{
    /// <summary>
    /// A logical class defining an Investigation View on which different Visuals can be viewed.
    /// </summary>
    public class InvestigationViewDataSource : ICloneable
    {
        private string _displayName;
        private SyncInterval _resolution;
        private bool _isSelected;
        private bool _isContainerSelected;

        /// <summary>
        /// Public Ctor
        /// </summary>
        /// <param name="viewDsiplayType"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <param name="resolution"></param>
        public InvestigationViewDataSource(ViewDisplayType viewDsiplayType, PQZDateTime startTime, PQZDateTime endTime, SyncInterval resolution)
        {
            ID = Guid.NewGuid();
            IsDisplayNameDeafault = true;
            ViewType = viewDsiplayType;
            StartTime = startTime;
            EndTime = endTime;
            _resolution = resolution;
            ChartsContainer = new List<ChartDataSourceBase>();
            // The sync object starts unsynced and spans the same start and end as the view itself.
            TimeSyncObj = new TimeSyncObject();
            TimeSyncObj.IsSyncWithData = false;
            TimeSyncObj.StartTimeOfData = startTime;
            TimeSyncObj.EndTimeOfData = endTime;
        }

        /// <summary>
        /// Protected CTor
        /// </summary>
        /// <param name="other"></param>
        protected InvestigationViewDataSource(InvestigationViewDataSource other)
        {
            ID = Guid.NewGuid();
            // A clone gets a fresh, empty TimeRanges instead of the source's entries; the public
            // constructor leaves it null.
            TimeRanges = new Dictionary<Guid, Tuple<PQZDateTime, PQZDateTime, Color, string>>();
            // The name and its default flag are copied together so a clone of a default-named view
            // can still be renamed by SetDefaultName.
            _displayName = other._displayName;
            IsDisplayNameDeafault = other.IsDisplayNameDeafault;
            StartTime = other.StartTime;
            EndTime = other.EndTime;
            // Time sync, resolution and display settings are cloned, so changing them on the copy
            // does not affect the source; ViewDisplaySettings must be non-null here or the cast
            // call throws.
            TimeSyncObj = (TimeSyncObject)other.TimeSyncObj.Clone();
            _resolution = (SyncInterval)other.Resolution.Clone();
            ViewDisplaySettings = (ViewDisplaySettings)other.ViewDisplaySettings.Clone();
            ViewType = other.ViewType;
            _isSelected = other.IsSelected;
            // The parent investigation and slave view are shared by reference, not cloned, so the
            // copy reads the same components as the source.
            ParentInvestigationDataSource = other.ParentInvestigationDataSource;
            SlaveDataSource = other.SlaveDataSource;
            ChartsContainer = new List<ChartDataSourceBase>();
            // Each chart is cloned and re-parented to this view so the copied charts refer to the
            // new view rather than the source.
            if (other.ChartsContainer != null && other.ChartsContainer.Count != 0)
            {
                foreach (ChartDataSourceBase chartDataSource in other.ChartsContainer)
                {
                    ChartDataSourceBase newDataSource = (ChartDataSourceBase)chartDataSource.Clone();
                    newDataSource.ParentViewDataSource = this;
                    ChartsContainer.Add(newDataSource);
                }
            }
        }

        #region Properties

        public InvestigationDataSource ParentInvestigationDataSource { get; set; }

        public InvestigationViewDataSource SlaveDataSource { get; set; }

        /// <summary>
        /// Renew timeRanges info only when setting up Density Bar Chart sources
        /// </summary>
        public Dictionary<Guid, Tuple<PQZDateTime, PQZDateTime, Color, string>> TimeRanges { get; set; }
        /// <summary>
        /// Gets a unique id identifying the current view
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// Returns the view type for the object.
        /// </summary>
        public ViewDisplayType ViewType { get; private set; }

        public ViewDisplaySettings ViewDisplaySettings { get; set; }

        /// <summary>
        /// Get/Set of external display name for this view, i.e. what will be displayed to the user.
        /// </summary>
        public string ExportDisplayName { get; set; }

        /// <summary>
        /// Gets/Sets whether this view is selected in the navigator or not.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
            }
        }

        /// <summary>
        /// //This path related to multiple selection, and user selected multiple panes. Flag indicate a pane,
        /// which is not the one currently being edit. Elements will be added or removed depend on user action.
        /// </summary>
        public bool IsContainerSelected
        {
            get
            {
                return _isContainerSelected;
            }
            set
            {
                _isContainerSelected = value;
            }
        }

        /// <summary>
        /// Get/Set of external display name for this view, i.e. what will be displayed to the user.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                if (value != _displayName)
                {
                    _displayName = value;
                    IsDisplayNameDeafault = false;
                }
            }
        }

        /// <summary>
        /// Gets the boolean representing whether this view display name is a default name.
        /// </summary>
        public bool IsDisplayNameDeafault { get; private set; }

        /// <summary>
        /// //The range which the Display start time selected to display
        /// </summary>
        public PQZDateTime StartTime { get; set; }

        /// <summary>
        /// //The range which the Display end time selected to display
        /// </summary>
        public PQZDateTime EndTime { get; set; }

        public TimeSyncObject TimeSyncObj { get; set; }

        /// <summary>
        /// //The resolution which the display should be by
        /// </summary>
        public SyncInterval Resolution
        {
            get
            {
                return _resolution;
            }
            set
            {
                // The field is assigned before pushing it down because
                // SetResolutionToAllParameters reads _resolution.
                _resolution = value;
                //SetResoultionToAllParameters
                SetResolutionToAllParameters();
            }
        }

        //Get Investigation's flatten id components.
        public HashSet<Tuple<string, Guid>> SelectedComponents
        {
            get
            {
                // Null when no parent investigation is set; otherwise a fresh copy of the parent's
                // components on every read.
                HashSet<Tuple<string, Guid>> toRet = null;
                if (ParentInvestigationDataSource != null)
                {
                    toRet = ParentInvestigationDataSource.GetInvestigationComponents();
                }
                return toRet;
            }
        }
        #endregion Properties

        #region ChildCharts
        public List<ChartDataSourceBase> ChartsContainer { get; private set; }

        #endregion ChildCharts

        public void SetDefaultName(int nextValidFreeSheetIndex)
        {
            // Writes the field directly so IsDisplayNameDeafault stays true; with index 2 and no
            // translation the result is "View 2".
            _displayName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_DefaultInvestigationViewTabCaption", "View") + " " +
                                nextValidFreeSheetIndex.ToString();
        }

        public void SetResolutionToAllParameters()
        {
            foreach (ChartDataSourceBase chart in ChartsContainer)
            {
                // Real-time waveform charts keep their own resolution and never receive the view's
                // interval.
                if (chart.ChartType != Enums.ChartDisplayType.RealTimeWaveform)
                {
                    chart.SetResolution(_resolution);
                }
            }
        }

        public object Clone()
        {
            // Goes through the copy constructor, so the clone gets a new ID and its own chart
            // copies.
            return new InvestigationViewDataSource(this);
        }
    }
}
