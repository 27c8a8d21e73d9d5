/*
 * Billing widget view model that holds one BaseBillingWidgetViewModel per billing configuration
 * and tracks the selected one through an index stored in the widget's billing data. The
 * constructor rebuilds the list from saved tables. RebuildChart fetches billing for the chosen
 * charges from the server, plus an optional comparison set, and rebuilds the list inside a
 * dispatcher call. Because the index lives in BillingData, it persists across rebuilds, and it is
 * reset to 0 when it falls out of range. The remaining helpers add Excel headers and group total
 * rows to the grid data source.
 */
using DevExpress.Xpf.Core.Native;
using DevExpress.Xpf.Editors;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Energy.DataSource;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class CustomBillingWidgetViewModel : CustomWidgetBaseViewModel
    {
        private WidgetDataSource widgetDataSource;
        private BaseBillingWidgetViewModel _selectedBilling;

        public ObservableCollection<BaseBillingWidgetViewModel> Billings { get; private set; } = new ObservableCollection<BaseBillingWidgetViewModel>();
        /// <summary>
        /// When the saved map is not empty, its stored SelectedBillingIndex must be a valid
        /// position in Billings. Billings follows the map's enumeration order.
        /// </summary>
        public CustomBillingWidgetViewModel(Tuple<CustomDashboardDatasource, WidgetDataSource> widgetData)
        {
            WidgetData = widgetData;

            _gridDataSource = new BillingWidgetGridDataSource();
            if (BillingData.TablesDataMap.Count > 0)
            {
                foreach (var kvp in BillingData.TablesDataMap)
                {
                    BaseBillingWidgetViewModel model = new BaseBillingWidgetViewModel(kvp.Key, kvp.Value, this);
                    Billings.Add(model);
                }
                SelectedBilling = Billings[BillingData.SelectedBillingIndex];
                RaisePropertyChanged("SelectedBillingIndex");
            }
        }

        public WidgetBillingData BillingData
        {
            get => WidgetData.Item2 as WidgetBillingData;
        }

        public BaseBillingWidgetViewModel SelectedBilling
        {
            get => _selectedBilling;
            set
            {
                _selectedBilling = value;
                RaisePropertyChanged("SelectedBilling");
            }
        }

        public IWidgetBillingLayoutProvider Behavior { get; set; }

        /// <summary>
        /// A negative value clears the selection and leaves the stored index untouched. A
        /// non-negative value is stored and must be within Billings. Both notifications are raised
        /// in either case.
        /// </summary>
        public int SelectedBillingIndex
        {
            get => BillingData.SelectedBillingIndex;
            set
            {
                if (value > -1)
                {
                    BillingData.SelectedBillingIndex = value;
                    SelectedBilling = Billings[BillingData.SelectedBillingIndex];
                }
                else
                {
                    SelectedBilling = null;
                }

                RaisePropertyChanged("SelectedBilling");
                RaisePropertyChanged("SelectedBillingIndex");
            }
        }

        /// <summary>
        /// Builds charge id and index pairs from the comparisons. It then asks the primary proxy
        /// for billing and, when CompareTo is on, asks the comparison proxy for the same ids.
        /// </summary>
        public async override Task RebuildChart(ResolutionObject resolution, string notificationMessage)
        {
            try
            {
                FENROBEXResultStatusPair<List<EnergyBillingObject>> req;
                var chargesId = new List<Tuple<Guid, int>>();
                VisualState = WizardVisualState.Busy;
                NotificationMessage = notificationMessage;
                foreach (var item in BillingData.Comparisons)
                {
                    chargesId.Add(new Tuple<Guid, int>(item.Charge.Item1.Item1, item.Charge.Item2));
                }

                req = await _energyCommunication.GetProxy(false).GetBilling(chargesId);
                FENROBEXResultStatusPair<List<EnergyBillingObject>>? reqComp = null;
                if (BillingData.ResolutionObject != null && BillingData.ResolutionObject.CompareTo)
                {
                    reqComp = await _energyCommunication.GetProxy(true).GetBilling(chargesId);
                }
                // The requests have finished before this call, so Billings is cleared and refilled
                // within a single dispatcher call.
                _dispatcher.Invoke(() =>
                {
                    Billings.Clear();
                    if (req.ResponseStatus == PQZStatus.OK)
                    {
                        // Comparison results are paired by position i, which relies on both
                        // responses sharing one order. Objects with no items are skipped, but i
                        // still advances for both. Example: primary [A empty, B] and comparison
                        // [A', B'] gives B its rows from B'.
                        for (int i = 0; i < req.Response.Count; i++)
                        {
                            var energyBillingObject = req.Response[i];
                            if (energyBillingObject.Items.Count == 0) continue;
                            BaseBillingWidgetViewModel model = new BaseBillingWidgetViewModel(energyBillingObject, this);
                            if(reqComp != null && reqComp.Value.ResponseStatus == PQZStatus.OK)
                            {
                                model.AddCompareRows(reqComp.Value.Response[i]);
                            }
                            Billings.Add(model);
                        }
                    }

                    RaisePropertyChanged("Billings");

                    // The return only leaves the lambda, so Resolution is still assigned after
                    // Invoke.
                    if (Billings.Count == 0)
                    {
                        SelectedBillingIndex = -1;
                        return;
                    }

                    // Example: a saved index of 3 with only 2 billings is reset to 0 before use,
                    // which keeps Billings[index] in range.
                    if (BillingData.SelectedBillingIndex < 0 || BillingData.SelectedBillingIndex >= Billings.Count)
                    {
                        BillingData.SelectedBillingIndex = 0;
                    }

                    // Raised after the index correction, so listeners see the corrected value.
                    BillingData.FireChanges();

                    SelectedBilling = Billings[BillingData.SelectedBillingIndex];
                    RaisePropertyChanged("SelectedBillingIndex");

                    VisualState = WizardVisualState.DONE;

                    NotificationMessage = "";


                });
                // Runs after the dispatcher call returns, whether or not any billing was built.
                BillingData.Resolution = resolution.SubResolution;

            }
            catch (Exception ex)
            {
                // Any exception, from either request or from the UI update, is logged and then
                // shown as the Fail state with a translated message.
                UILoggerUtils.LogException(ex);
                _dispatcher.Invoke(() =>
                {
                    VisualState = WizardVisualState.Fail;
                    NotificationMessage =
                       TranslationManager.Instance.TranslateOrSetDefault("Energy_FailToBuildChart_Message",
                           "Fail to build chart");
                });
            }

        }

        /// <summary>
        /// Appends, without clearing, in this order: Charge, Tariff, Quantity, then a Quantity
        /// labelled with compareTime in formatString when comparing. After those come Units, Cost
        /// and, when comparing, a second Cost.
        /// </summary>
        private void CreateBillingExcelHeaders(ResolutionObject resolution, DateTime compareTime, string formatString)
        {
            _gridDataSource.BillingExcelHeaders.Add(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ChargeTab_Charge", "Charge"));
            _gridDataSource.BillingExcelHeaders.Add(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_Tariff", "Tariff"));
            _gridDataSource.BillingExcelHeaders.Add(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_QuantityCaption", "Quantity"));
            if (resolution.CompareTo)
            {
                _gridDataSource.BillingExcelHeaders.Add(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_QuantityCaption", "Quantity") + " (" + compareTime.ToString(formatString) + ")");
            }
            _gridDataSource.BillingExcelHeaders.Add(TranslationManager.Instance.TranslateOrSetDefault("System_TOU_GeneralTab_Units", "Units"));
            _gridDataSource.BillingExcelHeaders.Add(TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_BillingWidget_Cost", "Cost"));
            if (resolution.CompareTo)
            {
                _gridDataSource.BillingExcelHeaders.Add(TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_BillingWidget_Cost", "Cost"));
            }
        }

        /// <summary>
        /// Builds one summary row aligned with those headers: blanks under Charge, Tariff,
        /// Quantity, the compared Quantity if any and Units, then the cost totals. Example:
        /// totalCost 12.5 with numericFormat "{0:N2}" and currency "$" gives the translated Total
        /// label followed by " 12.50$". compareTotalCostForPrint is written only when comparing.
        /// </summary>
        private void AddGroupSummary(ResolutionObject resolution, string currency, ref double totalQty, double totalCost, out double totalCostForPrint, ref double compareTotalQty, double compareTotalCost, ref double compareTotalCostForPrint, out List<string> groupSummary, string numericFormat)
        {
            groupSummary = new List<string>();
            groupSummary.Add(string.Empty);
            groupSummary.Add(string.Empty);
            groupSummary.Add(string.Empty);
            if (resolution.CompareTo)
            {
                groupSummary.Add(string.Empty);
            }
            groupSummary.Add(string.Empty);
            totalCostForPrint = totalCost;
            groupSummary.Add(TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_BillingWidget_Total", "Total:") + " " + string.Format(numericFormat, totalCostForPrint) + currency);
            if (resolution.CompareTo)
            {
                compareTotalCostForPrint = compareTotalCost;
                groupSummary.Add(TranslationManager.Instance.TranslateOrSetDefault("EnergyModule_BillingWidget_Total", "Total:") + " " + string.Format(numericFormat, compareTotalCostForPrint) + currency);
            }
            _gridDataSource.BillingExcelData.Add(groupSummary);
        }

        /// <summary>
        /// Adds the row's totals to the running costs and counts a null total as 0. Example:
        /// totalCost 10 with Total null stays 10, while ComparedTotal 4 adds 4 to compareTotalCost.
        /// The quantity arguments are left unchanged.
        /// </summary>
        private static void CalcQtyAndCostForCharge(ref double totalQty, ref double totalCost, ref double compareTotalQty, ref double compareTotalCost, SimpleBillingRowData selectedRow)
        {
            totalCost = totalCost + (selectedRow.Total.HasValue ? selectedRow.Total.Value : 0D);
            compareTotalCost = compareTotalCost + (selectedRow.ComparedTotal.HasValue ? selectedRow.ComparedTotal.Value : 0D);
        }
    }
}
