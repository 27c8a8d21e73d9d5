/*
 * Builds the caption for one selected parameter in the wizard's selection list and offers a
 * command that hands that parameter back to its owner for removal. The caption is composed once,
 * in the constructor, from the component name plus parts that depend on the parameter's kind and
 * on the display flags passed in, so changing a flag later has no effect on the text. The removal
 * itself is left to the callback the owner supplies.
 */
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.CustomParameter;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Security.Policy;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class SelectedParameterViewModel : BaseNamedViewModel
    {
        public DelegateCommand UnselectGroupItemCommand { get; private set; }
        /// <summary>
        /// The parameter paired with its quantity. It is the source for every caption part and is
        /// also the value passed to the removal callback.
        /// </summary>
        private MeasurementParamBaseWithQuantity _paramWithQuantity;
        private bool _isEnabled;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; RaisePropertyChanged("IsEnabled"); }
        }

        private bool _displayFeeder;
        private string _feederName;
        private string _channelName;
        private string _compName;
        private bool _displayPhase;
        private bool _displayCalcBase;
        private bool _displayQuantity;

        public SelectedParameterViewModel(MeasurementParamBaseWithQuantity paramWithQuantity, bool isEnabled, Action<MeasurementParamBaseWithQuantity> removeParameter, bool displayFeeder, string compName, string feederName, string channelName,  bool displayPhase, bool displayCalcBase, bool displayQuantity) : base("")
        {
            _paramWithQuantity = paramWithQuantity;
            // Set through the property so that bound views receive a change notification.
            IsEnabled = isEnabled;
            _displayFeeder = displayFeeder;
            _compName = compName;
            _feederName = feederName;
            _channelName = channelName;
            _displayPhase = displayPhase;
            _displayCalcBase = displayCalcBase;
            _displayQuantity = displayQuantity;
            InitData();
            // The lambda captures the parameter, so each execution passes this row's parameter to
            // the owner's callback; this class removes nothing itself.
            UnselectGroupItemCommand = new DelegateCommand(() =>
            {
                removeParameter(_paramWithQuantity);
            });
        }
        private void InitData()
        {
            // Each part below is appended directly to the component name as given; no separator is
            // inserted between that name and the first part.
            DisplayName = _compName;
            if (_paramWithQuantity.Parameter is ChannelMeasurementParameter)
            {
                ChannelMeasurementParameter iChannelParam = _paramWithQuantity.Parameter as ChannelMeasurementParameter;
                DisplayName += $"{EnumHelper.Description(iChannelParam.Group)}, {_channelName}";
            }
            else if (_paramWithQuantity.Parameter is NetworkFeederMeasurementParameter)
            {
                NetworkFeederMeasurementParameter iFeederParam = _paramWithQuantity.Parameter as NetworkFeederMeasurementParameter;
                // The feeder name appears only when both the flag is set and the feeder number is
                // non-zero.
                if (_displayFeeder && iFeederParam.FeederNumber != 0)
                {
                    DisplayName += _feederName + ", ";
                }
                // Example: with display feeder on, feeder number 2 and display phase on, the
                // caption becomes component name, then feeder name, ", ", the group description,
                // ", " and the phase description.
                DisplayName += $"{EnumHelper.Description(iFeederParam.Group)}";
                if (_displayPhase)
                {
                    DisplayName += $", {EnumHelper.Description(iFeederParam.Phase)}";
                }
            }
            else if (_paramWithQuantity.Parameter is CustomMeasurementParameter)
            {
                CustomMeasurementParameter iCustomParam = _paramWithQuantity.Parameter as CustomMeasurementParameter;
                // A custom group's own text serves both as the translation key and as its
                // fallback, so an untranslated group is shown unchanged.
                DisplayName += TranslationManager.Instance.TranslateOrSetDefault(iCustomParam.Group, iCustomParam.Group);
            }

            if (_paramWithQuantity.Parameter.IsHarmonicParameter)
            {
                // A harmonic parameter with no harmonic number gets no harmonic suffix at all. For
                // example, number 5 appends ", Harmonic 5", using the default caption.
                if (_paramWithQuantity.Parameter.HarmonicNum.HasValue)
                {
                    DisplayName += ", " + TranslationManager.Instance.TranslateOrSetDefault("Common_HarmonicCaption", "Harmonic") + " " + _paramWithQuantity.Parameter.HarmonicNum.Value.ToString();
                }
            }

            // The calculation base and then the quantity are appended last, each only when its
            // flag is set.
            if (_displayCalcBase)
            {
                DisplayName += $", {EnumHelper.Description(_paramWithQuantity.Parameter.CalcultionBase)}";
            }

            if (_displayQuantity)
            {
                DisplayName += $", {EnumHelper.Description(_paramWithQuantity.Quantity)}";
            }


        }


    }
}
