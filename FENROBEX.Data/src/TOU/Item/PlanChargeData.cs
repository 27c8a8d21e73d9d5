/*
 * Named, numbered charge within a plan, pairing a ChargeTypeEnum with the object that holds that
 * type's data and rules. Units are read from that data object, and equality looks only at name, ID
 * and charge type.
 */
using System;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Logging;
using FENROBEX.Translator;

namespace FENROBEX.Data.TOU.Item
{
    public class PlanChargeData : IEquatable<PlanChargeData>
    {
        public PlanChargeData()
        {
        }

        /// <summary>
        /// When no data is passed, a default data object is built for the charge type: consumption,
        /// demand, fix, tax or penalties. An unlisted type leaves ChargeData null. Passed data is
        /// stored as is, even if its kind differs from chargeType.
        /// </summary>
        public PlanChargeData(int id, string name, ChargeTypeEnum chargeType = ChargeTypeEnum.Consumption, ChargeBaseData chargeTypeData = null)
        {
            ID = id;
            Name = name;
            ChargeType = chargeType;
            if (chargeTypeData == null)
            {
                switch (chargeType)
                {
                    case ChargeTypeEnum.Consumption:
                    {
                        ChargeData = new ChargeConsumptionData();
                        break;
                    }

                    case ChargeTypeEnum.Demand:
                    {
                        ChargeData = new ChargeDemandData();
                        break;
                    }

                    case ChargeTypeEnum.Fix:
                    {
                        ChargeData = new ChargeFixData();
                        break;
                    }

                    case ChargeTypeEnum.Tax:
                    {
                        ChargeData = new ChargeTaxData();
                        break;
                    }

                    case ChargeTypeEnum.Penalties:
                    {
                        ChargeData = new ChargePenaltiesData();
                        break;
                    }
                }

                return;
            }
            ChargeData = chargeTypeData;
        }

        public string Name { get; set; }

        public int ID { get; set; }

        public ChargeTypeEnum ChargeType { get; set; }

        public ChargeBaseData ChargeData { get; set; }

        /// <summary>
        /// ChargeData is not compared, so two charges with the same name, ID and type are equal
        /// even when their rules differ.
        /// </summary>
        public bool Equals(PlanChargeData other)
        {
            return Name == other.Name && ID == other.ID && ChargeType == other.ChargeType;
        }

        /// <summary>
        /// Delegates to ChargeData, so a charge built with ChargeTypeEnum.Penalties and no data
        /// reports KWh.
        /// </summary>
        public ChargeUnitsEnum GetUnits()
        {
            return ChargeData.GetUnits();
        }
    }
}
