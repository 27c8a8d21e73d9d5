/*
 * Wizard page that builds a Billing widget's list of billing comparisons, each being one charge of
 * one TOU configuration. The constructor loads the configurations if needed, flattens them into
 * Charges, and restores saved comparisons from the widget data. Adding to SelectedCharges creates
 * comparison view models. Each one keeps its entry in _billingWidgetData.Comparisons, and
 * UnselectComparison and the clear command remove from both lists, matched by billing Guid and
 * charge ID. The page is valid once a comparison exists.
 */
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Client.EnergyModule.ViewModel.Wizard.Widgets;
using FENROBEX.Data.Measurements.Enums;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.Specialized;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Item;
using System.Linq;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Translator;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;

namespace FENROBEX.Client.EnergyModule.ViewModel.Wizard
{
    public class WizardBillingWidgetViewModel : WizardWidgetBaseViewModel
    {
        private WidgetBillingData _billingWidgetData;
        /// <summary>
        /// Keyed by configuration, with a HashSet per key so each charge is listed once per
        /// billing.
        /// </summary>
        private Dictionary<TOUConfigurationData, HashSet<PlanChargeData>> _billingChargesMap;
        private ObservableCollection<Tuple<TOUConfigurationData, PlanChargeData>> _charges;
        public WizardBillingWidgetViewModel(Data.CustomDashboardDatasource customDashboardDatasource, SelectWidgetPageWizardViewModel parent) : base(customDashboardDatasource, parent)
        {
            // Edits the widget's existing billing data when the parent has some, else starts
            // empty, and assigns it as the base widget datasource.
            _billingWidgetData = parent.GetOriginalWidgetDataSource() as WidgetBillingData;
            if (_billingWidgetData == null)
            {
                _billingWidgetData = new WidgetBillingData();
            }
            _widgetDataSource = _billingWidgetData;

            WidgetSelected = WidgetType.Billing;

            _billingChargesMap = new Dictionary<TOUConfigurationData, HashSet<PlanChargeData>>();

            SelectedComparisons = new ObservableCollection<SelectedBillingComparisonViewModel>();
            SelectedBillingsToCompare = new ObservableCollection<TOUConfigurationData>();
            SelectedChargesToCompare = new ObservableCollection<Tuple<TOUConfigurationData, PlanChargeData>>();
            SelectedCharges = new ObservableCollection<Tuple<TOUConfigurationData, PlanChargeData>>();
            ChargesToCompare = new ObservableCollection<Tuple<TOUConfigurationData, PlanChargeData>>();

            // Handlers are attached after all collections exist, since they read
            // SelectedComparisons and ChargesToCompare.
            SelectedBillingsToCompare.CollectionChanged += SelectedBillingsToCompare_CollectionChanged;
            SelectedChargesToCompare.CollectionChanged += SelectedChargesToCompare_CollectionChanged;
            SelectedCharges.CollectionChanged += SelectedCharges_CollectionChanged;
            ClearAllComparisonsCommand = new DelegateCommand(() => ClearAllComparisonsForSelectedComponentsOnTree());

            // Not awaited; when TOUConfigurationsMap is already loaded it finishes synchronously
            // before the saved comparisons are restored.
            CreateChargesList();

            // Saved comparisons are resolved with isInitial true, so they get view models without
            // being added to Comparisons a second time.
            var _charges = Task.Run(()=> GetChargesByIDs(_billingWidgetData.Comparisons.Select(x=> x.Charge).ToList())).Result;
            SetCharges(_charges, true);
        }

        /// <summary>
        /// Each item is ((billing Guid, billing name), charge ID), and only the Guid and ID are
        /// used. A billing or charge that cannot be found is skipped, and a failed load returns an
        /// empty list.
        /// </summary>
        private async Task<List<Tuple<TOUConfigurationData, PlanChargeData>>> GetChargesByIDs(List<Tuple<Tuple<Guid, string>, int>> list)
        {
            var charges = new List<Tuple<TOUConfigurationData, PlanChargeData>>();
            if (_customDashboardDatasource.TOUConfigurationsMap == null)
            {
                if (!await LoadBillingsAsync())
                {
                    return charges;
                }
            }
            foreach (var billingWithChargsID in list)
            {
                var billing = _customDashboardDatasource.TOUConfigurationsMap.Values.FirstOrDefault(b => b.TouConfigurationID == billingWithChargsID.Item1.Item1);
                if (billing != null)
                {
                    PlanChargeData charge = billing.ChargeCollection.GetChargeByID(billingWithChargsID.Item2);
                    if (charge != null)
                    {
                        var chrg = new Tuple<TOUConfigurationData, PlanChargeData>(billing, charge);
                        charges.Add(chrg);
                    }
                }
            }
            return charges;
        }

        private async Task<bool> LoadBillingsAsync()
        {
            // The wizard shows Loading while SetBillingsAsync runs. Item1 of its result is success
            // and Item2 the message shown on failure, in the Answered state. On success the state
            // returns to Initial.
            _parent.Parent.VisualState = WizardVisualState.Loading;
            _parent.Parent.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");

            var result = await _parent.Parent.SetBillingsAsync();

            if (!result.Item1)
            {
                _parent.Parent.VisualState = WizardVisualState.Answered;
                _parent.Parent.NotificationMessage = result.Item2;
                return result.Item1;
            }

            _parent.Parent.VisualState = WizardVisualState.Initial;
            return true;
        }

        #region Bindings

        public ObservableCollection<Tuple<TOUConfigurationData, PlanChargeData>> Charges
        {
            get { return _charges; }
        }

        public ObservableCollection<Tuple<TOUConfigurationData, PlanChargeData>> SelectedCharges { get; set; }
        public ObservableCollection<Tuple<TOUConfigurationData, PlanChargeData>> ChargesToCompare { get; set; }
        public ObservableCollection<Tuple<TOUConfigurationData, PlanChargeData>> SelectedChargesToCompare { get; set; }
        public ObservableCollection<TOUConfigurationData> Billings
        {
            get
            {
                // Each read builds a new collection from the current map values.
                return new ObservableCollection<TOUConfigurationData>(_customDashboardDatasource.TOUConfigurationsMap.Values);
            }
        }
        public ObservableCollection<TOUConfigurationData> SelectedBillingsToCompare { get; set; }
        public ObservableCollection<SelectedBillingComparisonViewModel> SelectedComparisons { get; set; }
        public DelegateCommand ClearAllChargesCommand { get; private set; }
        public DelegateCommand ClearAllComparisonsCommand { get; private set; }

        #endregion

        #region Setup Methods

        private async void CreateChargesList()
        {
            _charges = new ObservableCollection<Tuple<TOUConfigurationData, PlanChargeData>>();
            _billingChargesMap.Clear();
            // On a failed load Charges stays empty.
            if (_customDashboardDatasource.TOUConfigurationsMap == null)
            {
                if (!await LoadBillingsAsync())
                {
                    return;
                }
            }
            
            foreach(var billingIdAndBilling in _customDashboardDatasource.TOUConfigurationsMap)
            {
                // Fill map containing billing keys with HashSets that contain charges
                foreach (var charge in billingIdAndBilling.Value.ChargeCollection.Items)
                {
                    if (_billingChargesMap.ContainsKey(billingIdAndBilling.Value))
                    {
                        _billingChargesMap[billingIdAndBilling.Value].Add(charge);
                    }
                    else {
                        _billingChargesMap[billingIdAndBilling.Value] = new HashSet<PlanChargeData>() { charge };
                    }
                }
            }
            // Flattens the map into pairs: billing A with charges c1 and c2 and billing B with c3
            // give three tuples; a billing with no charges gets no map entry and adds none.
            foreach (var billingAndCharges in _billingChargesMap)
            {
                foreach (var charge in billingAndCharges.Value)
                {
                    _charges.Add(new Tuple<TOUConfigurationData, PlanChargeData>(billingAndCharges.Key, charge));
                }
            }
        }

        /// <summary>
        /// Passed to each comparison view model as its removal callback. It removes the first
        /// matching view model and every matching stored comparison.
        /// </summary>
        private void UnselectComparison(SelectedBillingComparisonViewModel comparisonBilling)
        {
            SelectedComparisons.Remove(SelectedComparisons
                .FirstOrDefault(x => x.BillingComparisonData.Charge.Item1.Item1 == comparisonBilling.BillingComparisonData.Charge.Item1.Item1
                    && x.BillingComparisonData.Charge.Item2 == comparisonBilling.BillingComparisonData.Charge.Item2));

            _billingWidgetData.Comparisons
                .RemoveAll(x => x.Charge.Item1.Item1 == comparisonBilling.BillingComparisonData.Charge.Item1.Item1
                    && x.Charge.Item2 == comparisonBilling.BillingComparisonData.Charge.Item2);
        }

        private void ClearAllComparisonsForSelectedComponentsOnTree()
        {
            SelectedComparisons.Clear();
            _billingWidgetData.Comparisons.Clear();
        }

        #endregion

        #region Events

        private void SetCharges(System.Collections.IList newItems, bool isInitial = false)
        {
            // Returns early on an empty list.
            if (newItems.Count == 0)
            {
                return;
            }

            foreach (var obj in newItems)
            {
                var selectedCharge = obj as Tuple<TOUConfigurationData, PlanChargeData>;
                // A charge whose billing Guid and charge ID already have a comparison is skipped,
                // so adding the same charge twice creates one entry.
                if (SelectedComparisons == null || !SelectedComparisons.Any(
                    x => (x.BillingComparisonData.Charge.Item1.Item1 == selectedCharge.Item1.TouConfigurationID
                    && x.BillingComparisonData.Charge.Item2 == selectedCharge.Item2.ID)))
                {
                    var viewModel =
                        new SelectedBillingComparisonViewModel(
                            selectedCharge,
                            null,
                            UnselectComparison);
                    SelectedComparisons.Add(viewModel);

                    // Only user additions are written to the widget data; initial items come from
                    // it already.
                    if (!isInitial)
                    {
                        _billingWidgetData.Comparisons.Add(viewModel.BillingComparisonData);
                    }
                }
            }
        }

        private void SelectedCharges_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions are handled; removing an item from SelectedCharges leaves its
            // comparison in place.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                SetCharges(e.NewItems);
            }
        }

        private void SelectedBillingsToCompare_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                // A selected billing adds every charge of it to ChargesToCompare. Only Add and
                // Reset are handled, and other actions leave ChargesToCompare unchanged.
                case NotifyCollectionChangedAction.Add:
                    {
                        foreach (var obj in e.NewItems)
                        {
                            TOUConfigurationData billing = obj as TOUConfigurationData;
                            if (billing != null)
                            {
                                foreach (var charge in billing.ChargeCollection.Items)
                                {
                                    ChargesToCompare.Add(new Tuple<TOUConfigurationData, PlanChargeData>(billing, charge));
                                }
                            }
                        }
                        break;
                    }
                case NotifyCollectionChangedAction.Reset:
                    {
                        ChargesToCompare.Clear();
                        break;
                    }
            }
        }

        private void SelectedChargesToCompare_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    break;
            }
        }
        #endregion

        public override bool IsValid()
        {
            // Valid once at least one comparison is selected.
            return SelectedComparisons.Any();
        }
    }
}
