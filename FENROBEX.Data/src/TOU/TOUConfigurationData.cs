/*
 * Holds one time-of-use configuration: calendar settings, tariffs, charges, shifts, seasons,
 * groups, range groups, plan records and templates, each in its own collection property. The
 * constructor that takes a name fills every collection with an empty instance and sets default
 * calendar values through SetDefaultValues, while the parameterless one leaves all of them null.
 * IsTariffUsedForTime checks a tariff against a sample time and the configured charges, so a
 * caller can tell whether that tariff would take part in aggregating one measurement type at that
 * moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;



using System.Xml.Xsl;

using FENROBEX.Data;

using FENROBEX.Data.TOU.Item.PlanRecord;
using FENROBEX.Data.TOU.ItemCollection;
using FENROBEX.Data.TOU.Enums;

using TelroLor ;

using BaseRecordData = FENROBEX.Data.TOU.Item.BaseRecordData;
using TariffData = FENROBEX.Data.TOU.Item.TariffData;
using PlanChargeData = FENROBEX.Data.TOU.Item.PlanChargeData;
using HoursAndMinutesData = FENROBEX.Data.TOU.Item.HoursAndMinutesData;

namespace FENROBEX.Data.TOU
{
    public class TOUConfigurationData
    {
        private string _XMLFormatVersion;

        /// <summary>
        /// Fills every collection before the object is used, so the collection properties are
        /// non-null right after construction.
        /// </summary>
        public TOUConfigurationData(string confName)
        {
            this.SetDefaultValues(confName);
        }


        /// <summary>
        /// Leaves every collection property null; code that reads them must first assign them or
        /// call SetDefaultValues.
        /// </summary>
        public TOUConfigurationData()
        {
        }

        public Guid TouConfigurationID
        {
            get; set;
        }

        public ConfigurationDataCollection ConfigurationCollection
        {
            get;
            set;
        }

        public TariffDataCollection TariffCollection
        {
            get; set;
        }

        public ChargeDataCollection ChargeCollection
        {
            get;
            set;
        }

        public ShiftDataCollection Shifts
        {
            get; set;
        }

        public List<PlanRecordSeasonData> Seasons
        {
            get; set;
        }

        public GroupDataCollection GroupCollection
        {
            get; set;
        }

        public RangeGroupDataCollection RangeGroupCollection
        {
            get; set;
        }

        public PlanRecordDataCollection PlanRecordCollection
        {
            get; set;
        }

        public List<BaseRecordData> TemplatesCollection
        {
            get;
            set;
        }

        public String XMLFormatVersion
        {
            get
            {
                return _XMLFormatVersion;
            }
            set
            {
                _XMLFormatVersion = value;
            }
        }

        /// <summary>
        /// Replaces every collection with a new empty one, so calling it on a populated
        /// configuration discards all existing tariffs, charges, shifts, seasons and records.
        /// </summary>
        public void SetDefaultValues(String confName)
        {
            ConfigurationCollection = new ConfigurationDataCollection();

            // The same name is written to both Name and the calendar name, so the two start out
            // equal but are stored separately afterwards.
            Name = confName;
            ConfigurationCollection.CalendarName = confName;
            ConfigurationCollection.Description = string.Empty;
            ConfigurationCollection.GMT = new HoursAndMinutesData(0, 0);
            // The effective period covers the current local year, from January 1 up to January 1
            // of the next year.
            ConfigurationCollection.EffectiveStartDate = new DateTime(DateTime.Now.Year, 01, 01);
            ConfigurationCollection.EffectiveEndDate = new DateTime(DateTime.Now.Year + 1, 01, 01);

            // Copies the week start from the shared localization settings at the moment of the
            // call; later changes to those settings do not update this configuration.
            ConfigurationCollection.WeekStartAt = LocalizationSettings.LocalizationSettings.Instance.WeekStartsAt;
            // The default is an ISO currency code, the same kind of key that CurrencyUtils uses to
            // look up a symbol.
            ConfigurationCollection.Currency = "USD";

            TariffCollection = new TariffDataCollection();
            Shifts = new ShiftDataCollection();
            GroupCollection = new GroupDataCollection();
            RangeGroupCollection = new RangeGroupDataCollection();
            PlanRecordCollection = new PlanRecordDataCollection();

            TemplatesCollection = new List<BaseRecordData>();
            ChargeCollection = new ChargeDataCollection();
            Seasons = new List<PlanRecordSeasonData>();
        }

        //added for INF-326 - in case the file used for plan recalculation contains data that will not be used for the aggregation - less time will be spent on aggregation
        public bool IsTariffUsedForTime(DateTime timeSamp, TariffData tariff, double total, double aggregatedTill, EnergyCalcType type)
        {
            // All returns true for an empty price list, so a tariff with no prices is reported
            // unused, as is one whose every price starts on a later calendar day than the sample;
            // time of day is ignored here.
            if (tariff.PriceList.All(date => date.EffectiveStartDate.Date > timeSamp.Date))
            {
                return false;
            }
            
            // Returns true at the first charge that matches the measurement kind and accepts the
            // tariff, so the order of charges only affects how soon the loop stops.
            foreach (PlanChargeData c in this.ChargeCollection.Items)
            {
                switch (type)
                {
                    case EnergyCalcType.ConsuptionAct:
                    case EnergyCalcType.ConsumtionReact:
                    case EnergyCalcType.ConsumptionApp:
                        // Custom charges are checked for both consumption and demand types, while
                        // Consumption and Demand charges are checked only for their own kind.
                        if (c.ChargeType == ChargeTypeEnum.Consumption || c.ChargeType == ChargeTypeEnum.Custom)
                        {
                            if (c.ChargeData.HasValidTariff(timeSamp, tariff, total, aggregatedTill, type))
                            {
                                return true;
                            }
                        }
                        break;
                    case EnergyCalcType.DemandAct:
                    case EnergyCalcType.DemandReact:
                    case EnergyCalcType.DemandApp:
                        if (c.ChargeType == ChargeTypeEnum.Demand || c.ChargeType == ChargeTypeEnum.Custom)
                        {
                            if (c.ChargeData.HasValidTariff(timeSamp, tariff, total, aggregatedTill, type))
                            {
                                return true;
                            }
                        }
                        break;
                    // Power factor never matches any charge, so for this type the method always
                    // ends up returning false.
                    case EnergyCalcType.PF:
                        break;
                }
            }

            // Reached when no charge accepts the tariff, which includes an empty charge
            // collection.
            return false;
        }



        #region Property Name
        
        public String Name
        {
            get; set;
        }
        #endregion //EOF Property Name
    }
}
