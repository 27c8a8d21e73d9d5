/*
 * One detection rule. It names the measured parameter to watch and what it is compared against: a
 * reference type with an optional reference parameter, configuration or user value. It holds two
 * deviation limits joined by a logic operator, plus a minimum hysteresis duration. Most settings
 * are fixed in the constructor through private setters, but the measured parameters, relation
 * types and hysteresis stay writable. Clone builds a new instance holding the same values and the
 * same referenced objects.
 */
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.Common.EventDetectionModule.Enums;

namespace FENROBEX.Server.Common.EventDetectionModule.EventConfigData
{
    public class EventDetection
    {
        /// <summary>
        /// The parameter is given as text in the constructor. SpecificMsrPrm is set only afterwards
        /// and stays null until then.
        /// </summary>
        public string DefinedMsrPrm { get; set; }
        public MeasurementParameterBase SpecificMsrPrm { get; set; }

        public ReferenceTypeEnum RefType { get; private set; }
        public ConfigurationParameterBase RefConfiguration { get; private set; }
        public MeasurementParameterBase RefMsrPrm { get; set; }

        public float UserDefinedVal { get; private set; }
        public uint NumOfIntervalsForAvgCalc { get; private set; }
        public ParamCodeAndConfRelationEnum ParamCodeAndConfRelationTypeA { get; set; }
        public ParamCodeAndConfRelationEnum ParamCodeAndConfRelationTypeB { get; set; }
        public bool IsDeviationInPercent { get; private set; }
        public float DeviationValA { get; private set; }
        public float DeviationValB { get; private set; }
        public float Hysteresis { get; private set; }

        public DeviationEqualityEnum DevaitionEqualityA { get; private set; }
        public DeviationEqualityEnum DevaitionEqualityB { get; private set; }
        public LogicBetweenOperatorsEnum LogicBetweenOperatorsType { get; private set; }
        public long MinimumHysteresisDuration { get; private set; }
        public bool IsMinimumHysteresisInTicks { get; private set; }

        public EventDetection(string msrPrm, 
            ReferenceTypeEnum refType, MeasurementParameterBase refMsrPrm, 
            float userDefinedVal, uint numOfIntervalsForAvgCalc,
            bool isDeviationInPercent, float deviationValA, float deviationValB, 
            DeviationEqualityEnum devaitionEqualityA, DeviationEqualityEnum devaitionEqualityB, ConfigurationParameterBase refConfiguration,
            LogicBetweenOperatorsEnum logicBetweenOperatorsType, 
            long minimumHysteresisDuration, bool isMinimumHysteresisInTicks
            )
        {
            DefinedMsrPrm = msrPrm;
            RefType = refType;
            RefMsrPrm = refMsrPrm;
            UserDefinedVal = userDefinedVal;
            NumOfIntervalsForAvgCalc = numOfIntervalsForAvgCalc;
            IsDeviationInPercent = isDeviationInPercent;
            DeviationValA = deviationValA;
            DeviationValB = deviationValB;
            RefConfiguration = refConfiguration;
            DevaitionEqualityA = devaitionEqualityA;
            DevaitionEqualityB = devaitionEqualityB;
            LogicBetweenOperatorsType = logicBetweenOperatorsType;
            MinimumHysteresisDuration = minimumHysteresisDuration;
            IsMinimumHysteresisInTicks = isMinimumHysteresisInTicks;

            // A Moder reference forces the averaging window to one interval whatever was passed.
            // For example, a requested 10 becomes 1, and a clone of such a rule also gets 1.
            if (RefType == ReferenceTypeEnum.Moder)
            {
                NumOfIntervalsForAvgCalc = 1;
            }
        }

        /// <summary>
        /// Rebuilds through the constructor, then sets the four properties the constructor does not
        /// take. Hysteresis has a private setter, which the initializer can use because it runs
        /// inside the class. RefMsrPrm, SpecificMsrPrm and RefConfiguration point to the same
        /// objects as the source.
        /// </summary>
        public EventDetection Clone()
        {
            return new EventDetection(DefinedMsrPrm, RefType, RefMsrPrm, UserDefinedVal, NumOfIntervalsForAvgCalc, IsDeviationInPercent, DeviationValA, DeviationValB, DevaitionEqualityA, DevaitionEqualityB, RefConfiguration, LogicBetweenOperatorsType, MinimumHysteresisDuration, IsMinimumHysteresisInTicks)
            { 
                SpecificMsrPrm = this.SpecificMsrPrm, 
                ParamCodeAndConfRelationTypeA = this.ParamCodeAndConfRelationTypeA,
                ParamCodeAndConfRelationTypeB = this.ParamCodeAndConfRelationTypeB,
                Hysteresis = this.Hysteresis
            };
        }
    }
}
