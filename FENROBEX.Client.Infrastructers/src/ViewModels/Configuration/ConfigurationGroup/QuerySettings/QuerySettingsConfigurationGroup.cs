/*
 * Builds and maintains the ratio-settings group of a configuration screen. On load it fetches the
 * configuration through the configuration service and builds view models: the mode and the
 * primary/secondary PT and CT ratios, a combined V-to-I ratio editor, a neutral-settings checkbox,
 * a waveform-for-sequences checkbox, neutral (residual) counterparts of the four ratios and a
 * neutral V-to-I editor. It then adds them to Parameters on the dispatcher thread. While the
 * neutral checkbox is unchecked, change handlers copy each main ratio into its neutral
 * counterpart; checking it unlocks the neutral entries for separate editing. Changes to the
 * primary/secondary pairs are routed through OnConfigurationChanged, which validates the pair and
 * sets or clears the error state of both sides. The change, validity, update, apply and restore
 * overrides extend the base list behaviour with the editors and checkbox built during load, so
 * they only cover those after LoadConfigurationImpl has run.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;

#endregion

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration.ConfigurationGroup.QuerySettings
{
    public class QuerySettingsConfigurationGroup : ListConfigurationViewModel
    {
        /// <summary>
        /// Descriptors are looked up once from the standard mapping and compared with Equals
        /// throughout the class. They serve as keys both for the static validation set and for the
        /// per-instance view model map.
        /// </summary>
        private static readonly ConfigurationParameterBase _PRM_PT_CONFIGURATION =
            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONF_PT_RATIO_PRI);

        private static readonly ConfigurationParameterBase _SEC_PT_CONFIGURATION =
            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONF_PT_RATIO_SEC);

        private static readonly ConfigurationParameterBase _PRM_CT_CONFIGURATION =
            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONF_CT_RATIO_PRI);

        private static readonly ConfigurationParameterBase _SEC_CT_CONFIGURATION =
            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONF_CT_RATIO_SEC);

        /// <summary>
        /// Residual CT neutral pair; these take part in pair validation and partner clearing like
        /// the main CT and PT pairs.
        /// </summary>
        private static readonly ConfigurationParameterBase _STD_RES_CT_N_PRI =
            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONF_RESID_CT_N_PRI);

        private static readonly ConfigurationParameterBase _STD_RES_CT_N_SEC =
            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONF_RESID_CT_N_SEC);

        /// <summary>
        /// Residual PT neutral pair. Unlike the other three pairs these two are not put into
        /// _ctptMap, so OnConfigurationChanged does not route their changes to ValidatePTCTValues.
        /// </summary>
        private static readonly ConfigurationParameterBase _STD_RES_PT_N_PRI =
            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONF_RESID_PT_N_PRI);

        private static readonly ConfigurationParameterBase _STD_RES_PT_N_SEC =
            StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONF_RESID_PT_N_SEC);

        /// <summary>
        /// Descriptors whose changes trigger pair validation in OnConfigurationChanged; filled once
        /// in the static constructor and shared by all instances.
        /// </summary>
        private static HashSet<ConfigurationParameterBase> _ctptMap;

        /// <summary>
        /// The static field initializers above run before this body, so every descriptor is already
        /// resolved when it is added. Adding the same descriptor twice would leave the set
        /// unchanged.
        /// </summary>
        static QuerySettingsConfigurationGroup()
        {
            _ctptMap = new HashSet<ConfigurationParameterBase>();
            _ctptMap.Add(_PRM_PT_CONFIGURATION);
            _ctptMap.Add(_SEC_PT_CONFIGURATION);
            _ctptMap.Add(_PRM_CT_CONFIGURATION);
            _ctptMap.Add(_SEC_CT_CONFIGURATION);
            _ctptMap.Add(_STD_RES_CT_N_PRI);
            _ctptMap.Add(_STD_RES_CT_N_SEC);
        }

        /// <summary>
        /// Maps each ratio descriptor to the view model built for it in the latest load.
        /// InvalidateParameter finds both sides of a pair through this map, so it has to be rebuilt
        /// whenever Parameters is rebuilt.
        /// </summary>
        private Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel> _ctptParametersMap;
        /// <summary>
        /// Set when the last pair validation in OnConfigurationChanged reported failure and cleared
        /// when it passed; HasInvalidValues reports the group invalid while it is set.
        /// </summary>
        private bool _isPMSCInvalidValid;

        /// <summary>
        /// Phase ratio editor, left null when the response lacks either phase ratio. The neutral
        /// editor below is only built when both neutral ratios are present.
        /// </summary>
        private VToIRationConfigurationViewModel _vToi;
        private VToIRationConfigurationViewModel _vnToi;

        /// <summary>
        /// Hold the CT neutral view models from the latest BuildParameters; either can be null when
        /// that value could not be created.
        /// </summary>
        private ConfigurationParameterViewModel _primaryNeutral;
        private ConfigurationParameterViewModel _secondaryNeutral;

        /// <summary>
        /// Created by every BuildParameters run that gets past the neutral checkbox, with or
        /// without a stored value.
        /// </summary>
        private EnableDisableSequenceParametersAsWaveformViewModel _sequenceParamCheckBox;

        public QuerySettingsConfigurationGroup(BaseDataSourceConfiguration configuration, string groupName,
            Dispatcher dispatcher)
            : base(configuration, groupName, dispatcher)
        {
            // Starting with an empty map means lookups made before the first load find nothing,
            // and InvalidateParameter then does nothing.
            _ctptParametersMap = new Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel>();
        }

        /// <summary>
        /// Does nothing when the parameter has no view model in the map. A valid result clears the
        /// error state on the parameter and on its partner, so correcting either side of a pair
        /// also clears the flag left on the other side by an earlier failure. An invalid result
        /// marks only the changed side.
        /// </summary>
        private void InvalidateParameter(ConfigurationParameterBase parameter, bool isValid)
        {
            ConfigurationParameterViewModel parametr;
            if (_ctptParametersMap.TryGetValue(parameter, out parametr))
            {
                
                if (isValid)
                {
                    parametr.IsInvalid = false;
                    parametr.IsInErrorState = false;
                    parametr.ErrorToolTip = string.Empty;


                    // Each of the six descriptors in _ctptMap is paired with its counterpart:
                    // primary with secondary and back, for CT, PT and the residual CT neutral
                    // pair.
                    ConfigurationParameterBase otherKeyDescriptor = null;
                    if (parameter.Equals(_PRM_CT_CONFIGURATION))
                    {
                        otherKeyDescriptor = _SEC_CT_CONFIGURATION;
                    }
                    else if (parameter.Equals(_SEC_CT_CONFIGURATION))
                    {
                        otherKeyDescriptor = _PRM_CT_CONFIGURATION;
                    }
                    else if (parameter.Equals(_PRM_PT_CONFIGURATION))
                    {
                        otherKeyDescriptor = _SEC_PT_CONFIGURATION;
                    }
                    else if (parameter.Equals(_SEC_PT_CONFIGURATION))
                    {
                        otherKeyDescriptor = _PRM_PT_CONFIGURATION;
                    }
                    else if (parameter.Equals(_STD_RES_CT_N_PRI))
                    {
                        otherKeyDescriptor = _STD_RES_CT_N_SEC;
                    }
                    else if (parameter.Equals(_STD_RES_CT_N_SEC))
                    {
                        otherKeyDescriptor = _STD_RES_CT_N_PRI;
                    }

                    ConfigurationParameterViewModel other;

                    if (_ctptParametersMap.TryGetValue(otherKeyDescriptor, out other))
                    {
                        other.IsInvalid = false;
                        other.IsInErrorState = false;
                        other.ErrorToolTip = string.Empty;
                    }
                }
                else
                {
                    // Marking an error never touches the partner, so only the field that was just
                    // edited shows the tooltip.
                    parametr.IsInvalid = true;
                    parametr.IsInErrorState = true;

                    // The CT message covers only the main CT pair; every other parameter, the
                    // residual CT pair included, gets the PT message.
                    if (parameter.Equals(_PRM_CT_CONFIGURATION) || parameter.Equals(_SEC_CT_CONFIGURATION))
                    {
                        parametr.ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault(
                            "Inf_QuerySettings_ErrorMessage_CT_PRM_ShouldBeGreateThanSec",
                            "Primary CT should be greater than secondary");
                    }
                    else
                    {
                        parametr.ErrorToolTip = TranslationManager.Instance.TranslateOrSetDefault(
                            "Inf_QuerySettings_ErrorMessage_PT_PRM_ShouldBeGreateThanSec",
                            "Primary PT should be greater than secondary");
                    }
                }
            }
        }

        private bool Validate(ConfigurationParameterBase primary, ConfigurationParameterBase sec)
        {
            return true;
        }

        /// <summary>
        /// Routes the changed parameter to Validate together with the primary and secondary
        /// descriptors of its own pair, so both sides are checked whichever one changed. A
        /// parameter outside the four pairs returns true, and an exception is logged and also
        /// yields true.
        /// </summary>
        private bool ValidatePTCTValues(ConfigurationParameterBase parameter)
        {
            try
            {
                if (parameter.Equals(_PRM_CT_CONFIGURATION) || parameter.Equals(_SEC_CT_CONFIGURATION))
                {
                    return Validate(_PRM_CT_CONFIGURATION, _SEC_CT_CONFIGURATION);
                }

                if (parameter.Equals(_PRM_PT_CONFIGURATION) || parameter.Equals(_SEC_PT_CONFIGURATION))
                {
                    return Validate(_PRM_PT_CONFIGURATION, _SEC_PT_CONFIGURATION);
                }

                if (parameter.Equals(_STD_RES_CT_N_PRI) || parameter.Equals(_STD_RES_CT_N_SEC))
                {
                    return Validate(_STD_RES_CT_N_PRI, _STD_RES_CT_N_SEC);
                }


                if (parameter.Equals(_STD_RES_PT_N_PRI) || parameter.Equals(_STD_RES_PT_N_SEC))
                {
                    return Validate(_STD_RES_PT_N_PRI, _STD_RES_PT_N_SEC);
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
            return true;
        }

        /// <summary>
        /// Subscribed to every ratio view model built in this class. Events already flagged invalid
        /// are ignored, so the pair state stays as it was until a valid value arrives. Example: an
        /// edit to secondary CT is in _ctptMap, so ValidatePTCTValues checks the CT pair, the
        /// result is stored in _isPMSCInvalidValid, and InvalidateParameter updates the view
        /// models.
        /// </summary>
        protected override void OnConfigurationChanged(object sender, ConfigurationUpdateArgs e)
        {
            if (e.IsInvalid)
            {
                return;
            }

            bool validate = true;
            if (_ctptMap.Contains(e.Parameter))
            {
                validate = ValidatePTCTValues(e.Parameter);
                _isPMSCInvalidValid = !validate;
                InvalidateParameter(e.Parameter, validate);
            }
        }

        /// <summary>
        /// Adds the group's own editors to the base check. The phase editor only counts while it is
        /// editable; the neutral editor and the sequence checkbox count whenever they report a
        /// change.
        /// </summary>
        public override bool IsConfigurationChanged()
        {
            return base.IsConfigurationChanged() || (_vToi != null && _vToi.IsEditable && _vToi.IsChanged) ||
                   (_vnToi != null && _vnToi.IsChanged) || (_vnToi != null && _vnToi.IsChanged)
                || (_sequenceParamCheckBox != null && _sequenceParamCheckBox.IsChanged);

        }

        /// <summary>
        /// Order matters. The old parameters are cleared first, the configuration is awaited, and a
        /// non-OK status shows the error and returns with the list left empty. Only after
        /// BuildParameters has filled Parameters can the ratio view models be indexed from it.
        /// </summary>
        protected override async Task LoadConfigurationImpl(BaseDataSourceConfiguration dsConf)
        {
            ClearParameters();
            var responce = await this.ConfigurationService.GetConfiguration(this.Configuration);

            if (responce.ResponseStatus != PQZStatus.OK)
            {
                this.VisualState = CommonUI.Enums.WizardVisualState.Error;
                this.NotificationMessage = responce.ResponseStatus.Description();
                return;
            }

            BuildParameters(responce.Response);
            this.NotificationMessage = string.Empty;
            this.VisualState = CommonUI.Enums.WizardVisualState.Normal;

            try
            {
                // Resetting first keeps entries from a previous load from pointing at discarded
                // view models.
                _ctptParametersMap.Clear();
                _ctptParametersMap = new Dictionary<ConfigurationParameterBase, ConfigurationParameterViewModel>();
                // Only the six descriptors listed below are indexed, and an indexer write means a
                // later item with the same descriptor replaces an earlier one. Items that are not
                // ConfigurationParameterViewModel are skipped.
                for (int i = 0; i < this.Parameters.Count; i++)
                {
                    var item = this.Parameters[i] as ConfigurationParameterViewModel;
                    if (item != null)
                    {
                        if (item.Parameter.Equals(_PRM_PT_CONFIGURATION))
                        {
                            _ctptParametersMap[_PRM_PT_CONFIGURATION] = item;
                        }
                        else if (item.Parameter.Equals(_SEC_PT_CONFIGURATION))
                        {
                            _ctptParametersMap[_SEC_PT_CONFIGURATION] = item;
                        }
                        else if (item.Parameter.Equals(_PRM_CT_CONFIGURATION))
                        {
                            _ctptParametersMap[_PRM_CT_CONFIGURATION] = item;
                        }
                        else if (item.Parameter.Equals(_SEC_CT_CONFIGURATION))
                        {
                            _ctptParametersMap[_SEC_CT_CONFIGURATION] = item;
                        }
                        else if (item.Parameter.Equals(_STD_RES_CT_N_PRI))
                        {
                            _ctptParametersMap[_STD_RES_CT_N_PRI] = item;
                        }
                        else if (item.Parameter.Equals(_STD_RES_CT_N_SEC))
                        {
                            _ctptParametersMap[_STD_RES_CT_N_SEC] = item;
                        }


                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Assembles every element of the group into a local list and adds that list to Parameters
        /// in one dispatcher call, so the display order is the order in which elements are appended
        /// here. It also wires the handlers that tie neutral values to the main ratios and to the
        /// neutral checkbox. Any exception is logged, and the list is not added if the failure
        /// happens before the final dispatcher call.
        /// </summary>
        protected override void BuildParameters(IEnumerable<IClientConfigurationParameterAndValue> responce)
        {
            EnableDisableNeutralSettingsViewModel eds;

            ConfigurationParameterViewModel res_n_pt_pri;
            ConfigurationParameterViewModel res_n_pt_sec;
            ConfigurationParameterViewModel res_n_ct_pri;
            ConfigurationParameterViewModel res_n_ct_sec;
            ConfigurationParameterViewModel primaryCt;
            ConfigurationParameterViewModel secCt;
            ConfigurationParameterViewModel primaryPT;
            ConfigurationParameterViewModel secPT;

            try
            {
                // The response is flattened into a container keyed by parameter, so every later
                // step can look values up by descriptor.
                var elemetns = new List<IConfigurationElement>();
                ConfigurationParameterAndValueContainer responseContainer = new ConfigurationParameterAndValueContainer();
                foreach (var item in responce)
                {
                    responseContainer.Add(item.ConfigurationParameter, item.ConfigurationValue);
                }

                // The mode and the four main ratios come first, in this order. A descriptor that
                // is missing from the response is skipped without a placeholder.
                var toCreate = new List<StandardConfigurationEnum>();
                toCreate.Add(StandardConfigurationEnum.CONF_CONFIGURATION_MODE);
                toCreate.Add(StandardConfigurationEnum.CONF_PT_RATIO_PRI);
                toCreate.Add(StandardConfigurationEnum.CONF_PT_RATIO_SEC);
                toCreate.Add(StandardConfigurationEnum.CONF_CT_RATIO_PRI);
                toCreate.Add(StandardConfigurationEnum.CONF_CT_RATIO_SEC);


                foreach (StandardConfigurationEnum stndrd in toCreate)
                {
                    CreateParameter(elemetns, stndrd, responseContainer);
                }
                // CreateParameter appends only when the parameter is in the response, so each
                // ratio parameter is looked up by its descriptor and is null when missing.
                primaryPT = FindParameter(elemetns, _PRM_PT_CONFIGURATION);
                secPT = FindParameter(elemetns, _SEC_PT_CONFIGURATION);
                primaryCt = FindParameter(elemetns, _PRM_CT_CONFIGURATION);
                secCt = FindParameter(elemetns, _SEC_CT_CONFIGURATION);


                ConfigurationParameterBase phC = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONF_VPH_RATIO);
                ConfigurationParameterBase phS = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONF_IPH_RATIO);

                ConfigurationParameterAndValue confParamAndValueVph;
                ConfigurationParameterAndValue confParamAndValueIph;


                if (responseContainer.TryGetValue(phC, out confParamAndValueVph)
                    && responseContainer.TryGetValue(phS, out confParamAndValueIph))
                {
                    VToIRationConfigurationViewModel vToi = new VToIRationConfigurationViewModel(
                        confParamAndValueIph.ConfigurationParameter,
                        confParamAndValueIph.ConfigurationValue,
                        confParamAndValueVph.ConfigurationParameter,
                        confParamAndValueVph.ConfigurationValue
                        , this.IsEditable);
                    _vToi = vToi;
                    elemetns.Add(vToi);
                }
                
                // The neutral checkbox is always created. It can only be used when the group is
                // editable, and it starts unchecked until the difference checks below set it.
                eds = new EnableDisableNeutralSettingsViewModel();
                eds.IsEnabled = this.IsEditable;
                elemetns.Add(eds);

                // When the response has no readable bool for this setting, the checkbox defaults
                // to checked.
                bool useWaveForm;
                if (responseContainer.TryGetConfigurationValue<bool>(StandardConfigurationEnum.CONF_USE_WAVEFORM_FOR_SEQUENCES, out useWaveForm))
                {
                    _sequenceParamCheckBox = new EnableDisableSequenceParametersAsWaveformViewModel(useWaveForm);
                }
                else
                {
                    _sequenceParamCheckBox = new EnableDisableSequenceParametersAsWaveformViewModel(true);

                }


                // Unlike the neutral checkbox, this one is enabled whether or not the group is
                // editable.
                _sequenceParamCheckBox.IsEnabled = true;
                elemetns.Add(_sequenceParamCheckBox);



                // Neutral parameters are built after their main ratios because each can be seeded
                // from its main value. Any of them can be null when neither the response nor the
                // main ratio supplies a value.
                res_n_pt_pri = CreateNeutralConfiguration(elemetns, responseContainer, primaryPT, StandardConfigurationEnum.CONF_RESID_PT_N_PRI);
                res_n_pt_sec = CreateNeutralConfiguration(elemetns, responseContainer, secPT, StandardConfigurationEnum.CONF_RESID_PT_N_SEC);
                res_n_ct_pri = CreateNeutralConfiguration(elemetns, responseContainer, primaryCt, StandardConfigurationEnum.CONF_RESID_CT_N_PRI);
                res_n_ct_sec = CreateNeutralConfiguration(elemetns, responseContainer, secCt, StandardConfigurationEnum.CONF_RESID_CT_N_SEC);

                // Stored neutrals that already differ from their main ratio mean they were set
                // separately, so the checkbox starts checked and the values stay separate.
                // Example: primary CT 100 with primary neutral CT 50 gives checked; a neutral
                // seeded from its main compares equal and leaves it unchecked.
                if (NeutralDiffers(primaryCt, res_n_ct_pri)
                    || NeutralDiffers(secCt, res_n_ct_sec)
                    || NeutralDiffers(primaryPT, res_n_pt_pri)
                    || NeutralDiffers(secPT, res_n_pt_sec))
                {
                    eds.IsChecked = true;
                }

                // While unchecked, every edit of a main ratio is copied into its neutral
                // counterpart. The handler reads eds.IsChecked when the event fires, so toggling
                // the checkbox later changes the behaviour without rewiring.
                if (primaryPT != null)
                    primaryPT.UpdateValueEvent += (o, a) =>
                    {
                        if (!eds.IsChecked)
                        {
                            res_n_pt_pri.SetValue(a.Value, true);
                        }
                    };
                if (secPT != null)
                    secPT.UpdateValueEvent += (o, a) =>
                    {
                        if (!eds.IsChecked)
                        {
                            res_n_pt_sec.SetValue(a.Value, true);
                        }
                    };
                if (primaryCt != null)
                    primaryCt.UpdateValueEvent += (o, a) =>
                    {
                        if (!eds.IsChecked)
                        {
                            res_n_ct_pri.SetValue(a.Value, true);
                        }
                    };
                if (secCt != null)
                    secCt.UpdateValueEvent += (o, a) =>
                    {
                        if (!eds.IsChecked)
                        {
                            res_n_ct_sec.SetValue(a.Value, true);
                        }
                    };

                _primaryNeutral = res_n_ct_pri;
                _secondaryNeutral= res_n_ct_sec;

                // The neutral V-to-I editor needs both neutral ratios in the response; otherwise
                // _vnToi is not set in this build and no element is appended.
                ConfigurationParameterBase stindVCNS = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONF_VCNS_RATIO);
                ConfigurationParameterBase stindICNS = StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CONF_ICNS_RATIO);


                ConfigurationParameterAndValue confParamAndValueVc;
                ConfigurationParameterAndValue confParamAndValueIc;

                if (responseContainer.TryGetValue(stindVCNS, out confParamAndValueVc)
                    && responseContainer.TryGetValue(stindICNS, out confParamAndValueIc))
                {

                    BaseValue currentSecNeutral;
                    BaseValue currentPRimNeutral;

                    // A stored double is wrapped as a REAL8 value so that it can be compared with
                    // the phase editor's values and passed to the neutral editor.
                    double currentPrimNeutralCurrent;
                    if (!responseContainer.TryGetConfigurationValue<double>(stindVCNS, out currentPrimNeutralCurrent))
                    {
                        // This fallback takes the phase ratio when it was built, else the value
                        // from the response.
                        currentPRimNeutral = _vToi != null ? _vToi.VValue : (BaseValue)confParamAndValueVc.ConfigurationValue;
                    }
                    else
                    {
                        currentPRimNeutral = new FENROBEXValue<double>(currentPrimNeutralCurrent, FENROBEXType.REAL8);
                    }
                    double currentSecNeutralCurrent;
                    if (!responseContainer.TryGetConfigurationValue<double>(stindICNS, out currentSecNeutralCurrent))
                    {
                        currentSecNeutral = _vToi != null ? _vToi.IValue : (BaseValue)confParamAndValueIc.ConfigurationValue;
                    }
                    else
                    {
                        currentSecNeutral = new FENROBEXValue<double>(currentSecNeutralCurrent, FENROBEXType.REAL8);
                    }

                    // A neutral ratio that differs from the phase ratio also turns the checkbox
                    // on. Example: phase I 5 and neutral I 1 gives checked, even when every
                    // neutral parameter matched its main one.
                    if (_vToi != null && (!currentSecNeutral.Equals(_vToi.IValue) 
                        || !currentPRimNeutral.Equals(_vToi.VValue)))
                    {
                        eds.IsChecked = true;
                    }

                    // Editability is applied only after both difference checks, so it matches the
                    // final checkbox state.
                    if (res_n_ct_pri != null) res_n_ct_pri.IsEditable = eds.IsChecked;
                    if (res_n_ct_sec != null) res_n_ct_sec.IsEditable = eds.IsChecked;
                    if (res_n_pt_pri != null) res_n_pt_pri.IsEditable = eds.IsChecked;
                    if (res_n_pt_sec != null) res_n_pt_sec.IsEditable = eds.IsChecked;

                    // The neutral editor is editable only while the checkbox is checked, the same
                    // as the neutral parameters.
                    VToIRationConfigurationViewModel vNToi = new VToIRationConfigurationViewModel(
                    confParamAndValueIc.ConfigurationParameter,
                    currentSecNeutral,
                    confParamAndValueVc.ConfigurationParameter,
                    currentPRimNeutral,
                    eds.IsChecked);
                    if (_vToi != null)
                    {
                        _vToi.ValueChanged += (o, a) =>
                        {
                            if (eds.IsChecked)
                            {
                                return;
                            }
                            if (o == _vToi.IConfiguration)
                            {
                                _vnToi.SetIValue(_vToi.IValue);
                            }
                            else
                            {
                                _vnToi.SetVValue(_vToi.VValue);
                            }
                        };
                    }

                    _vnToi = vNToi;
                    elemetns.Add(vNToi);
                }
                // Checking the box unlocks the neutral parameters and the neutral editor.
                // Unchecking locks them again, resets each neutral to the current value of its
                // main ratio and copies the phase ratios into the neutral editor, so the two sides
                // are back in step. The outer test only looks at res_n_ct_pri; any exception
                // inside is logged and not thrown.
                eds.CheckedChanged += (o, a) =>
                {
                    if (res_n_ct_pri != null)
                    {
                        try
                        {
                            res_n_ct_pri.IsEditable = eds.IsChecked;
                            res_n_ct_sec.IsEditable = eds.IsChecked;
                            res_n_pt_pri.IsEditable = eds.IsChecked;
                            res_n_pt_sec.IsEditable = eds.IsChecked;
                            _vnToi.IsEditable = eds.IsChecked;

                            // Invalidate runs after the editability change, so each view model
                            // refreshes with its new state.
                            res_n_ct_pri.Invalidate();
                            res_n_ct_sec.Invalidate();
                            res_n_pt_pri.Invalidate();
                            res_n_pt_sec.Invalidate();

                            if (!eds.IsChecked)
                            {
                                res_n_ct_pri.SetNewValue(primaryCt.Value);
                                res_n_ct_pri.ValidateChange();
                                res_n_ct_sec.SetNewValue(secCt.Value);
                                res_n_ct_sec.ValidateChange();

                                res_n_pt_pri.SetNewValue(primaryPT.Value);
                                res_n_pt_pri.ValidateChange();
                                res_n_pt_sec.SetNewValue(secPT.Value);
                                 res_n_pt_sec.ValidateChange();

                                _vnToi.SetIValue(_vToi.IValue);
                                _vnToi.SetVValue(_vToi.VValue);
                            }
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                        }
                    }
                };
                // Invoke is synchronous, so Parameters already holds every element when
                // BuildParameters returns. LoadConfigurationImpl relies on this when it indexes
                // the ratio view models right after the call.
                this.Dispatcher.Invoke((() => this.Parameters.AddRange(elemetns)));
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Builds the neutral counterpart of a main ratio parameter. When the response has no
        /// double value for it and the main parameter exists, the neutral parameter is seeded from
        /// the main parameter's current value, so a meter without stored neutral values starts in
        /// step. Either way, when created, it is appended to the element list and hooked to change
        /// validation.
        /// </summary>
        private ConfigurationParameterViewModel CreateNeutralConfiguration(List<IConfigurationElement> elemetns, ConfigurationParameterAndValueContainer cpv,
            ConfigurationParameterViewModel originalValue, StandardConfigurationEnum stndrdConf)
        {
            ConfigurationParameterViewModel resT;

            ConfigurationParameterBase residualConfigurationParameter =
                StandardConfigurationMapping.Instance.GetParameterBase(stndrdConf);
            double currentResValue;
            // Seeding happens only when the stored neutral value cannot be read as a double and
            // the main ratio exists. Example: no residual CT primary in the response and primary
            // CT at 200 gives a neutral of 200 with status OK. In every other case CreateParameter
            // decides, and it returns null when the descriptor is also absent from the response.
            if (!cpv.TryGetConfigurationValue<double>(residualConfigurationParameter, out currentResValue) && originalValue != null)
            {
                resT =
                    ConfigurationParameterFactory.CreateParameter(
                        new ClientConfigurationParameterAndValue(residualConfigurationParameter, originalValue.Value,
                            PQZStatus.OK));

                // The neutral parameter gets the same change handler as the ratios, so its edits
                // reach pair validation when its descriptor is in _ctptMap.
                resT.UpdateValueEvent += OnConfigurationChanged;
                resT.Invalidate();

                elemetns.Add(resT);
            }
            else
            {
                resT = CreateParameter(elemetns, stndrdConf, cpv);
            }

            return resT;
        }

        /// <summary>
        /// Returns null and appends nothing when the descriptor is not in the response. Otherwise
        /// the new view model is subscribed to OnConfigurationChanged, invalidated once so that it
        /// shows its initial state, and appended to the list.
        /// </summary>
        private ConfigurationParameterViewModel CreateParameter(List<IConfigurationElement> elemetns,
            StandardConfigurationEnum confEnum, ConfigurationParameterAndValueContainer cpv)
        {
            var conf = StandardConfigurationMapping.Instance.GetParameterBase(confEnum);
            ConfigurationParameterViewModel retVal = null;
            ConfigurationParameterAndValue cpav;
            if (cpv.TryGetValue(conf, out cpav))
            {
                retVal =
                    ConfigurationParameterFactory.CreateParameter(
                        new ClientConfigurationParameterAndValue(cpav,
                            false, true));
                retVal.UpdateValueEvent += this.OnConfigurationChanged;
                retVal.Invalidate();
                elemetns.Add(retVal);
            }
            return retVal;
        }

        /// <summary>
        /// Checks are made in order and stop at the first failure: base parameters, then the last
        /// pair validation, then the phase editor, then the neutral editor. Editors count only
        /// while editable. InvalidMessage is set only when an input is empty; otherwise the group
        /// reports invalid and leaves the message unchanged.
        /// </summary>
        public override bool HasInvalidValues()
        {
            if (base.HasInvalidValues())
            {
                return true;
            }

            if (_isPMSCInvalidValid)
            {
                return true;
            }
            if (_vToi != null && _vToi.IsEditable && _vToi.IsInvalid)
            {
                if (_vToi.IStringValue == string.Empty || _vToi.VStringValue == string.Empty)
                {
                    this.InvalidMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                }
                return true;
            }

            if (_vnToi != null && _vnToi.IsEditable && _vnToi.IsInvalid)
            {
                if (_vToi.IStringValue == string.Empty || _vToi.IValue == null)
                {
                    this.InvalidMessage = TranslationManager.Instance.TranslateOrSetDefault("Inf_InputValidation_NullIsNotAllowed", "Null is not allowed");
                }
                return true;
            }
            return false;
        }

        public override ChangedConfigurationsBase GetUpdatedValues()
        {
            var tuple = base.GetUpdatedValues() as ComponentChangedConfiguration;
            if (tuple != null)
            {
                if (_vToi != null && _vToi.IsChanged)
                {
                    tuple.UpdatedValues.Add(_vToi.VConfiguration, _vToi.VValue);
                    tuple.UpdatedValues.Add(_vToi.IConfiguration, _vToi.IValue);
                }

                if ( _vnToi != null && _vnToi.IsChanged)
                {
                    tuple.UpdatedValues.Add(_vnToi.VConfiguration, _vnToi.VValue);
                    tuple.UpdatedValues.Add(_vnToi.IConfiguration, _vnToi.IValue);
                }

                if (_sequenceParamCheckBox != null && _sequenceParamCheckBox.IsChanged)
                {
                    tuple.UpdatedValues.Add(StandardConfigurationEnum.CONF_USE_WAVEFORM_FOR_SEQUENCES,
                        new FENROBEXValue<bool>(this._sequenceParamCheckBox.IsChecked, FENROBEXType.BOOL));
                }
            }
            return tuple;
        }

        /// <summary>
        /// After the base accepts the new values, the checkbox's current value becomes its new
        /// initial value and its change flag is cleared, so IsConfigurationChanged no longer
        /// reports it. The editors accept their own values.
        /// </summary>
        public override void ApplyNewValues(IEnumerable<ConfigurationParameterBase> notUpdatedValues)
        {
            base.ApplyNewValues(notUpdatedValues);
            if (_sequenceParamCheckBox != null)
            {
                _sequenceParamCheckBox.IsChanged = false;
                _sequenceParamCheckBox.InitValue = _sequenceParamCheckBox.Value;
            }

            if (_vToi != null)
            {
                _vToi.ApplyNewValues();
            }

            if (_vnToi != null)
            {
                _vnToi.ApplyNewValues();
            }
            
        }

        /// <summary>
        /// Like ApplyNewValues, this restores only the ratio view models that were built during
        /// load.
        /// </summary>
        public override void RestoreOldValues()
        {
            base.RestoreOldValues();
            if (_vToi != null)
            {
                _vToi.LoadOldValues();
            }
            if (_vnToi != null)
            {
                _vnToi.LoadOldValues();
            }
        }

        /// <summary>
        /// Returns the first ratio view model in the list whose descriptor equals the one given, or
        /// null when none matches.
        /// </summary>
        private static ConfigurationParameterViewModel FindParameter(List<IConfigurationElement> elemetns, ConfigurationParameterBase parameter)
        {
            return elemetns.OfType<ConfigurationParameterViewModel>().FirstOrDefault(p => p.Parameter.Equals(parameter));
        }

        /// <summary>
        /// Returns false when either side is null, so a missing main or neutral parameter never
        /// turns the neutral checkbox on.
        /// </summary>
        private static bool NeutralDiffers(ConfigurationParameterViewModel main, ConfigurationParameterViewModel neutral)
        {
            return main != null && neutral != null && !main.Value.Equals(neutral.Value);
        }
    }
}
