using FENROBEX.Data.Common.Attributes;
using FENROBEX.Translator.Utils;
using System;
using System.Data.SqlTypes;
using System.IO.Compression;

namespace FENROBEX.Data.Component.Enum
{
    /// <summary>
    /// Device and investigation-source kinds, stored as a byte, so values must stay within 0 to
    /// 255. Each member's attributes mark whether it is internal, whether it is an investigation
    /// source, whether it supports push, and its display text.
    /// </summary>
    public enum ComponentUnitTypeEnum : byte
    {
        /// <summary>
        /// Fixed and portable G4 both carry IsTak2CycleForFrequencyToSync and SupportedPush, which
        /// most other members lack.
        /// </summary>
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [IsTak2CycleForFrequencyToSync(value: true)]
        [SupportedPush(value: true)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_G4_Fix", "BlackBox Fix G4")]
        G4_Fix = 0,
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [IsTak2CycleForFrequencyToSync(value: true)]

        [LocalizedDescription("Common_ComponentUnitTypeEnum_G4_Portable", "BlackBox Portable G4")]
        [SupportedPush(value: true)]
        G4_Portable = 1,

        /// <summary>
        /// G3 is the parent that the G3_* members below name through SubComponent.
        /// </summary>
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_G3", "Power Quality Controller G3")]
        G3 = 2,

        /// <summary>
        /// Every G3 variant reuses the G3 localization key and text, so the variants all show the
        /// same label.
        /// </summary>
        [SubComponent(nameof(G3))]
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_G3", "Power Quality Controller G3")]
        G3_D = 3,

        [SubComponent(nameof(G3))]
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_G3", "Power Quality Controller G3")]
        G3_F = 4,

        [SubComponent(nameof(G3))]
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_G3", "Power Quality Controller G3")]
        G3_G = 5,

        [SubComponent(nameof(G3))]
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_G3", "Power Quality Controller G3")]
        G3_V = 6,

        [SubComponent(nameof(G3))]
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_G3", "Power Quality Controller G3")]
        G3_W = 7,

        [SubComponent(nameof(G3))]
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_G3", "Power Quality Controller G3")]
        G3_M = 8,

        [SubComponent(nameof(G3))]
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_G3", "Power Quality Controller G3")]
        G3_U = 9,

        [SubComponent(nameof(G3))]
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_G3", "Power Quality Controller G3")]
        G3_T = 10,

        [SubComponent(nameof(G3))]
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_G3", "Power Quality Controller G3")]
        G3_S = 11,

        [SubComponent(nameof(G3))]
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_G3", "Power Quality Controller G3")]
        G3_P = 12,

        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]

        [SupportedPush(value: true)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_G5", "BlackBox DFR G5")]
        G5 = 13,

        /// <summary>
        /// Refers to G5 as its parent through SubComponent and shares the G5 display text.
        /// </summary>
        [SubComponent(nameof(G5))]
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_G5", "BlackBox DFR G5")]
        G5_Auto_Fetch_Data = 14,

        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]

        [SupportedPush(value: true)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_G4N", "BlackBox G4N")]
        G4N = 15,

        [SupportedPush(value: true)]

        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Pure", "BlackBox Pure Poly-phase")]
        Pure_3_Phase = 16,

        /// <summary>
        /// Unlike Pure_3_Phase, the single-phase kinds carry no SupportedPush attribute.
        /// </summary>
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Pure_SIngle_Phase", "BlackBox Pure Single-phase")]
        Pure_Single_Phase = 17,


        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Pure_SIngle_Phase_Only_Voltage", "BlackBox Pure Single-phase voltage-only")]
        Pure_Single_Phase_Only_Voltage = 18,


        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: true)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Investigate_Comtrade", "Comtrade Based Investigation")]
        Investigate_Comtrade = 19,

        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: true)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Investigate_PQDIF", "PQDif Based Investigation")]
        Investigate_PQDIF = 20,

        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: true)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Investigate_PQDIF_For_Binary", "Investigate PQDIF For Binary")]
        Investigate_PQDIF_For_Binary = 21,

        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: true)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_CSV", "CSV Based Investigation")]
        Investigate_CSV = 22,

        /// <summary>
        /// The PQZ-based investigations are both internal and investigation components, whereas the
        /// Comtrade, PQDIF, CSV and Tubitak investigations are not internal.
        /// </summary>
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: true)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Investigate_PQZ", "PQZ Based Investigation")]
        Investigate_PQZ = 23,

        /// <summary>
        /// Pure and Pure summary share one localization key and text, so they show the same label.
        /// </summary>
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: true)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Investigate_PQZ_PURE", "Pure PQZ Based Investigation")]
        Investigate_PQZ_Pure = 24,

        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: true)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Investigate_PQZ_PURE", "Pure PQZ Based Investigation")]
        Investigate_PQZ_Pure_Summary = 25,

        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: true)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Investigate_PQZ_Server", "Sapphire Export Investigation")]
        Investigate_PQZ_Server = 26,


        /// <summary>
        /// The only investigation kind that also carries IsTak2CycleForFrequencyToSync.
        /// </summary>
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: true)]
        [IsTak2CycleForFrequencyToSync(value: true)]

        [LocalizedDescription("Common_ComponentUnitTypeEnum_Investigate_PQZIP", "PQZIP Based Investigation")]
        Investigate_PQZIP = 27,

        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: true)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Investigate_Tubitak", "Tubitak Investigation")]
        Investigate_Tubitak = 28,

        /// <summary>
        /// From here on, external device and file kinds are neither internal nor investigation
        /// components.
        /// </summary>
        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Modbus", "Modbus")]
        Modbus = 29,


        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Jalrino", "Jalrino")]
        Jalrino = 30,

        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_PQDIF_Component", "PQDIF")]
        PQDIF_Component = 31,

        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_SEL735", "SEL 735 Revenue Meter")]
        SEL735 = 32,

        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Tubitak", "Tubitak")]
        Tubitak = 33,

 
        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Belnorel", "Belnorel")]
        Belnorel = 34,

        /// <summary>
        /// Comtrade
        /// </summary>
        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_COMTRADE", "COMTRADE")]
        COMTRADE = 35,

        
        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Virtual", "Virtual")]
        Virtual = 36,

        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Kron", "Kron")]
        Kron = 37,
        
        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_BMR", "BMR")]
        BMR = 38,

        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_PMU", "PMU")]
        PMU = 39,

        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_SchneiderPM1120H", "Schneider PM1120H")]
        SchneiderPM1120H = 40,

        /// <summary>
        /// Dranetz and Custom carry no attributes at all, including no display text.
        /// </summary>
        Dranetz = 41,

        Custom = 42,

        /// <summary>
        /// G4 device types the G4 device map (FENROBEX.G4.Json) reports.
        /// </summary>
        IMA = 43,
        g4_Transducer = 44,

        /// <summary>
        /// No unit type: a product type text that matches none of the above.
        /// </summary>
        NULL = 45,
    }
}
