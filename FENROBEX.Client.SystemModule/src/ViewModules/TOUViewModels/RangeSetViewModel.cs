/*
 * Edits the consumption ranges of one day selection in a range group. Ranges are read from one day
 * slot of the group's RangeCollection, and every change writes them back into each slot the
 * selection covers. Toolbar commands add a range that starts where the last one ends, remove the
 * selected range, and save the ranges as a named template or replace them with one chosen in a
 * dialog. Validation checks the tariff list and each range's tariff, and records its messages in
 * the parent's shared charges error list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.Data;
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;
using System.Windows.Input;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.SystemModule.Views.Dialogs.TOU;
using FENROBEX.Client.SystemModule.Controllers;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
	public class RangeSetViewModel : BestSetViewModel
	{
		#region Fields
		/// <summary>
		/// Lower bound of the first range added to an empty list.
		/// </summary>
		private const int DEFAULT_RANGE_NUM = 0;

		private RangeObservableCollection<RangeViewModel> _rangeParts;
		/// <summary>
		/// Group whose day slots, Sunday at index 0 through Saturday at 6, are read at construction
		/// and overwritten by every store.
		/// </summary>
		private RageGroupData _templateData;

		private TOUMainViewModel _parent;
		#endregion

		#region Constructors
		public RangeSetViewModel(Client.SystemModule.Data.TOU.DataModel dataModel, RageGroupData templateData, WeekDays daySetType
			, TOUMainViewModel parent)
		{
			_dataModel = dataModel;
			_parent = parent;
			_templateData = templateData;
			TariffDataList = dataModel.Tariffs.Items;
			_daySetType = daySetType;
			_rangeParts = GetRangePartDataFromTemplateData(templateData, daySetType);

			// When nothing is stored for the selection, or the day value has no case, the list
			// starts with one range from 0 to decimal.MaxValue. Passing false keeps construction
			// from flagging the configuration as changed.
			if(_rangeParts.Count == 0)
			{
				AddRangeValues(false);
			}

			// Delete stays disabled while one range is left, so at least one always remains.
			// Save's enable check runs HasInvalidValues, which also rewrites the shared error list
			// and range tariffs every time it is evaluated. Load needs at least one RageRecordData
			// template.
			ToolBarValuesCommands = new List<ICommand> {
												new ToolbarCommand(() => 
																	{
																		AddRangeValues();
																	}, null, ToolbarButtonType.Add),
												new ToolbarCommand(RemoveRangeValues, () => RangePartSelected != null && RangeParts.Count > 1,
																	ToolbarButtonType.Delete),
												new ToolbarCommand(SaveRangeToTemplate, () => RangeParts.Count > 0 && !HasInvalidValues(),
																	ToolbarButtonType.Folder, TranslationManager.Instance.TranslateOrSetDefault("System_TOU_AddNewDayStructure_SaveTemplate","Save as template")),
												new ToolbarCommand(LoadRangeFomTemplate, () => _dataModel.TemplatesList.Where(x => x is RageRecordData).Count() > 0,
																	ToolbarButtonType.Open, TranslationManager.Instance.TranslateOrSetDefault("System_TOU_AddNewDayStructure_LoadTemplate","Load template"))
			};
		}
		#endregion

		#region IDataErrorInfo Members
		/// <summary>
		/// Only TariffList is validated, failing when the data model holds no tariffs; any other
		/// property yields null.
		/// </summary>
		public override string this[string name]
		{
			get
			{
				string result = null;

				if (name == "TariffList")
				{
					if (TariffList.Count == 0)
					{
						result = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Tariffs_ErrorMessage",
							"Tariffs list is empty. Please add tariff to the list");
					}
				}

				return result;
			}
		}
		#endregion

		#region Properties
		public RangeObservableCollection<RangeViewModel> RangeParts
		{
			get { return _rangeParts; }
			// Every assignment writes the new collection back into the group, which is how
			// SortStepCollection's reordering is persisted. The setter raises no notification
			// itself.
			set 
			{ 
				_rangeParts = value;
				StoreRangePartsInTemplateData(ref _templateData, _daySetType);
			}
		}

		public RangeViewModel RangePartSelected { get; set; }

		public RageRecordData RecordData { get; private set; }

		public List<TariffData> TariffList { get { return _dataModel.Tariffs.Items; } }

		public IEnumerable<ICommand> ToolBarValuesCommands { get; protected set; }
		#endregion

		#region Private Helper Methods
		/// <summary>
		/// Asks the system controller for a template. A null result changes nothing; otherwise the
		/// current ranges are replaced by view models over the returned RangeData and written back
		/// to the group.
		/// </summary>
		private void LoadRangeFomTemplate()
		{
			ISystemController sysController = ServiceLocator.Current.GetInstance<ISystemController>();
			List<RangeData> data = sysController.BilligStepsTemplateDialog(_dataModel.TemplatesList);

			if(data != null)
			{
				//remove old values and fill with new
				RangeParts.Clear();
				foreach (var item in data)
				{
					var range = new RangeViewModel(_parent, this, item);
					RangeParts.Add(range);
				}

				StoreRangePartsInTemplateData(ref _templateData, _daySetType);
				RaisePropertyChanged("RangeParts");
			}
		}

		private void SaveRangeToTemplate()
		{
			// Names of existing range-record templates go to the dialog, with an empty default
			// name.
			List<string> nameCollection = _dataModel.TemplatesList
														.Where(x => x is RageRecordData).Select(x => x.Name)
														.ToList();
			SaveNameDialog dialog = new SaveNameDialog(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_AddNewDayStructure_SaveToTemplateDialogTitle", "Save as template"), nameCollection, "");
			dialog.ShowDialog();

			// Nothing is stored unless the dialog sets IsForSave. The template receives new
			// RangeData built from each range's data, in current list order.
			if(dialog.IsForSave)
			{
				List<RangeData> item = new List<RangeData>();
				foreach (var range in RangeParts
															.Select(x => x.ConsumpRangeData)
															.ToList())
				{
					item.Add(new RangeData(range));
				}
				_dataModel.TemplatesList.Add(new RageRecordData(dialog.NameToSave, item));
			}
		}

		private void AddRangeValues(bool isConfChanged = true)
		{
			// Adding is refused while any range lacks an upper bound, because the new range starts
			// at the last range's To. Example: with ranges 0–50 and 50–120, the new range runs
			// from 120 to decimal.MaxValue with the first tariff, or a null tariff when there are
			// none.
			if(RangeParts.Any(x => !x.To.HasValue))
			{
				//Warning : Please fill all the fields before adding new range
				string title = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_AddNewDayStructure_WarningTitle", "Warning");
				string message = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_CantAddRangeStep_Message", "Please fill all the fields before adding new range");
				ShowMessage(title, message);
				return;
			}
			else
			{
				decimal from;
				if (RangeParts.Count > 0)
				{
					// To is known to have a value here because of the check above; it is converted
					// through its string form.
					from = Decimal.Parse(RangeParts.Last().To.ToString());
				}
				else
				{
					from = DEFAULT_RANGE_NUM;
				}
				RangeData newRange = new RangeData(from, decimal.MaxValue, TariffList.FirstOrDefault());
				var newRangeVM = new RangeViewModel(_parent, this, newRange);
				if (_rangeParts != null)
				{
					RangeParts.Add(newRangeVM);

					StoreRangePartsInTemplateData(ref _templateData, _daySetType);

					RaisePropertyChanged("RangeParts");

					// False only for the default range added during construction.
					if (isConfChanged)
					{
						_parent.IsConfigurationChanged = true;
					}
				}
			}
		}

		private void RemoveRangeValues()
		{
			if (RangePartSelected != null)
			{
				RangeParts.Remove(RangePartSelected);
				// The sort assigns RangeParts, and its setter writes the remaining ranges into the
				// group.
				SortStepCollection();
				StoreRangePartsInTemplateData(ref _templateData, _daySetType);

				RaisePropertyChanged("RangeParts");
				_parent.IsConfigurationChanged = true;
			}
		}

		/// <summary>
		/// Orders ranges by From, ascending: From values 50, 0, 120 become 0, 50, 120. The
		/// collection is replaced rather than reordered in place, so the setter stores the new
		/// order and the notification lets bindings pick up the new instance. List.Sort is not
		/// stable, so ranges with equal From may swap.
		/// </summary>
		public void SortStepCollection()
		{
			//Sorting list by from value.
			List<RangeViewModel> list = RangeParts.ToList();
			list.Sort((x, y) => decimal.Compare(x.From, y.From));
			RangeParts = new RangeObservableCollection<RangeViewModel>(list);
			RaisePropertyChanged("RangeParts");
		}

		/// <summary>
		/// A multi-day selection reads one representative slot: All and Weekdays read 0, Weekends
		/// reads 5, Sun_Through_Thu and Sun_Through_Fri read 1, and Fri_Through_Sat reads 6. Any
		/// other value yields an empty collection. RangeCollection must contain every index used.
		/// </summary>
		private RangeObservableCollection<RangeViewModel> GetRangePartDataFromTemplateData(RageGroupData templateData, WeekDays daySetType)
		{
			RangeObservableCollection<RangeViewModel> rangeParts = new RangeObservableCollection<RangeViewModel>();

			switch (daySetType)
			{
				case WeekDays.Sunday:
					foreach (var range in templateData.RangeCollection[0].RangePartCollection)
					{
						var rangeVM = new RangeViewModel(_parent, this, range);
						rangeParts.Add(rangeVM);
					}
					break;
				case WeekDays.Monday:
					foreach (var range in templateData.RangeCollection[1].RangePartCollection)
					{
						var rangeVM = new RangeViewModel(_parent, this, range);
						rangeParts.Add(rangeVM);
					}
					break;
				case WeekDays.Tuesday:
					foreach (var range in templateData.RangeCollection[2].RangePartCollection)
					{
						var rangeVM = new RangeViewModel(_parent, this, range);
						rangeParts.Add(rangeVM);
					}
					break;
				case WeekDays.Wednesday:
					foreach (var range in templateData.RangeCollection[3].RangePartCollection)
					{
						var rangeVM = new RangeViewModel(_parent, this, range);
						rangeParts.Add(rangeVM);
					}
					break;
				case WeekDays.Thursday:
					foreach (var range in templateData.RangeCollection[4].RangePartCollection)
					{
						var rangeVM = new RangeViewModel(_parent, this, range);
						rangeParts.Add(rangeVM);
					}
					break;
				case WeekDays.Friday:
					foreach (var range in templateData.RangeCollection[5].RangePartCollection)
					{
						var rangeVM = new RangeViewModel(_parent, this, range);
						rangeParts.Add(rangeVM);
					}
					break;
				case WeekDays.Saturday:
					foreach (var range in templateData.RangeCollection[6].RangePartCollection)
					{
						var rangeVM = new RangeViewModel(_parent, this, range);
						rangeParts.Add(rangeVM);
					}
					break;
				case WeekDays.All:
					foreach (var range in templateData.RangeCollection[0].RangePartCollection)
					{
						var rangeVM = new RangeViewModel(_parent, this, range);
						rangeParts.Add(rangeVM);
					}
					break;
				case WeekDays.Weekdays:
					foreach (var range in templateData.RangeCollection[0].RangePartCollection)
					{
						var rangeVM = new RangeViewModel(_parent, this, range);
						rangeParts.Add(rangeVM);
					}
					break;
				case WeekDays.Weekends:
					foreach (var range in templateData.RangeCollection[5].RangePartCollection)
					{
						var rangeVM = new RangeViewModel(_parent, this, range);
						rangeParts.Add(rangeVM);
					}
					break;
				case WeekDays.Sun_Through_Thu:
					foreach (var range in templateData.RangeCollection[1].RangePartCollection)
					{
						var rangeVM = new RangeViewModel(_parent, this, range);
						rangeParts.Add(rangeVM);
					}
					break;
				case WeekDays.Sun_Through_Fri:
					foreach (var range in templateData.RangeCollection[1].RangePartCollection)
					{
						var rangeVM = new RangeViewModel(_parent, this, range);
						rangeParts.Add(rangeVM);
					}
					break;
				case WeekDays.Fri_Through_Sat:
					foreach (var range in templateData.RangeCollection[6].RangePartCollection)
					{
						var rangeVM = new RangeViewModel(_parent, this, range);
						rangeParts.Add(rangeVM);
					}
					break;
			}

			return rangeParts;
		}

		/// <summary>
		/// Clears each slot the selection covers, then adds every range's RangeData in list order.
		/// All writes slots 0–6, Weekdays and Sun_Through_Thu write 0–4, Weekends writes 5–6, and
		/// Sun_Through_Fri writes 0–5; the same RangeData values go into each covered slot. Any
		/// other value writes nothing. The ref parameter is only read through, never reassigned.
		/// </summary>
		private void StoreRangePartsInTemplateData(ref RageGroupData templateData, WeekDays daySetType)
		{
			switch (daySetType)
			{
				case WeekDays.Sunday:
					templateData.RangeCollection[0].RangePartCollection.Clear();
					foreach (var rangePartVM in RangeParts)
					{
						templateData.RangeCollection[0].RangePartCollection.Add(rangePartVM.ConsumpRangeData);
					}
					break;
				case WeekDays.Monday:
					templateData.RangeCollection[1].RangePartCollection.Clear();
					foreach (var rangePartVM in RangeParts)
					{
						templateData.RangeCollection[1].RangePartCollection.Add(rangePartVM.ConsumpRangeData);
					}
					break;
				case WeekDays.Tuesday:
					templateData.RangeCollection[2].RangePartCollection.Clear();
					foreach (var rangePartVM in RangeParts)
					{
						templateData.RangeCollection[2].RangePartCollection.Add(rangePartVM.ConsumpRangeData);
					}
					break;
				case WeekDays.Wednesday:
					templateData.RangeCollection[3].RangePartCollection.Clear();
					foreach (var rangePartVM in RangeParts)
					{
						templateData.RangeCollection[3].RangePartCollection.Add(rangePartVM.ConsumpRangeData);
					}
					break;
				case WeekDays.Thursday:
					templateData.RangeCollection[4].RangePartCollection.Clear();
					foreach (var rangePartVM in RangeParts)
					{
						templateData.RangeCollection[4].RangePartCollection.Add(rangePartVM.ConsumpRangeData);
					}
					break;
				case WeekDays.Friday:
					templateData.RangeCollection[5].RangePartCollection.Clear();
					foreach (var rangePartVM in RangeParts)
					{
						templateData.RangeCollection[5].RangePartCollection.Add(rangePartVM.ConsumpRangeData);
					}
					break;
				case WeekDays.Saturday:
					templateData.RangeCollection[6].RangePartCollection.Clear();
					foreach (var rangePartVM in RangeParts)
					{
						templateData.RangeCollection[6].RangePartCollection.Add(rangePartVM.ConsumpRangeData);
					}
					break;
				case WeekDays.All:
					// All covered slots are cleared before any adds, so each one ends up holding
					// exactly the current ranges once.
					for(int i = 0; i < 7; i++)
                    {
						templateData.RangeCollection[i].RangePartCollection.Clear();
                    }
					foreach (var rangePartVM in RangeParts)
					{
						for (int i = 0; i < 7; i++)
						{
							templateData.RangeCollection[i].RangePartCollection.Add(rangePartVM.ConsumpRangeData);
						}
					}
					break;
				case WeekDays.Weekdays:
					for (int i = 0; i < 5; i++)
					{
						templateData.RangeCollection[i].RangePartCollection.Clear();
					}
					foreach (var rangePartVM in RangeParts)
					{
						for (int i = 0; i < 5; i++)
						{
							templateData.RangeCollection[i].RangePartCollection.Add(rangePartVM.ConsumpRangeData);
						}
					}
					break;
				case WeekDays.Weekends:
					for (int i = 5; i <= 6; i++)
					{
						templateData.RangeCollection[i].RangePartCollection.Clear();
					}
					foreach (var rangePartVM in RangeParts)
					{
						for (int i = 5; i <= 6; i++)
						{
							templateData.RangeCollection[i].RangePartCollection.Add(rangePartVM.ConsumpRangeData);
						}
					}
					break;
				case WeekDays.Sun_Through_Thu:
					for (int i = 0; i < 5; i++)
					{
						templateData.RangeCollection[i].RangePartCollection.Clear();
					}
					foreach (var rangePartVM in RangeParts)
					{
						for (int i = 0; i < 5; i++)
						{
							templateData.RangeCollection[i].RangePartCollection.Add(rangePartVM.ConsumpRangeData);
						}
					}
					break;
				case WeekDays.Sun_Through_Fri:
					for (int i = 0; i < 6; i++)
					{
						templateData.RangeCollection[i].RangePartCollection.Clear();
					}
					foreach (var rangePartVM in RangeParts)
					{
						for (int i = 0; i < 6; i++)
						{
							templateData.RangeCollection[i].RangePartCollection.Add(rangePartVM.ConsumpRangeData);
						}
					}
					break;
				case WeekDays.Fri_Through_Sat:
					// Fri_Through_Sat writes Saturday and Friday, indexes 6 and 5.
					templateData.RangeCollection[6].RangePartCollection.Clear();
					templateData.RangeCollection[5].RangePartCollection.Clear();
					foreach (var rangePartVM in RangeParts)
					{
						templateData.RangeCollection[6].RangePartCollection.Add(rangePartVM.ConsumpRangeData);
						templateData.RangeCollection[5].RangePartCollection.Add(rangePartVM.ConsumpRangeData);
					}
					break;
			}
		}

		/// <summary>
		/// Public entry point that writes the current ranges into the group and flags the
		/// configuration as changed.
		/// </summary>
		public void StoreChangesInData()
		{
			StoreRangePartsInTemplateData(ref _templateData, _daySetType);
			_parent.IsConfigurationChanged = true;
		}

		/// <summary>
		/// Returns the group this instance writes into, holding whatever has been stored so far.
		/// </summary>
		public RageGroupData GetOriginalStepsGroupData()
		{
			return _templateData;
		}

		/// <summary>
		/// Returns true when something is invalid. The first stage fails when the parent's tariffs
		/// view model lists no tariffs or the base check fails. In that case every range's Tariff
		/// is set to a new blank TariffData and the empty-tariffs message is added to the shared
		/// list once; otherwise that message is removed.
		/// </summary>
		public override bool HasInvalidValues()
		{
			bool hasValidValues = true;
			var emptyTariffErrorMessage = new TariffData();
			var errorMess = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Tariffs_ErrorMessage",
							"Tariffs list is empty. Please add tariff to the list");

			if (_parent.TariffsVM.TariffList.Count == 0 || base.HasInvalidValues())
			{
				foreach (var range in RangeParts)
				{
					range.Tariff = emptyTariffErrorMessage;
				}

				if (!_parent.ChargesErrorList.Contains(errorMess))
				{
					_parent.ChargesErrorList.Add(errorMess);
				}
				hasValidValues = false;
			}
			else
			{
				if (_parent.ChargesErrorList.Contains(errorMess))
				{
					_parent.ChargesErrorList.Remove(errorMess); ;
				}

			}

			//parsing if tariffs are exist.
			if (hasValidValues)
			{
				// Runs only when the first stage passed. A range with no tariff, with this call's
				// blank placeholder, or with a data tariff missing from the data model's list has
				// that tariff cleared and the empty-field message added once. The message is
				// removed only when every range passes.
				errorMess = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ComboBoxEmpty_ErrorMessage",
					"The field is empty. Please select one option");
				foreach (var range in RangeParts)
				{
					if (range.Tariff == null || range.Tariff.Equals(emptyTariffErrorMessage)
						|| !TariffList.Contains(range.ConsumpRangeData.Tariff))
					{
						range.ConsumpRangeData.Tariff = null;
						if (!_parent.ChargesErrorList.Contains(errorMess))
						{
							_parent.ChargesErrorList.Add(errorMess);
						}
						hasValidValues = false;
					}
				}

				if (hasValidValues)
				{
					_parent.ChargesErrorList.Remove(errorMess);
				}
			}
			return !hasValidValues;
		}
		#endregion
	}
}
