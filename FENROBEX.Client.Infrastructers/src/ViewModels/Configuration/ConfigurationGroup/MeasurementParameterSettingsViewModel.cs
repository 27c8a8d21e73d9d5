/*
 * Holds the fetching-method choice for one group of measurement parameters. It exposes an option
 * list and a selected option, which a view binds through AvailableMethods and FetchingMethod.
 * Compliance codes and event entries mark the parameter as required. Adding one runs OnSet, which
 * removes the two do-not-calculate options and may push a calculating method onto the group.
 * Removing the last one runs OnUnset, which restores those options and the group's earlier method.
 * _resetOptions blocks the FetchingMethod setter while the list is rebuilt, and
 * FetchingMethodChanged lets other instances follow this one, as OnTenMinutesChanged does.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup
{
    public class MeasurementParameterSettingsViewModel : NotificationObject
    {
        private ParametersOfUnitGroupedByCalculationAndParameterGroup _group;
        private OptionViewModel<FetchingMethodEnum> _selected;
        /// <summary>
        /// These two fields keep the do-not-calculate option objects created by FillOptions, so
        /// OnSet and OnUnset can remove and re-add the same instances. Each stays null when the
        /// group does not offer that method.
        /// </summary>
        private OptionViewModel<FetchingMethodEnum> _noFetchNoCalcOption;
        private OptionViewModel<FetchingMethodEnum> _noneAndDeleteCalcOption;
        private const string TRANSLATE_COMPLIANCE_CODE_PATTERN = "Common_ComplianceCodePattern_";
        /// <summary>
        /// A set, so adding the same compliance code twice leaves a single entry.
        /// </summary>
        private HashSet<string> _compliancesRequeredThisParameter;

        private ObservableCollection<OptionViewModel<FetchingMethodEnum>> _options;
        /// <summary>
        /// While this is true, the FetchingMethod setter returns at once. Selection writes that
        /// arrive while the list is being changed are therefore not copied onto the group.
        /// </summary>
        private bool _resetOptions;
        private bool _isReadonly;
        /// <summary>
        /// Keyed by the event tuple's Item1. The Item2 text is what the tooltip lists, and a
        /// repeated key overwrites its text.
        /// </summary>
        private Dictionary<int, string> _requredForEventsMap;
        /// <summary>
        /// Read only to look up the RMS half-cycle group when a G5 group picks its method.
        /// </summary>
        private Dictionary<CalculationAndGroupKey, ParametersOfUnitGroupedByCalculationAndParameterGroup> _componentMeasurementsParametersMap;

        public MeasurementParameterSettingsViewModel(ParametersOfUnitGroupedByCalculationAndParameterGroup group,
            bool isReadonly, Dictionary<CalculationAndGroupKey, ParametersOfUnitGroupedByCalculationAndParameterGroup> componentMeasurementsParametersMap)
        {
            _group = group;
            _componentMeasurementsParametersMap = componentMeasurementsParametersMap;
            _compliancesRequeredThisParameter = new HashSet<string>();
            _options = new ObservableCollection<OptionViewModel<FetchingMethodEnum>>();
            _requredForEventsMap = new Dictionary<int, string>();

            // With a null group, Group and CalcBase keep their defaults, IsEmpty is true, and
            // AvailableMethods and FetchingMethod return null.
            if (group != null)
            {
                Group = group.Key.Group;
                CalcBase = group.Key.Calc;
            }

            FillOptions();
            _isReadonly = isReadonly;

        }

        public bool IsEnabled
        {
            get
            {
                // True only when the group is editable, the isReadonly argument was true, and at
                // least one option exists.
                return _group != null && _group.IsEditable && _isReadonly && _options != null && _options.Count > 0;
            }
        }

        public void AddComplianceRequeredThisParameter(string code, bool notify = true)
        {
            _compliancesRequeredThisParameter.Add(code);
            // OnSet runs even when the code was already present.
            OnSet(notify);
        }

        public void RemoveComplianceRequiredThisParameter(string code)
        {
            _compliancesRequeredThisParameter.Remove(code);
            // OnUnset runs even when the code was absent. It changes the options only once no
            // compliance code or event requirement remains.
            OnUnset();
        }

        public bool UsedByCompliance
        {
            get
            {
                return _compliancesRequeredThisParameter.Count > 0 || _requredForEventsMap.Count > 0;
            }
        }

        internal void SetAsRequredByEvent(Tuple<int, string> e, bool notify = true)
        {
            // The indexer adds or replaces, so re-registering the same event id updates its text
            // instead of throwing.
            _requredForEventsMap[e.Item1] = e.Item2;
            OnSet(notify);
        }

        internal void UnsetAsRequiredByEvent(Tuple<int, string> e)
        {
            _requredForEventsMap.Remove(e.Item1);
            OnUnset();
        }

        /// <summary>
        /// Exceptions from the removal are swallowed, and the finally block always lowers
        /// _resetOptions again.
        /// </summary>
        private void RemoveNoneOption()
        {
            _resetOptions = true;
            try
            {
                if (_noFetchNoCalcOption != null)
                {
                    _options.Remove(_noFetchNoCalcOption);
                }
                if (_noneAndDeleteCalcOption != null)
                {
                    _options.Remove(_noneAndDeleteCalcOption);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                _resetOptions = false;
            }
        }

        private void FillOptions()
        {
            if (_group == null)
            {
                return;
            }
            _resetOptions = true;
            _options.Clear();

            if (_group.FetchingMethod.HasValue)
            {
                // A group transferred from the server gets a single selected option for that
                // method. No do-not-calculate options are recorded in this case.
                if (_group.FetchingMethod.Value == FetchingMethodEnum.TransferedFromServer)
                {
                    string display2 = EnumHelper.Description(_group.FetchingMethod.Value);
                    _options.Add(new OptionViewModel<FetchingMethodEnum>(display2, _group.FetchingMethod.Value, true));
                    _selected = _options[_options.Count - 1];
                    return;
                }
            }

            // Builds one option per available method, in order. For example, with methods
            // [CalculateHistoricalByServer, DoNotCalculateHistoricalFromServer] and the group set
            // to the second, two options are built. The second is both selected and kept as
            // _noFetchNoCalcOption.
            if (_group.AvailableMethods != null && _group.AvailableMethods.Count() > 0)
            {
                foreach (FetchingMethodEnum fme in _group.AvailableMethods)
                {
                    string display = EnumHelper.Description(fme);
                    _options.Add(new OptionViewModel<FetchingMethodEnum>(display, fme, true));

                    if (fme == FetchingMethodEnum.DoNotCalculateHistoricalFromServer)
                    {
                        _noFetchNoCalcOption = _options[_options.Count - 1];
                    }

                    if (fme == FetchingMethodEnum.DoNotCalculatAndDeleteHistoricalData)
                    {
                        _noneAndDeleteCalcOption = _options[_options.Count - 1];
                    }

                    if (_options.Count > 0 && _group.FetchingMethod.HasValue)
                    {
                        // If the group's current method is not among the available ones, _selected
                        // keeps its earlier value, which is null on the first fill.
                        if (_group.FetchingMethod.Value == fme)
                        {
                            _selected = _options[_options.Count - 1];
                        }
                    }
                }
            }

            _resetOptions = false;
        }

        private void SetToolTip()
        {
            // Priority is compliance codes first, then events, then the selected option's name.
            // With none of these the tooltip is empty.
            string tooltip = string.Empty;
            if (this._compliancesRequeredThisParameter.Count > 0)
            {
                tooltip = BuilListOfComplianceUseThisParameter();
            }
            else if (_requredForEventsMap.Count > 0)
            {
                tooltip = BuildRequredByEventsToolTip();
            }
            else if (_selected != null)
            {
                tooltip = _selected.DisplayName;
            }
            ToolTip = tooltip;
        }

        private string BuildRequredByEventsToolTip()
        {
            // The result is the prefix followed by every event text plus a comma, in dictionary
            // enumeration order. The last character is then dropped. With texts "Dip" and "Swell"
            // the result is "This parameter required by Dip,Swell". The caller uses this only when
            // the map is non-empty, so the dropped character is the trailing comma.
            string toolTip = TranslationManager.Instance.TranslateOrSetDefault("Common_ComplianceRequeredThisParameterMessagePattern", "This parameter required by ");
            foreach (string v in _requredForEventsMap.Values)
            {
                toolTip += v + ",";
            }
            toolTip = toolTip.Remove(toolTip.Length - 1, 1);
            return toolTip;
        }

        private string BuilListOfComplianceUseThisParameter()
        {
            string tooltip = TranslationManager.Instance.TranslateOrSetDefault("Common_ComplianceRequeredThisParameterMessagePattern", "This parameter required by ");

            foreach (string code in _compliancesRequeredThisParameter)
            {
                // Each code is translated through the key TRANSLATE_COMPLIANCE_CODE_PATTERN plus
                // the code, falling back to the raw code.
                string complianData = TranslationManager.Instance.TranslateOrSetDefault(TRANSLATE_COMPLIANCE_CODE_PATTERN + code, code);
                tooltip += complianData + ",";
            }
            tooltip = tooltip.Remove(tooltip.Length - 1, 1);
            return tooltip;
        }

        /// <summary>
        /// Any match found by the loop is then replaced: a new option copying the given name and
        /// value is always appended and selected. A null argument clears the selection. The group's
        /// method is not changed here.
        /// </summary>
        internal void ApplyFetchingMethodOf10Min(OptionViewModel<FetchingMethodEnum> fetchingMethod)
        {
            try
            {
                if (fetchingMethod != null)
                {
                    foreach (OptionViewModel<FetchingMethodEnum> optionModel in _options)
                    {
                        if (optionModel.Value == fetchingMethod.Value)
                        {
                            _selected = optionModel;
                            break;
                        }
                    }
                    OptionViewModel<FetchingMethodEnum> opt = new OptionViewModel<FetchingMethodEnum>(fetchingMethod.DisplayName, fetchingMethod.Value, true);
                    _options.Add(opt);
                    _selected = opt;
                }
                else
                {
                    _selected = null;
                }
            }
            catch (Exception)
            {
            }
        }

        private void OnSet(bool notify)
        {
            // Only the two do-not-calculate options are taken out; every other option stays.
            RemoveNoneOption();
            if (IsParameterShouldBeSigned() && _options.Count > 0 && _group != null && !_group.ContainsAutoMethods())
            {
                // The group is overridden only when nothing calculating is selected. A selection
                // that already calculates is kept as it is.
                if (_selected == null || _selected.Value == FetchingMethodEnum.DoNotCalculatAndDeleteHistoricalData
                    || _selected.Value == FetchingMethodEnum.DoNotCalculateHistoricalFromServer)
                {
                    // After RemoveNoneOption, index 0 is the first remaining option, which becomes
                    // the fallback choice.
                    _selected = _options[0];

                    if (_group.IsG5)
                    {
                        //Selecting Historical
                        int idx = -1;
                        for (int i = 0; i < _options.Count; i++)
                        {
                            if (_options[i].Value == FetchingMethodEnum.GetHistoricalAndCompareToRMSHalfCycle)
                            {
                                idx = i;
                                break;
                            }
                        }

                        // A G5 group picks GetHistoricalAndCompareToRMSHalfCycle instead of option
                        // 0 only if it offers that method and the RMS half-cycle group also uses
                        // it.
                        if (idx >= 0 && IsRMSHalfCycleSetToFetchHistorical())
                        {
                            _selected = _options[idx];
                        }
                    }

                    if (_group != null)
                    {
                        _group.ApplyMethodDefinedByExternal(_selected.Value, notify);
                    }
                }
            }

            SetToolTip();
            // With notify false the event is skipped, but the property-change notifications below
            // are still raised.
            if (notify)
            {
                FetchingMethodChanged?.Invoke(this, EventArgs.Empty);
            }
            RaisePropertyChanged("UsedByCompliance", "FetchingMethod", "ToolTip");
        }

        private bool IsRMSHalfCycleSetToFetchHistorical()
        {
            ParametersOfUnitGroupedByCalculationAndParameterGroup rms;
            // Returns false when the map has no RMS half-cycle entry or that group has no method
            // set.
            if (this._componentMeasurementsParametersMap.TryGetValue(new CalculationAndGroupKey(CalculationBase.RMS_Half_Cycle, "RMS"), out rms))
            {
                if (!rms.FetchingMethod.HasValue)
                {
                    return false;
                }
                return rms.FetchingMethod.Value == FetchingMethodEnum.GetHistoricalAndCompareToRMSHalfCycle;
            }
            return false;
        }

        internal void SetFetchingByDependency(FetchingMethodEnum fme)
        {
            // The list is replaced by exactly one option, and values outside the three known cases
            // fall back to "Do not calculate". This does not set _resetOptions, does not update
            // the group, and raises no FetchingMethodChanged.
            _options.Clear();
            switch (fme)
            {
                case FetchingMethodEnum.DoNotCalculateHistoricalFromServer:
                    _options.Add(new OptionViewModel<FetchingMethodEnum>("Do not calculate", FetchingMethodEnum.DoNotCalculateHistoricalFromServer, true));
                    break;
                case FetchingMethodEnum.CalculateHistoricalByServer:
                    _options.Add(new OptionViewModel<FetchingMethodEnum>("Calculate historical by PQ server", FetchingMethodEnum.CalculateHistoricalByServer, true));
                    break;
                case FetchingMethodEnum.DoNotCalculatAndDeleteHistoricalData:
                    _options.Add(new OptionViewModel<FetchingMethodEnum>("Do not calculate and delete historical data", FetchingMethodEnum.DoNotCalculatAndDeleteHistoricalData, true));
                    break;
                default:
                    _options.Add(new OptionViewModel<FetchingMethodEnum>("Do not calculate", FetchingMethodEnum.DoNotCalculateHistoricalFromServer, true));
                    break;

            }
            _selected = _options[0];
            RaisePropertyChanged("FetchingMethod");
        }

        private bool IsParameterShouldBeSigned()
        {
            // Uses the same condition as UsedByCompliance.
            return (_compliancesRequeredThisParameter.Count > 0 || _requredForEventsMap.Count > 0);
        }

        private void OnUnset()
        {
            if (_requredForEventsMap.Count == 0 && _compliancesRequeredThisParameter.Count == 0 && _group != null && !_group.ContainsAutoMethods())
            {
                // Looks at _options[_options.Count - 1] only when the list is not empty.
                if (!_options.Contains(_noFetchNoCalcOption) && (_options.Count == 0 || _options[_options.Count - 1].Value != FetchingMethodEnum.DoNotCalculateHistoricalFromServer)
                    && _noFetchNoCalcOption != null)
                {
                    // add the none and calc
                    _options.Add(_noFetchNoCalcOption);
                }

                // Each stored option is re-added only if it is absent and the list does not
                // already end with that value. It is appended at the end.
                if (!_options.Contains(_noneAndDeleteCalcOption) && (_options.Count == 0 || _options[_options.Count - 1].Value !=
                    FetchingMethodEnum.DoNotCalculatAndDeleteHistoricalData) && _noneAndDeleteCalcOption != null)
                {
                    // add the delete and calc
                    _options.Add(_noneAndDeleteCalcOption);
                }

                // back to be undefined
                _group.FetchingMethod = _group.OldFetchingMethod;

                // The group has been reset to OldFetchingMethod, the last choice recorded by the
                // setter. The selection moves to the option with that value, and it stays
                // unchanged if no option matches.
                if (_group.FetchingMethod.HasValue && FetchingMethod != null)
                {
                    if (FetchingMethod.Value != _group.FetchingMethod.Value)
                    {
                        foreach (OptionViewModel<FetchingMethodEnum> v in _options)
                        {
                            if (v.Value == _group.FetchingMethod.Value)
                            {
                                _selected = v;
                            }
                        }
                    }
                }
            }

            SetToolTip();
            // Unlike OnSet, this always raises the change event.
            FetchingMethodChanged?.Invoke(this, EventArgs.Empty);
            RaisePropertyChanged("UsedByCompliance", "FetchingMethod", "ToolTip");
        }

        public string ToolTip
        {
            get;
            set;
        }

        public bool IsChanged
        {
            get;
            set;
        }

        public bool IsEmpty
        {
            get
            {
                return _group == null;
            }
        }

        public ObservableCollection<OptionViewModel<FetchingMethodEnum>> AvailableMethods
        {
            get
            {
                if (_group == null)
                {
                    return null;
                }
                return _options;
            }
        }

        public OptionViewModel<FetchingMethodEnum> FetchingMethod
        {
            get
            {
                if (_group == null)
                {
                    return null;
                }
                return _selected;
            }
            set
            {
                if (_resetOptions) // do not change fetching methods ed.
                {
                    return;
                }

                if (_group != null)
                {
                    // A non-null choice is written to both FetchingMethod and OldFetchingMethod,
                    // so a later OnUnset returns to it. Null clears only FetchingMethod. The
                    // change event is raised with null arguments, and IsChanged stays true until
                    // ApplyNewValue or RestoreOldValues.
                    _selected = value;
                    if (value == null)
                    {
                        _group.FetchingMethod = null;
                    }
                    else
                    {
                        _group.FetchingMethod = _selected.Value;
                        _group.OldFetchingMethod = _selected.Value;
                    }

                    if (FetchingMethodChanged != null)
                    {
                        FetchingMethodChanged(this, null);
                    }
                    IsChanged = true;
                    RaisePropertyChanged("IsChanged");
                }
            }
        }

        /// <summary>
        /// Meant as a FetchingMethodChanged handler. It copies the sender's selection into this
        /// instance through ApplyFetchingMethodOf10Min.
        /// </summary>
        public void OnTenMinutesChanged(object sender, EventArgs e)
        {
            MeasurementParameterSettingsViewModel tenMinutes = sender as MeasurementParameterSettingsViewModel;
            if (tenMinutes != null)
            {
                ApplyFetchingMethodOf10Min(tenMinutes.FetchingMethod);
                RaisePropertyChanged("FetchingMethod");
            }
        }

        public bool CanBeRecalculated()
        {
            return _group != null && _group.CanBeRecalculated();
        }

        public event EventHandler FetchingMethodChanged;

        public bool IsAutoCalc
        {
            get
            {
                return _group != null && _group.AutoRecalcMethod();
            }
        }

        public string Group
        {
            get;
            set;
        }

        public FENROBEX.Data.Measurements.Enums.CalculationBase CalcBase
        {
            get;
            set;
        }

        public bool HasOnlyOneOption
        {
            get
            {
                // This counts the group's AvailableMethods, not _options, so options removed or
                // added by OnSet and OnUnset do not affect it.
                return _group != null && _group.AvailableMethods != null && _group.AvailableMethods.Count() == 1;
            }
        }


        public void ApplyNewValue()
        {
            this.IsChanged = false;
            RaisePropertyChanged("IsChanged");
        }

        internal void RestoreOldValues()
        {
            try
            {
                // The selection moves to the option matching the group's current method, or is
                // cleared when the group has none. A null group throws here, and the exception is
                // swallowed.
                if (_group.FetchingMethod != null)
                {
                    foreach (OptionViewModel<FetchingMethodEnum> methodOp in this._options)
                    {
                        if (methodOp.Value == this._group.FetchingMethod)
                        {
                            this._selected = methodOp;
                            break;
                        }
                    }

                }
                else
                {
                    this._selected = null;
                }
                this.IsChanged = false;
                this.RaisePropertyChanged("FetchingMethod", "IsChanged");

            }
            catch (Exception)
            {
            }
        }
    }
}
