/*
 * Represents one supported event as a selectable row. It tracks the event's running mode and the
 * compliance codes that require the event. IsSelected is derived from the mode, true only for
 * CalculateAndFetchFromDevice, and IsEnabled returns the read-only flag; both setters ignore
 * writes. EventMode records the user's choice. AddCompliance can force a forbidden event not
 * generated by the device to calculate, and RemoveCompliance brings back the user's choice once no
 * code requires the event. RestoreOldValue returns to the mode set at construction, and
 * ApplyNewValue clears only the changed flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Events.Utility;
using FENROBEX.Data.Measurements;
using FENROBEX.Translator;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class SupportedEventViewModel : PQSelectableObjectBase
    {
        private const string TRANSLATE_COMPLIANCE_CODE_PATTERN = "Common_ComplianceCodePattern_";
        private HashSet<string> _complianceRequredThisCodes;
        private bool _runningOnComponents;
        private bool _isReadOnly;
        private EventRunningOfComponentMode _eventMode;
        private EventRunningOfComponentMode _selectedByUserEventMode;
        /// <summary>
        /// Mode at construction, the target of RestoreOldValue; nothing else in this class changes
        /// it.
        /// </summary>
        private EventRunningOfComponentMode _initialValue;
        private bool _generatedByDevice;
        private bool _isChanged;

        public SupportedEventViewModel(string displayName, int eventID, bool generatedByDevice, 
            bool runningOnComponents, bool isReadOnly, HashSet<MeasurementParameterBase> parameters)
            : base(displayName, false, isReadOnly)
        {
            EventID = eventID;
            this._complianceRequredThisCodes = new HashSet<string>();
            this._runningOnComponents = runningOnComponents;
            this._generatedByDevice = generatedByDevice;
            this._isReadOnly = isReadOnly;
            // An event running on components starts as CalculateAndFetchFromDevice, otherwise as
            // Forbidden; the false passed to the base has no effect because IsSelected is
            // overridden.
            this._eventMode = runningOnComponents ? EventRunningOfComponentMode.CalculateAndFetchFromDevice : EventRunningOfComponentMode.Forbidden;
            this._selectedByUserEventMode = _eventMode;
            this.RequiredParameter = parameters;
            this._initialValue = _eventMode;
        }

        public HashSet<MeasurementParameterBase> RequiredParameter { get; set; }

        public EventRunningOfComponentMode EventMode
        {
            get
            {
                return this._eventMode;
            }
            set
            {
                // The flag compares with the previous mode, not the initial one: starting
                // Forbidden, setting Calculate gives true, and setting Calculate again gives
                // false.
                _isChanged = !(_eventMode == value);
                _eventMode = value;
                _selectedByUserEventMode = value;
                // Moving to Forbidden also clears RecalcRequired.
                if (_eventMode == EventRunningOfComponentMode.Forbidden && RecalcRequired)
                {
                    RecalcRequired = false;
                }
                this.RaisePropertyChanged(nameof(IsChanged), nameof(IsRecalcEnabled));
                FireEventChanged();
            }
        }

        public IEnumerable<ValueAndDescription> EventModeValues
        {
            get
            {
                // For user-created event types the same enum list is returned, but the "Fetch from
                // device" entry is relabeled "Do not calculate". That entry is found by its
                // translated text, and First throws if no description matches it.
                bool isEventCreatedByUser = EventsDataUtility.IsEventTypeCreatedByUser((uint)this.EventID);
                if (isEventCreatedByUser)
                {
                    IList<ValueAndDescription> modes = EnumHelper.GetAllValuesAndDescriptions<EventRunningOfComponentMode>().ToList();
                    modes.First(x => x.Description == TranslationManager.Instance.Translate("Inf_PQ_EventsFetchedFromDeviceMode", "Fetch from device").ToString()).Description = TranslationManager.Instance.Translate("Inf_PQ_EventsDoNotCalculateMode", "Do not calculate").ToString();
                    return modes;
                }
                return EnumHelper.GetAllValuesAndDescriptions<EventRunningOfComponentMode>();
            }
        }

        public int EventID { get; set; }
        public string ToolTip { get; set; }


        public bool UsedByCompliance
        {
            get
            {
                return this._complianceRequredThisCodes.Count > 0;
            }
        }

        public override bool IsEnabled
        {
            get
            {
                // Returns the isReadOnly constructor argument as stored.
                return this._isReadOnly;
            }

            set
            {

            }
        }

        public override bool IsSelected
        {
            get
            {
                return this._eventMode== EventRunningOfComponentMode.CalculateAndFetchFromDevice;
            }

            set
            {

            }
        }
        public bool IsRecalcEnabled
        {
            get
            {
                // Recalculation is offered only when that flag is set and the mode is
                // CalculateAndFetchFromDevice.
                return this._isReadOnly && (this._eventMode == EventRunningOfComponentMode.CalculateAndFetchFromDevice);
            }
        }
        public bool IsChanged
        {
            get
            {
                return _isChanged;
            }
        }


        private void SetToolTip()
        {
            string tooltip = string.Empty;
            if (this._complianceRequredThisCodes.Count > 0)
            {
                // The tooltip stays empty while no compliance code requires this event.
                tooltip = this.BuilListOfComplianceUseThisParameter();
            }
            this.ToolTip = tooltip;
        }


        /// <summary>
        /// Appends each translated compliance name followed by a comma, then strips the last
        /// character. For example, codes A and B without translations give the prefix followed by
        /// "A,B".
        /// </summary>
        private string BuilListOfComplianceUseThisParameter()
        {
            string message = TranslationManager.Instance.TranslateOrSetDefault("Common_ComplianceRequeredThisParameterMessagePattern", "This parameter required by ");
            foreach (string complianceCode in _complianceRequredThisCodes)
            {
                string complianceName = TranslationManager.Instance.TranslateOrSetDefault(TRANSLATE_COMPLIANCE_CODE_PATTERN + complianceCode, complianceCode);
                message += complianceName + ",";
            }

            message = message.Remove(message.Length - 1,1);
            return message;
        }

        public void RestoreOldValue()
        {
            // Compliance codes and the last user choice are left untouched.
            this._eventMode = this._initialValue;
            _isChanged = false;
            this.RaisePropertyChanged(nameof(IsEnabled), nameof(IsSelected), nameof(EventMode), nameof(UsedByCompliance), nameof(ToolTip), nameof(IsRecalcEnabled), nameof(IsChanged));
        }

        public void RemoveCompliance(string complianceCode)
        {
            // A code that was never added is ignored.
            if (_complianceRequredThisCodes.Contains(complianceCode))
            {
                _complianceRequredThisCodes.Remove(complianceCode);
                this.SetToolTip();
                if(_complianceRequredThisCodes.Count == 0)
                {
                    // Once no code requires the event, the mode goes back to the user's last
                    // choice, and the changed flag is measured against the initial mode.
                    _eventMode = this._selectedByUserEventMode;
                    _isChanged = !(this._initialValue == _eventMode);
                    this.RaisePropertyChanged(nameof(IsEnabled), nameof(IsSelected), nameof(EventMode), nameof(UsedByCompliance), nameof(ToolTip), nameof(IsRecalcEnabled), nameof(IsChanged));
                }
            }

        }

        public void AddCompliance(string complianceCode, bool onInit = false) 
        {
            // Null or empty codes are ignored; a duplicate code is not stored twice but still
            // refreshes the tooltip and notifications.
            if (!string.IsNullOrEmpty(complianceCode))
            {
                this._complianceRequredThisCodes.Add(complianceCode);
                // During initialization the requirement is recorded without changing the mode.
                if (!onInit)
                {
                    // Only events not generated by the device that are currently Forbidden are
                    // forced on. The user's choice is not overwritten, so RemoveCompliance can
                    // restore it.
                    if (_generatedByDevice == false && this._eventMode == EventRunningOfComponentMode.Forbidden)
                    {
                        this._eventMode = EventRunningOfComponentMode.CalculateAndFetchFromDevice;
                        _isChanged = !(this._initialValue == _eventMode);
                    }
                }
                this.SetToolTip();
                this.RaisePropertyChanged(nameof(IsEnabled), nameof(IsSelected), nameof(EventMode), nameof(UsedByCompliance), nameof(ToolTip), nameof(IsRecalcEnabled), nameof(IsChanged));
            }

        }

        public void ApplyNewValue()
        {
            // The initial mode is kept, so a later RestoreOldValue still returns to the mode set
            // at construction.
            _isChanged = false;
            RaisePropertyChanged(nameof(IsChanged));
        }
    }
}
