/*
 * Wraps one plan charge for editing. It keeps the charge's name and type, and for the chosen type
 * it builds a type-specific child view model over the charge's payload, swapping in a fresh
 * default payload when the current one has a different runtime type. Changing the type rebuilds
 * the child and tells penalty charges in the sibling list to refresh their charge lists.
 * Validation combines a sibling-name check in the indexer, a data-model-wide name check, the
 * child's checks and the base checks.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.SystemModule.Views.Dialogs.TOU;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Client.SystemModule.Utils.TOU;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
	public class ChargeViewModel : ChargeBaseViewModel
	{
		#region Fields
		// Data
		private PlanChargeData _chargeData;
		/// <summary>
		/// Type-specific child view model rebuilt by SetChargeVM; while it is null,
		/// HasInvalidValues returns false without running any check.
		/// </summary>
		private ChargeBaseViewModel _chargeVM;
		private ChargeTypeEnum _selectedChargeType;

		//Parent ObservableCollection resides here.
		ChargesListViewModel _parent;
		TOUMainViewModel _grandParent;
		private string _prevName;
		#endregion

		#region Constructors
		public ChargeViewModel(PlanChargeData chargeData,
			ChargesListViewModel parent, TOUMainViewModel touVM, bool isNewCharge = false) : base(touVM)
		{
			_chargeData = chargeData;
			_prevName = chargeData.Name;
			_parent = parent;
			_grandParent = touVM;
			// The last value from the enum helper is removed, so that charge type is never offered
			// in ChargeTypes.
			var chargeTypeList = EnumHelper.GetAllValuesAndDescriptions<ChargeTypeEnum>().ToList();
			chargeTypeList.Remove(chargeTypeList.Last());
			ChargeTypes = chargeTypeList;
			_selectedChargeType = _chargeData.ChargeType;

			IsNew = isNewCharge;
			// Runs after _parent is assigned because the penalties child view model is handed
			// _parent.
			SetChargeVM(_chargeData.ChargeType);

		}
		#endregion

		#region Properties
		public bool IsIsChanges
		{
			get;
			set;
		}

		/// <summary>
		/// ObservableCollection that bound to Parent DataModels ChargeList.
		/// </summary>
		public ObservableCollection<ChargeViewModel> ChargeList { get { return _parent.ChargeList; } }

		public string Name
		{
			get { return _chargeData.Name; }
			set
			{
				// Every assignment flags the configuration as changed, even when the name is the
				// same.
				TouVM.IsConfigurationChanged = true;
				_chargeData.Name = value;
			}
		}

		/// <summary>
		///  Returned Data After User Modifications.
		/// </summary>
		public PlanChargeData ChargeData { get { return _chargeData; } }

		public IEnumerable<ValueAndDescription> ChargeTypes
		{
			get;
			private set;
		}


		public ChargeTypeEnum SelectedChargeType
		{
			get { return _chargeData.ChargeType; }
			set
			{
				// Assigning the current type does nothing, so rebinding the same value neither
				// flags a change nor rebuilds the child.
				if (_chargeData.ChargeType != value)
				{
					TouVM.IsConfigurationChanged = true;
					_chargeData.ChargeType = value;
					SetChargeVM(value);

					// Each penalties charge whose parameter view model is consumption-demand is
					// asked to refresh its charge list now that this charge's type changed.
					foreach (ChargeViewModel item in _parent.ChargeList)
					{
						if (item.ChargeVM != null && item.ChargeVM is ChargePenaltiesViewModel)
						{
							var vm = item.ChargeVM as ChargePenaltiesViewModel;
							if (vm != null && vm.PenaltiesParameterVM is PenaltiesConsumptionDemandViewModel)
							{
								(vm.PenaltiesParameterVM as PenaltiesConsumptionDemandViewModel).UpdateChargeList(this, null);
							}
						}
					}
				}
			}
		}

		public ChargeBaseViewModel ChargeVM { get { return _chargeVM; } }
		#endregion

		#region Public Methods
		#endregion

		#region Private Helper Methods
		/// <summary>
		/// A payload is kept only when its runtime type already matches; otherwise it is replaced,
		/// so switching away and back loses the earlier settings. A type without a case leaves
		/// _chargeVM as it was but still raises the notification.
		/// </summary>
		private void SetChargeVM(ChargeTypeEnum chargeType)
		{
			switch (chargeType)
			{
				case ChargeTypeEnum.Consumption:
					if (!(_chargeData.ChargeData is ChargeConsumptionData))
					{
						_chargeData.ChargeData = new ChargeConsumptionData();
					}
					_chargeVM = new ChargeConsumptionViewModel(this, _chargeData.ChargeData, TouVM);
					break;
				case ChargeTypeEnum.Demand:
					if (!(_chargeData.ChargeData is ChargeDemandData))
					{
						_chargeData.ChargeData = new ChargeDemandData();
					}
					_chargeVM = new ChargeDemandViewModel(this, _chargeData.ChargeData, TouVM);
					break;
				case ChargeTypeEnum.Fix:
					if (!(_chargeData.ChargeData is ChargeFixData))
					{
						// Seeded with the first tariff, or null when the data model has none.
						_chargeData.ChargeData = new ChargeFixData(TouVM.DataModel.Tariffs.Items.FirstOrDefault());
					}
					_chargeVM = new ChargeFixViewModel(_chargeData.ChargeData, TouVM);
					break;
				case ChargeTypeEnum.Tax:
					if (!(_chargeData.ChargeData is ChargeTaxData))
					{
						// Seeded with the first tariff whose unit is Percent, or null when none
						// exists.
						_chargeData.ChargeData = new ChargeTaxData(TouVM.DataModel.Tariffs.Items.FirstOrDefault(x => x.Unit == TariffUnitType.Percent));
					}
					_chargeVM = new ChargeTaxViewModel(_chargeData.ChargeData, TouVM);
					break;
				case ChargeTypeEnum.Penalties:
					if (!(_chargeData.ChargeData is ChargePenaltiesData))
					{
						_chargeData.ChargeData = new ChargePenaltiesData();
					}
					// Unlike the other cases, the penalties view model gets the whole charge and
					// the sibling list rather than just the payload.
					_chargeVM = new ChargePenaltiesViewModel(_chargeData, _parent, TouVM);
					break;
			}

			RaisePropertyChanged("ChargeVM");
		}


		/// <summary>
		/// Maps every charge in the data model by ID (a repeated ID keeps the last name) and hands
		/// the map, this charge's ID and name, and the shared charges error list to the utility.
		/// </summary>
		private bool IsNameValid()
		{
			Dictionary<int, string> listToCompare = new Dictionary<int, string>();

			foreach (var item in _dataModel.Charges.Items)
			{
				listToCompare[item.ID] = item.Name;
			}
			
			return BillingErrorMessagesUtils.AreCollectionNamesValid(_chargeData.ID, _chargeData.Name, listToCompare, TouVM.ChargesErrorList);
		}


		#endregion

		#region ViewModelBase Members
		/// <summary>
		/// Only "Name" is validated; any other property yields null. An empty name that also
		/// matches another charge gets the duplicate message, because that assignment comes later.
		/// </summary>
		public override string this[string name]
		{
			get
			{
				string result = null;
				if (name == "Name")
				{
					IsValid = true;
					if (string.IsNullOrEmpty(_chargeData.Name))
					{
						result = TranslationManager.Instance.TranslateOrSetDefault("Investigation_RenameView_Msg_NameCannotbeEmpty",
							"Name can not be empty");
					}

					foreach (var item in _parent.ChargeList)
					{
						if (_chargeData.Name == item.ChargeData.Name
							&& _chargeData.ID != item.ChargeData.ID)
						{
							result = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_NameCannotBeTheSameToAnother",
								"Name can not be the same as another record.");
						}
					}
				}
				return result;
			}
		}

		public override bool HasInvalidValues()
		{
			foreach (var item in GetPropertiesToCheck())
			{
				RaisePropertyChanged(item);
			}
			// Notifications go out first so bound views re-query the indexer. Because of
			// short-circuiting, the child and base checks run only when the name check passes.
			return _chargeVM != null && (!IsNameValid() || _chargeVM.HasInvalidValues() || base.HasInvalidValues());
		}
		#endregion

	}
}
