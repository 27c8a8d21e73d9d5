/*
 * Validates the From and To cells of a range grid, where each row is a RangeViewModel, against the
 * neighbouring rows in the bound RangeSetViewModel's RangeParts. Each handler rejects a value that
 * is not a decimal or that breaks ordering with its own row or an adjacent row. A rejection sets a
 * translated critical error and clears the view model's IsValid. A passing cell sets IsValid back
 * to true, so IsValid is overwritten by each validation and reflects the last cell checked.
 */
using DevExpress.XtraEditors.DXErrorProvider;
using FENROBEX.Client.SystemModule.ViewModules.TOUViewModels;
using FENROBEX.Translator;
using System.Linq;
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU
{
	/// <summary>
	/// Interaction logic for RangeSetView.xaml
	/// </summary>
	public partial class RangeSetView : UserControl
	{
		public RangeSetView()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// From must parse as a decimal, must be at least the To of the row above, and must be at
		/// most its own row's To. Adjacent rows may touch but not overlap: if the row above ends at
		/// 10, a From of 10 passes and 9 fails.
		/// </summary>
		private void onFromRangeValidate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
		{
			var value = e.Value as string;
			var row = e.Row as RangeViewModel;
			decimal fromValue;
			var dataContext = this.DataContext as RangeSetViewModel;

			if (!decimal.TryParse(value, out fromValue))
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

			// Handle 0 has no row above, so the first row skips this check; the row handle is used
			// directly as an index into RangeParts.
			if (e.RowHandle > 0 && fromValue < dataContext.RangeParts.ElementAt(e.RowHandle - 1).To)
			{
				e.IsValid = false;
				e.ErrorType = ErrorType.Critical;
				e.ErrorContent = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Steps_FromLessThantoRowBefore_ErrorMessage", "'From' value cannot be less than 'To' value of the row above");

				if (dataContext != null)
				{
					dataContext.IsValid = false;
				}

				return;
			}

			// Compares against the To already stored in the row, e.g. a stored To of 5 rejects a
			// From of 7.
			if (row.To < fromValue)
			{
				e.IsValid = false;
				e.ErrorType = ErrorType.Critical;
				e.ErrorContent = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Steps_ToLessThanFrom_ErrorMessage", "'From' value cannot be greater than 'To' value");

				if (dataContext != null)
				{
					dataContext.IsValid = false;
				}

				return;
			}

			dataContext.IsValid = true;
		}

		/// <summary>
		/// To may be left empty only on the last row, leaving the top range open-ended; every other
		/// row needs a decimal that stays within its own From and the From of the row below.
		/// </summary>
		private void onToRangeValidate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
		{
			var value = e.Value as string;
			decimal toValue = default(decimal);
			var row = e.Row as RangeViewModel;
			var dataContext = this.DataContext as RangeSetViewModel;

			if (dataContext != null && string.IsNullOrEmpty(value))
			{
				// Count() - 1 is the handle of the last row: with three parts, only handle 2 may
				// be empty.
				if (dataContext.RangeParts.Count() - 1 != e.RowHandle)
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
				else
				{
					if (string.IsNullOrEmpty(value))
					{
						dataContext.IsValid = true;
						return;
					}
				}
			}
			else if (!decimal.TryParse(value, out toValue))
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

			// The last row has no row below, so it is excluded. If the next row's From is 20, a To
			// of 25 is rejected and 20 is accepted.
			if (e.RowHandle >= 0 && e.RowHandle < dataContext.RangeParts.Count() - 1 && toValue > dataContext.RangeParts.ElementAt(e.RowHandle + 1).From)
			{
				e.IsValid = false;
				e.ErrorType = ErrorType.Critical;
				e.ErrorContent = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Steps_ToGreaterThanFromOfRowAfter_ErrorMessage", "'To' value cannot be greater than 'From' value of the row below");

				if (dataContext != null)
				{
					dataContext.IsValid = false;
				}

				return;
			}

			// The row's stored From is the lower bound, e.g. From 8 rejects a To of 6.
			if (row.From > toValue)
			{
				e.IsValid = false;
				e.ErrorType = ErrorType.Critical;
				e.ErrorContent = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Steps_FromLessThanTo_ErrorMessage", "'To' value cannot be less than 'From' value");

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
