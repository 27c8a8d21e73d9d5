/*
 * Builds the text and figures that describe one capacitor group's reactive power. The constructor
 * takes the measured reactive power, the capacitor nominal voltage, the warning level and optional
 * configurations and a measured voltage, and works out the group impedance from the nameplate and
 * from the measurement, the per-unit ratio between them and the reactive power referred to the
 * network nominal voltage. ValueStr then turns these into the string that is bound for display. In
 * percent mode it also stores PercentageValue as a side effect. With IsQTotalInRelativeMode set, a
 * supplied total percentage replaces the computed per-unit value and changes how ValueStr is
 * built.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Solution;
using FENROBEX.Translator;
using System;
using FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.PowerQuality.Enums;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.G3
{
	public class GroupValueViewModel : NotificationObject
	{
		public GroupValueViewModel(float val, float groupRelativeValue, float groupWarning, SolutionConfigurations solutionsConfs = null, GroupConfigurations groupConfs = null, MeasurementParameterAndValue measuredVoltage = null, bool valueInPercent = false, bool isQTotalInRelativeMode = false, float networkMeasured = 0, float qtotalPercentage = 0)
		{
			// Goes through the property setter, so a ValueStr change notification is raised even
			// during construction.
			this.ExceededPerUnitTotal = false;
            // float.MinValue stays in these fields when no usable measured voltage is passed in.
            this._impedance = float.MinValue;
            this._qRelativeToNominal = float.MinValue;
		    // Must be set before the end of the constructor, which reads the backing field to
		    // decide whether PerUnit is overridden.
		    IsQTotalInRelativeMode = isQTotalInRelativeMode;
		    _groupConfs = groupConfs;
			Value = val;
			CapacitorVoltageNominal = groupRelativeValue;
			GroupWarning = groupWarning;

			if (measuredVoltage != null && measuredVoltage.MeasurementValue != null)
			{
				// Only a float-typed measurement is accepted; any other value type leaves
				// MeasuredVoltage at 0 and skips the impedance step.
				var _voltage = measuredVoltage.MeasurementValue as FENROBEXValue<float>;
			    if (_voltage != null)
			    {
			        MeasuredVoltage = _voltage.Value;
			        // Impedance is V²/Q. A Value of 0 gives an infinite float here rather than an
			        // exception.
			        _impedance = MeasuredVoltage * MeasuredVoltage /
			                     Value;
			        if (solutionsConfs != null)
			        {
			            float voltNominal = solutionsConfs.NetworkVoltageNominal;
			            _qRelativeToNominal = voltNominal * voltNominal /
			                                  _impedance; // Q relative to nominal
			        }
			    }
			}
			ValueInPercent = valueInPercent;
			_solutionsConfs = solutionsConfs;
			this._networkMeasured = networkMeasured;
		    this._qtotalPercentage = qtotalPercentage;
			if (solutionsConfs != null)
			{
				NetworkVoltageNominal = solutionsConfs.NetworkVoltageNominal;
			    if (groupConfs != null)
			    {
			        GroupReactivePowerNominal = groupConfs.ReactivePowerNominal;
			        // Nameplate impedance is Vc² / (Qnom·1000). For example, with Vc = 400 and
			        // Qnom = 50 this is 160000 / 50000 = 3.2.
			        GroupZc = CapacitorVoltageNominal*
			                  CapacitorVoltageNominal/(GroupReactivePowerNominal*1000f);
			        // Reactive power the nameplate impedance would draw at network nominal
			        // voltage, divided by 1000 so it is on the same scale as ReactivePowerNominal.
			        GroupReactivePowerAtNetworkNominalVoltage = NetworkVoltageNominal*
			                                                    NetworkVoltageNominal/
			                                                    GroupZc/1000f;
			        // With no measured voltage, MeasuredVoltage is 0, so this is 0 and the
			        // per-unit block below is skipped, leaving PerUnit and QRelativeToNominal at
			        // 0.
			        GroupZcFromDFRMeasure = MeasuredVoltage*MeasuredVoltage/Value;
			        if (GroupZcFromDFRMeasure != 0)
			        {
			            // Ratio of nameplate impedance to measured impedance, as a percentage.
			            // Measuring 400 V and 50000 gives 3.2, so PerUnit = 3.2 / 3.2 · 100 = 100.
			            PerUnit = GroupZc/GroupZcFromDFRMeasure*100f;
			            // Measured impedance referred to network nominal voltage. With 400 V
			            // nominal and 3.2, this is 160000 / 3.2 = 50000. ValueStr shows this in
			            // percent mode.
			            QRelativeToNominal = NetworkVoltageNominal*NetworkVoltageNominal/
			                                 GroupZcFromDFRMeasure;
			        }
			    }

			}

            // In relative mode the supplied total percentage replaces whatever PerUnit was
            // computed above.
            if (_isQTotalInRelativeMode)
		    {
		        PerUnit = qtotalPercentage;
            }
		}

        private float _value;

		public float Value
		{
			get { return _value; }
			set
			{
				_value = value;
				// ValueStr is derived from _value, so both bindings are refreshed.
				RaisePropertyChanged("Value", "ValueStr");
			}
		}
		/// <summary>
		/// Setting this raises no change notification, so bound views do not refresh when it
		/// changes.
		/// </summary>
		public float MeasuredVoltage
		{
			get
			{
				return _measuredVoltageValue;
			}
			set
			{
				_measuredVoltageValue = value;
			}
		}
		private float _measuredVoltageValue;
        
		public bool ExceededPerUnitTotal
		{
			get { return this._exceededPerUnitTotal; }
			// Raises only ValueStr, so a bound display is asked to re-read the formatted text.
			set { this._exceededPerUnitTotal = value; this.RaisePropertyChanged("ValueStr"); }
		}
		private bool _exceededPerUnitTotal;
        
		public float NetworkVoltageNominal { get; set; }
		public float GroupZc { get; set; }
		public float GroupZcFromDFRMeasure { get; set; }
		public float GroupReactivePowerAtNetworkNominalVoltage { get; set; }
		public float PerUnit { get; set; }
		public float QRelativeToNominal { get; set; }



		public float GroupReactivePowerNominal
		{
			get { return _groupReactivePowerNominal; }
			set { _groupReactivePowerNominal = value; }
		}

		private float _groupReactivePowerNominal;

		public float CapacitorVoltageNominal
		{
			get { return _capacitorVoltageNominal; }
			set { _capacitorVoltageNominal = value; RaisePropertyChanged("CapacitorVoltageNominal"); }
		}

		private float _capacitorVoltageNominal;

		public float GroupWarning
		{
			get
			{
				return _groupWarning;
			}
			set
			{
				_groupWarning = value;
				RaisePropertyChanged("GroupWarning");
			}
		}
		private float _groupWarning;
		public bool ValueInPercent { get; set; }

	    public bool IsQTotalInRelativeMode
	    {
	        get { return _isQTotalInRelativeMode; }
	        set { _isQTotalInRelativeMode = value; }
	    }

	    public float PercentageValue { get; set; }

	    /// <summary>
	    /// Returns empty for NaN. Outside percent mode it is the raw value in var. In percent mode
	    /// it is "Q / percent", where Q and percent depend on relative mode.
	    /// </summary>
	    public string ValueStr
		{
			get
			{
				if (float.IsNaN(_value))
				{
					return string.Empty;
				}
				if (!ValueInPercent)
				{
					return NumericFormatUtils.Format(_value,
				EnumHelper.Description(UnitsEnum.Var),
				LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
				LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
				}
				else
				{
					// The sign is dropped, so a negative reactive power gives the same percentage
					// as its magnitude.
					var bb = Math.Abs(_value);
					var val = bb;
					if (_groupConfs != null)
					{
						try
						{
							var groupCNom = _groupConfs.CapacitorNominal;
							var a = groupCNom*groupCNom;
							var v = MeasuredVoltage*MeasuredVoltage;
							// A nonzero network measurement takes priority over the group's own
							// measured voltage as the reference voltage.
							if (_networkMeasured != 0)
							{
								v = _networkMeasured*_networkMeasured;
							}
						    var b = a/v;
							var x = bb;
							var y = Math.Abs((_groupConfs.ReactivePowerNominal/1000f));
						    if (_isQTotalInRelativeMode)
						    {
						        // In relative mode the nominal is tripled before the division, so
						        // the same value gives one third of the percentage.
						        y = y*3f;
						    }
							var z = x / y;
							
							// (Cnom² / V²) · (|Q| / |Qnom/1000|). The result is stored in
							// PercentageValue and is not part of the returned string.
							val = b * z;
							this.PercentageValue = val;
						}
						catch (Exception exception)
						{
							UILoggerUtils.LogException(exception);
						}
					}
					var simpleValue =NumericFormatUtils.Format(QRelativeToNominal,
													 EnumHelper.Description(UnitsEnum.Var),
													 LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
													 LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);

				    // Non-relative mode shows QRelativeToNominal next to |PerUnit|, both worked
				    // out in the constructor.
				    if (!_isQTotalInRelativeMode)
				    {
				        return simpleValue + " / " +
                             NumericFormatUtils.Format(Math.Abs(PerUnit),
                                 EnumHelper.Description(UnitsEnum.STD_PERCENT),
                                 LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                                 LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces)
                            ;
				    }
				    else
				    {
				        // In relative mode a zero total percentage shows only "0 var" and does not
				        // show the value itself.
				        if (_qtotalPercentage != 0)
				        {
				            simpleValue = NumericFormatUtils.Format(_value,
				                EnumHelper.Description(UnitsEnum.Var),
				                LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
				                LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);

                            return simpleValue + " / " +
                             NumericFormatUtils.Format(Math.Abs(_qtotalPercentage),
                                 EnumHelper.Description(UnitsEnum.STD_PERCENT),
                                 LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                                 LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces)
                            ;
				        }
                        return
                            NumericFormatUtils.Format(0,
                                EnumHelper.Description(UnitsEnum.Var),
                                LocalizationSettings.Instance.NumberFormatSettings.GetCulture(),
                                LocalizationSettings.Instance.NumberFormatSettings.NumbersDecimalPlaces);
				    }

					
				}

			}

		}
		private float _impedance;
		SolutionConfigurations _solutionsConfs;
		private GroupConfigurations _groupConfs;
	    private float _qRelativeToNominal;
	    private bool _isQTotalInRelativeMode;
		private float _networkMeasured;
	    private float _qtotalPercentage;
	}

}
