/*
 * Holds the rows of one billing configuration for the billing widget. One constructor takes rows
 * that were already built, together with a billing id and a name. The other builds rows from a
 * server billing result and merges items that share tariff name, charge name and formatted local
 * billing date by summing their quantity and cost. AddCompareRows then runs on the same instance
 * to fill compared quantity and total from a second result matched by the same key. The parent
 * widget supplies the widget data and the dashboard datasource used for the currency symbol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using DevExpress.Xpf.Core.Native;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Energy.DataSource;

using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.TOU;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Data.TOU.Utils;
using FENROBEX.Translator;

namespace FENROBEX.Client.EnergyModule.ViewModel
{
    public class BaseBillingWidgetViewModel : BaseNamedViewModel
    {
        private Dictionary<ChargeTypeEnum, List<PlanChargeData>> _chargesGroupedByType;
        private TOUConfigurationData _billingConf;
        private WidgetBillingData _widgetData;
        private List<Tuple<string, Guid>> _selectedComponentsWithSameBilling;
        private double _totalPrice;
        private Guid _billingID;
        private bool isOnSoftLoad;
        private bool _isCompareTo;
        private EnergyBillingObject billObj;

        /// <summary>
        /// The lookup and merge code treats every row as SimpleBillingRowData. The initializer
        /// gives the constructor that reads the server result an empty list to fill.
        /// </summary>
        public List<BaseBillingRowData> Rows { get; private set; } = new List<BaseBillingRowData>();

        /// <summary>
        /// Keeps a reference to the given rows list and does no merging. Item1 is the billing id
        /// and Item2 the display name.
        /// </summary>
        public BaseBillingWidgetViewModel(Tuple<Guid, string> billng, List<BaseBillingRowData> rows, CustomBillingWidgetViewModel parent) : base("Billing")
        {
            _billingID = billng.Item1;
            Parent = parent;
            SetDisplayName(billng.Item2);
            Rows = rows;
        }

        /// <summary>
        /// Example: two items with the same tariff, charge and local date and costs 10 and 5 end up
        /// as one row with Total 15. Their quantities are summed the same way.
        /// </summary>
        public BaseBillingWidgetViewModel(EnergyBillingObject billObj, CustomBillingWidgetViewModel parent) : base(TranslationManager.Instance.TranslateOrSetDefault("System_Billing_Title", "Billing"))
        {
            this.billObj = billObj;
            _billingID = billObj.Billing.TouConfigurationID;
            Parent = parent;
            SetDisplayName(billObj.Billing.ConfigurationCollection.CalendarName);


            foreach (var item in billObj.Items)
            {
                var existedRow = FindExistedRow(item, Rows);
                if (existedRow != null)
                {
                    var row = existedRow as SimpleBillingRowData;
                    // A null value means nothing has been stored yet. Using += on a null nullable
                    // keeps it null, so the first value is assigned instead of added.
                    if (row.Quantity != null)
                    {
                        row.Quantity += item.QuantityObj?.Value;
                    }
                    else
                    {
                        row.Quantity = item.QuantityObj?.Value;
                    }

                    if (row.Total != null)
                    {
                        row.Total += item.CostObj?.Value;
                    }
                    else
                    {
                        row.Total = item.CostObj?.Value;
                    }
                }
                else
                {
                    // AddCompareRows passes true here for items that appear only in the comparison
                    // result.
                    SimpleBillingRowData chargeRow = new SimpleBillingRowData(item, false);
                    Rows.Add(chargeRow);
                }
            }
        }



        /// <summary>
        /// Matches on tariff name, charge name and the billing date converted from UTC to the local
        /// offset and formatted with the billing date format. Items whose formatted dates are equal
        /// therefore share one row.
        /// </summary>
        private BaseBillingRowData FindExistedRow(EnergyBillingItem item, List<BaseBillingRowData> rows)
        {
            return rows.FirstOrDefault(x =>
            {
                var row = x as SimpleBillingRowData;
                return row.TariffName == item.Tariff.Item1.Name &&
                       row.ChargeName == item.Charge.Name &&
                       row.BillingDate == LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(item.BillingDate).ToString(EnergyDateTimeUtils.BillingDateForamtStr);
            });
        }

        public CustomBillingWidgetViewModel Parent { get; private set; }

        public CustomWidgetBaseViewModel WidgetBaseVM => (CustomBillingWidgetViewModel)Parent;

        /// <summary>
        /// Returns an empty string when the parent chain is missing or when no datasource
        /// configuration has this billing's configuration id. Otherwise it returns whatever
        /// TryGetCurrencySymbol reports for that configuration's currency.
        /// </summary>
        public string CurrencySymbol
        {
            get
            {
                var currencySymbol = string.Empty;

                if (Parent == null || Parent.Parent == null)
                {
                    return "";
                }
                var billingConfig =
                    Parent.Parent.GetCustomDashboardDatasource()
                        .TOUConfigurationsMap.Values.FirstOrDefault(x => x.TouConfigurationID == _billingConf.TouConfigurationID);

                if (billingConfig == null)
                {
                    return currencySymbol;
                }

                CurrencyUtils.TryGetCurrencySymbol(billingConfig.ConfigurationCollection.Currency, out currencySymbol);

                return currencySymbol;
            }
        }


        /// <summary>
        /// Reads the parent's widget data on every access. It yields null when any link in the
        /// chain is missing or when Item2 is not billing data.
        /// </summary>
        public WidgetBillingData WidgetData
        {
            get
            {
                if (Parent != null && Parent.WidgetData != null && Parent.WidgetData.Item2 != null)
                    return Parent.WidgetData.Item2 as WidgetBillingData;
                return null;
            }
        }

        public WidgetBillingRowType BillingType { get; private set; }

        public Guid GetBillingID() => _billingID;


        /// <summary>
        /// DisplayName is set only while BillingType holds the enum's default value. For any other
        /// value it keeps the name passed to the base constructor.
        /// </summary>
        private void SetDisplayName(string billing)
        {
            switch (BillingType)
            {
                case default(WidgetBillingRowType):
                    DisplayName = billing;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Uses the same key as the constructor, so compared values land on the row with the same
        /// tariff, charge and local date. Unmatched comparison items are added as new rows rather
        /// than dropped.
        /// </summary>
        internal void AddCompareRows(EnergyBillingObject energyBillingObject)
        {
            List<BaseBillingRowData> addedRows = new List<BaseBillingRowData>();
            foreach (var item in energyBillingObject.Items)
            {
                var existedRow = FindExistedRow(item, Rows);
                if (existedRow != null)
                {
                    var row = (SimpleBillingRowData)existedRow;
                    // Same first-value rule as the constructor's merge, because adding to a null
                    // nullable would leave it null.
                    if (row.ComparedQuantity != null)
                    {
                        row.ComparedQuantity += item.QuantityObj.Value;
                    }
                    else
                    {
                        row.ComparedQuantity = item.QuantityObj?.Value;
                    }

                    if (row.ComparedTotal != null)
                    {
                        row.ComparedTotal += item.CostObj.Value;
                    }
                    else
                    {
                        row.ComparedTotal = item.CostObj.Value;
                    }
                }
                else
                {
                    SimpleBillingRowData chargeRow = new SimpleBillingRowData(item, true); ;
                    Rows.Add(chargeRow);
                }
            }
        }
    }
}
