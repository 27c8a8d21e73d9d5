/*
 * Wraps one selected measurement parameter for display in the export wizard. It provides a
 * readable name, an IsEnabled flag that raises change notices, and a command that hands the
 * parameter to a callback the caller supplies. The name is built once in the constructor, based on
 * the parameter's concrete type. For any other parameter type, DisplayName stays null.
 */
using System;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels
{
	public class SelectedParameterViewModelExportWizard : NotificationObject
	{
		private bool _isEnabled;

		public string DisplayName { get; private set; }

		public DelegateCommand UnselectGroupItemCommand { get; private set; }

		public MeasurementParameterBase Parameter { get; private set; }

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                _isEnabled = value;
                RaisePropertyChanged("IsEnabled");
            }
        }

		public SelectedParameterViewModelExportWizard(MeasurementParameterBase parameter, bool isEnabled, Action<MeasurementParameterBase> unselectParameter)
		{
			this.Parameter = parameter;
            IsEnabled = isEnabled;
			InitData();

            // The lambda captures the callback, so running the command calls it with the current
            // Parameter. The callback is not checked for null.
            UnselectGroupItemCommand = new DelegateCommand(() =>
            {
                unselectParameter(this.Parameter);
            });

		}

		private void InitData()
		{
			if (this.Parameter is ChannelMeasurementParameter)
			{
				var chParam = this.Parameter as ChannelMeasurementParameter;
				// Gives, for example, "<group description>, Channel 3".
				this.DisplayName = EnumHelper.Description(chParam.Group) + ", "
					+ TranslationManager.Instance.TranslateOrSetDefault("Common_Channel", "Channel") + " "
					+ chParam.ChannelNumber.ToString();
			}
			else if (this.Parameter is NetworkFeederMeasurementParameter)
			{
				var nfParam = this.Parameter as NetworkFeederMeasurementParameter;

				// The network and feeder parts are added only when their numbers are non-zero.
				// When the network part is skipped, += starts from null, which C# concatenates as
				// empty. For example, network 2 with feeder 0 gives "Network 2, <group>, Phase
				// <phase>".
				if (nfParam.NetworkNumber != 0)
				{
					this.DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Common_Network", "Network") + " "
						+ nfParam.NetworkNumber.ToString() + ", ";
				}

				if (nfParam.FeederNumber != 0)
				{
					this.DisplayName += TranslationManager.Instance.TranslateOrSetDefault("Common_Feeder", "Feeder") + " "
					  + nfParam.FeederNumber.ToString() + ", ";
				}

                this.DisplayName = this.DisplayName + EnumHelper.Description(nfParam.Group) + ", "
                    + TranslationManager.Instance.TranslateOrSetDefault("Common_Phase", "Phase")
                    + " " + EnumHelper.Description(nfParam.Phase);
			}
		}
	}
}
