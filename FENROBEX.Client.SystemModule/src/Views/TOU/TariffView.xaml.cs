/*
 * Sets translated labels for the tariff fields and validates two grid columns: start dates and
 * tariff values. A date must parse exactly in the localized short-date pattern, must not fall
 * before the cutoff below, and must not repeat another row's StartDate text. A tariff value only
 * has to parse as a decimal. A failure sets a translated critical error and clears
 * TariffViewModel.IsValid, and a pass sets it to true.
 */
using DevExpress.XtraEditors.DXErrorProvider;
using FENROBEX.Client.SystemModule.ViewModules.TOUViewModels;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.LocalizationSettings.Enums;
using FENROBEX.Translator;
using System;
using System.Globalization;
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU
{
	/// <summary>
	/// Interaction logic for TariffView.xaml
	/// </summary>
	public partial class TariffView : UserControl
	{
		public TariffView()
		{
			this.InitializeComponent();
			this.LabelTarriftName.Content = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_Name", "Name") + ":";
			this.LabelColor.Content = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_Color", "Color") + ":";
			this.LabelUnits.Content = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_GeneralTab_Units", "Units") + ":";
		}

		private void OnDateValidate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
		{
			string[] date = null;
			var dataContext = this.DataContext as TariffViewModel;
			// The culture from the number-format settings supplies both the date separator used
			// for splitting and the culture used for exact parsing.
			CultureInfo MyCIintl = LocalizationSettings.Instance.NumberFormatSettings.GetCulture();

			if (e.Value != null)
				date = (e.Value as string).Split(MyCIintl.DateTimeFormat.DateSeparator.ToCharArray());
			// The same format string drives the exact parse and is inserted into the error
			// message, so users see the pattern they must match.
			var format = LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(DateTimeFormatOptionEnum.ShortDate, true);
			if (date == null || date.Length != 3 || !DateTime.TryParseExact(e.Value as string, format, MyCIintl, DateTimeStyles.None, out var newDate))
			{

				e.IsValid = false;
				e.ErrorType = ErrorType.Critical;
				e.ErrorContent = TranslationManager.Instance.TranslateWithArgs("System_TOU_IncorrectDateFormat_Message", "Incorrect Input! Please enter date in the following format:", format);

				if (dataContext != null)
				{
					dataContext.IsValid = false;
				}

				return;
			}
			else
			{
				// Dates earlier than this cutoff are rejected even when they parse correctly.
				if (newDate < new DateTime(1970, 1, 1))
				{
					e.IsValid = false;
					e.ErrorType = ErrorType.Critical;
					e.ErrorContent = TranslationManager.Instance.TranslateWithArgs("System_TOU_IncorrectMinDate_Message", "Incorrect Input! Please enter date after 1970", format);

					if (dataContext != null)
					{
						dataContext.IsValid = false;
					}

					return;
				}
				else
				{
					if (dataContext != null)
					{
						// Compares the typed text with the StartDate display text of every other
						// visible row by plain string equality, skipping the row being edited; the
						// first match fails validation.
						for (int i = 0; i < this.gridControl.VisibleRowCount; i++)
						{
							if (e.RowHandle != i)
							{
								var cellContentValue = this.gridControl.GetCellDisplayTextByListIndex(i, "StartDate");
								if ((String)e.Value == cellContentValue)
								{
									e.IsValid = false;
									e.ErrorType = ErrorType.Critical;
									e.ErrorContent = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_DateExists_Message", "The date already exists in list");

									dataContext.IsValid = false;
									return;
								}
							}
						}
					}
				}
			}

			if (dataContext != null)
			{
				dataContext.IsValid = true;
			}
		}

		/// <summary>
		/// Only decimal parsing is checked here, so zero and negative tariff values pass.
		/// </summary>
		private void TariffValidate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
		{
			var value = e.Value as string;

			decimal seasonvalue;
			var dataContext = this.DataContext as TariffViewModel;

			// Without an explicit culture, TryParse uses the current culture's number format.
			if (!decimal.TryParse(value, out seasonvalue))
			{
				e.IsValid = false;
				e.ErrorType = ErrorType.Critical;
				e.ErrorContent = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_IncorrectTariffFormat_Message", "Incorrect Input. Please enter a decimal number");

				if (dataContext != null)
				{
					dataContext.IsValid = false;
				}

				return;
			}

			if (dataContext != null)
			{
				dataContext.IsValid = true;
			}
		}
	}
}
