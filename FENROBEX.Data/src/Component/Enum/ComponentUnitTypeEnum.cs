/*
 * Assigns device, investigation-source and external meter kinds fixed ushort values, and attaches
 * their metadata through attributes on the members rather than through code. Values 0 through 45
 * are set explicitly. Members 0 through 40 each carry IsInternalComponent,
 * IsInvestigationComponent and a LocalizedDescription key with default text, and some also add
 * SupportedPush, IsTak2CycleForFrequencyToSync or a SubComponent parent name. Members from 41 on
 * carry no attributes. Everything after NULL is numbered by position, up to NotSet at 352, so the
 * order of those lines is part of each member's value.
 */
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Translator.Utils;
using System;
using System.Data.SqlTypes;
using System.IO.Compression;

namespace FENROBEX.Data.Component.Enum
{
    /// <summary>
    /// Device and investigation-source kinds, backed by a ushort; values up to 255 also survive the
    /// byte casts in FTPDeviceInfo and the mobile app. Each member's attributes mark whether it is internal, whether it is an investigation
    /// source, whether it supports push, and its display text.
    /// </summary>
    public enum ComponentUnitTypeEnum : ushort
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
        /// <summary>
        /// Same four attributes as G4_Fix, differing only in its own localization key and text; the
        /// blank line and the attribute order inside the group leave the value fixed at 1.
        /// </summary>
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

        /// <summary>
        /// Names its parent through nameof(G3), so the string follows any rename of G3, while the
        /// value 4 stays fixed.
        /// </summary>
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

        /// <summary>
        /// Variant letters do not follow alphabetical order by value (D is 3, F is 4, G is 5, V is
        /// 6), so each value must be read from its own line.
        /// </summary>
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

        /// <summary>
        /// G3_M at 8 sits inside the run from 3 to 12 that shares the G3 key and text.
        /// </summary>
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

        /// <summary>
        /// Like every G3 variant, only the value and the member name tell it apart from its
        /// siblings; flags, parent and label are identical.
        /// </summary>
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

        /// <summary>
        /// Closes the G3 family at 12; the family spans 2 through 12, and none of its members has
        /// SupportedPush or IsTak2CycleForFrequencyToSync.
        /// </summary>
        [SubComponent(nameof(G3))]
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_G3", "Power Quality Controller G3")]
        G3_P = 12,

        /// <summary>
        /// Has SupportedPush but no IsTak2CycleForFrequencyToSync, unlike G4_Fix and G4_Portable;
        /// its sub-member G5_Auto_Fetch_Data does not repeat SupportedPush.
        /// </summary>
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

        /// <summary>
        /// Has SupportedPush and its own key, separate from the G4_Fix and G4_Portable keys, with
        /// no SubComponent link to either.
        /// </summary>
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]

        [SupportedPush(value: true)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_G4N", "BlackBox G4N")]
        G4N = 15,

        /// <summary>
        /// Fifth and last member with SupportedPush; the others are G4_Fix, G4_Portable, G5 and
        /// G4N.
        /// </summary>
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


        /// <summary>
        /// Completes the Pure group at 16 to 18; all three are internal and are not investigation
        /// components.
        /// </summary>
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Pure_SIngle_Phase_Only_Voltage", "BlackBox Pure Single-phase voltage-only")]
        Pure_Single_Phase_Only_Voltage = 18,


        /// <summary>
        /// Investigation-only: investigation true and internal false, the same pair that
        /// Investigate_PQDIF, Investigate_PQDIF_For_Binary, Investigate_CSV and Investigate_Tubitak
        /// carry.
        /// </summary>
        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: true)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Investigate_Comtrade", "Comtrade Based Investigation")]
        Investigate_Comtrade = 19,

        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: true)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Investigate_PQDIF", "PQDif Based Investigation")]
        Investigate_PQDIF = 20,

        /// <summary>
        /// Same flags as Investigate_PQDIF at 20; only the value 21, the key and the text set them
        /// apart.
        /// </summary>
        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: true)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Investigate_PQDIF_For_Binary", "Investigate PQDIF For Binary")]
        Investigate_PQDIF_For_Binary = 21,

        /// <summary>
        /// Its key ends in _CSV, without the Investigate_ segment that the neighbouring
        /// investigation keys contain.
        /// </summary>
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

        /// <summary>
        /// Value 25 is the only thing separating it from Investigate_PQZ_Pure at 24, since key,
        /// text and flags all match.
        /// </summary>
        [IsInternalComponent(isInternalComponent: true)]
        [IsInvestigationComponent(isInvestigationComponent: true)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Investigate_PQZ_PURE", "Pure PQZ Based Investigation")]
        Investigate_PQZ_Pure_Summary = 25,

        /// <summary>
        /// Internal and investigation like the other PQZ-based kinds, which take values 23 through
        /// 27.
        /// </summary>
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

        /// <summary>
        /// Investigate_Tubitak (28) and Tubitak (33) are separate values: this one is an
        /// investigation component, and Tubitak is not.
        /// </summary>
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


        /// <summary>
        /// Like Modbus above, it is neither internal nor investigation; its key and text follow the
        /// member name directly.
        /// </summary>
        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Jalrino", "Jalrino")]
        Jalrino = 30,

        /// <summary>
        /// PQDIF_Component (31) is distinct from Investigate_PQDIF (20) and
        /// Investigate_PQDIF_For_Binary (21); unlike them, it is not an investigation component.
        /// </summary>
        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_PQDIF_Component", "PQDIF")]
        PQDIF_Component = 31,

        /// <summary>
        /// Its text adds Revenue Meter to the model name; SELSingleIndividualPhase further down
        /// (78) is a separate value with no attributes.
        /// </summary>
        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_SEL735", "SEL 735 Revenue Meter")]
        SEL735 = 32,

        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Tubitak", "Tubitak")]
        Tubitak = 33,

 
        /// <summary>
        /// Carries the same flag pair as every external kind from Modbus through SchneiderPM1120H,
        /// values 29 to 40.
        /// </summary>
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

        
        /// <summary>
        /// Virtual (36) is a different value from VirtualComponent (227) and Virtual33 (228)
        /// further down, which carry no attributes.
        /// </summary>
        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Virtual", "Virtual")]
        Virtual = 36,

        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_Kron", "Kron")]
        Kron = 37,
        
        /// <summary>
        /// BMR (38) differs from BMRLOAD (185), FlukeBMRA (107) and UNIPHASER_BMR (188), which
        /// carry no attributes.
        /// </summary>
        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_BMR", "BMR")]
        BMR = 38,

        /// <summary>
        /// PMU here is 39; ChannelTypeEnum also has a PMU member, but the two enums are separate
        /// types, so their values are not interchangeable without a cast.
        /// </summary>
        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_PMU", "PMU")]
        PMU = 39,

        /// <summary>
        /// Value 40 is the last member carrying attributes; Dranetz at 41 and every member after it
        /// have none.
        /// </summary>
        [IsInternalComponent(isInternalComponent: false)]
        [IsInvestigationComponent(isInvestigationComponent: false)]
        [LocalizedDescription("Common_ComponentUnitTypeEnum_SchneiderPM1120H", "Schneider PM1120H")]
        SchneiderPM1120H = 40,

        /// <summary>
        /// Dranetz and Custom carry no attributes at all, including no display text.
        /// </summary>
        Dranetz = 41,

        /// <summary>
        /// Explicit values continue through NULL at 45, so these numbers stay put even if members
        /// are inserted among the implicit ones below.
        /// </summary>
        Custom = 42,

        /// <summary>
        /// G4 device types the G4 device map (FENROBEX.G4.Json) reports.
        /// </summary>
        IMA = 43,
        /// <summary>
        /// The lower-case g is part of the name, so a case-sensitive Enum.Parse of G4_Transducer
        /// would not match it.
        /// </summary>
        g4_Transducer = 44,

        /// <summary>
        /// No unit type: a product type text that matches none of the above.
        /// </summary>
        NULL = 45,
        /// <summary>
        /// First implicitly numbered member: it takes NULL plus one, which is 46, and each later
        /// line adds one, so inserting or removing any member from here down renumbers every member
        /// after it.
        /// </summary>
        NotAvailable,
        SIGRA_ESMGradeType,
        SIGRA_ESMRateType,
        G5Pure,
        I5Pure,
        M6,
        M6F,
        M7,
        G5Rack,
        PQZ4200A,
        PQZ3200A,
        PQZ_G5,
        PURE3,
        CTU,
        G5CTU,
        IPS_EQUIPMENT,
        IPS_UNIT,
        FSC_Unit,
        FSC_Equipment,
        CPC,
        PPC,
        B1000v1v2,
        /// <summary>
        /// B1000v3 is 68; the comment line below is not a member, so SingleIndividualPhase is 69
        /// and P3S4803 is 70.
        /// </summary>
        B1000v3,
        // Names the server and other parts use.
        SingleIndividualPhase,
        P3S4803,
        P3S4MTPLR,
        P3S4Universal,
        P3S4Landis_N,
        P3S3Landis_N,
        ElectromationalER,
        P3S4Enermet_V4_3_3,
        P3S4Generic,
        SELSingleIndividualPhase,
        PQZinPhase,
        P3S3,
        P3S2,
        PQZIP_Meter,
        /// <summary>
        /// FocusIII is 83 and FocusII further down is 87; their order does not follow the model
        /// numbers, so neither value can be derived from the other.
        /// </summary>
        FocusIII,
        PQZIP_Nano,
        MeterPro,
        MeterPlus,
        FocusII,
        CF_MODBUS,
        CF_MODBUS_DS,
        CF_MODBUS_AS,
        CF_EN50160_2015_AS,
        CF_EN50160_2015_AS_CLP,
        CF_UNIPER,
        Hiteshi,
        PQZen,
        Ecatode,
        FlukeNetwork,
        AIV,
        ClampOnMeterPQ,
        /// <summary>
        /// PQZip is 100, while PQZIP further down is 230; the names differ only in case, so
        /// case-insensitive parsing cannot tell them apart.
        /// </summary>
        PQZip,
        NPA,
        PowerCommander,
        HMG,
        Ellipse,
        ION9000,
        ClampOnMeterPower,
        FlukeBMRA,
        FlukeRecorder,
        PQManager,
        Sentinel,
        ProMettro,
        DBPower,
        DBIntellicheck,
        Bluegiga,
        /// <summary>
        /// The CF_ members are not contiguous: CF_MODBUS to CF_UNIPER run from 88 to 93, and this
        /// member and the next two resume at 115 to 117.
        /// </summary>
        CF_EN50160_2015_LI_COM_LINK,
        CF_UNIPER_INTER_HARMONIC,
        CF_UPMB,
        EnhancedDspClass3,
        Iec61000430Class_S_Ed3,
        TwoArticleAStandard,
        PACSMART,
        TwoArticleAStandardAndISA100_11a,
        GridPoint41015StandardAndISA100_11a,
        PACStandard,
        LPU2BDI,
        LPU3BDI,
        MCM1000500BasedStandard,
        REPPACM2M3,
        EnhancedDspClass2,
        SiemensA2,
        PSU_MCM,
        MCM1000500PSU,
        Iec61000430Class_A_Ed3,
        SiemensATest,
        SiemensA3,
        Siemens_PAC4200,
        USA_2024_120bA_19D,
        LPU4BDI,
        Iec61000430Class_B_Ed3,
        Siemens_PAC3200,
        UDPAPI,
        TCPAPI,
        DORRATOR_SYS_FILE,
        Gopher_SYS_FILE,
        DORRATOR_FTP_FILE,
        Swell_1506,
        Swan_2210,
        Swan_2100,
        Swan_2220,
        Humming_4580,
        Svelta_4540,
        Gyro_4561,
        Swan_1000,
        Kite_4501,
        Desire_4021,
        Revolution_4535,
        Swan_2200,
        Revolution_4530,
        /// <summary>
        /// Undefined (159) is a separate value from None (173), UNKNOWN (184), Unknown (257),
        /// NotSet (352), NULL (45) and NotAvailable (46); none of these coincide.
        /// </summary>
        Undefined,
        G5_ADMAP,
        Sapphire3p_XTU,
        /// <summary>
        /// G4 is 162, unrelated in value to G4_Fix (0) and G4_Portable (1).
        /// </summary>
        G4,
        G4_3P,
        Sapphire3p_45,
        Sapphire3p_53,
        Sapphire3p_63,
        Sapphire3p_53_63_3ph,
        UEP101,
        UEP105,
        Sapphire1p,
        G5_Lite_Evo,
        Edge2_Lite,
        None,
        G5_Lite,
        EdgeGrid_Lite,
        EG233_Lite,
        EG433_Lite,
        Edge1_Lite,
        myGrid,
        myGrid_Lite,
        myGrid_Lite_Evo,
        PowerLogicEM5XXX,
        CROP_EMU5,
        /// <summary>
        /// UNKNOWN (184) and Unknown (257) differ only in case, so a case-insensitive parse cannot
        /// distinguish them.
        /// </summary>
        UNKNOWN,
        BMRLOAD,
        SatecGx,
        CISCO_IES,
        UNIPHASER_BMR,
        UNIPHASER_LT1000,
        UNIPHASER_LT3000,
        UNIPHASER_BMR_NEW,
        NI9244_PQ204,
        NI9227_IC6,
        NI9244_PQ403,
        NI4463_150V,
        NI4463_300V,
        NI9227_PQ100,
        IM8U4I_I63LA,
        IM8U4I_I20A,
        IM8U4I_I16A,
        IM8U4I_I63A,
        NI9227_PQ101,
        PQZIV,
        NXP,
        PQZIV_IC6,
        NXPV3_IC6,
        PQ204,
        PQ205,
        GEPQM,
        GEPQM_II,
        Siemens_PAC3100,
        Siemens_SENTRON_PAC3100,
        IC5_PQM_XM_H,
        IC5_PQM_XM_S,
        PQM_III,
        PQM_II,
        G4400,
        G4500,
        Siemens_SENTRON_PAC3200,
        Siemens_SENTRON_PAC4200,
        G4100,
        G4420,
        G4430,
        Generic_Modbus,
        G5UnitByVersion,
        G5UnitByVersionFetchBased,
        VirtualComponent,
        Virtual33,
        WF,
        PQZIP,
        PQubeSMARTII,
        PQubeSMART,
        PQZGateway,
        PQZGatewayOEM,
        GatewayPQA,
        Cisco_SMU_CRG_,
        Comtrade_DAC_,
        FIRGraf8_DAC_,
        Microsoft_SCADA_,
        Cisco_SMU_,
        powersight_db_pi1,
        PQBOXDB_PI1,
        powersight_sx,
        ecoreports,
        IxdeliaMiniPQSCPhysicalServerUnit,
        PQSUSBPhysicalUnit,
        MiniPQSCPhysicalServerUnitV2,
        SequoiaAlarmsUnit,
        SequoiaSymAlarmUnit,
        SchneiderCM4000Unit,
        SchneiderPM800Unit,
        PQZTransfer,
        PQZTransferEvent,
        PQIZP,
        /// <summary>
        /// SPM is 255, the highest value that still fits in a byte; SPMTYPE2 below is 256, and
        /// every member after it is above the byte range.
        /// </summary>
        SPM,
        SPMTYPE2,
        Unknown,
        G4DFR,
        G5DFR,
        DR,
        DFRDevice,
        G4M,
        G5M,
        Fusion7000,
        Fusion8000,
        QGUARDTransmission,
        Q800,
        UnitType,
        Source,
        IQ4K,
        IQ400Lite,
        PQZ,
        LNConnectPlus,
        DEFAULT,
        NCU,
        DECU,
        EDECU,
        ESNIFFER,
        EFlorence92,
        EFlorence92LV,
        EvbelorRecorder,
        SpecialFieldPQ,
        FieldPQ,
        ELICERecorder,
        PQube2,
        PQube3,
        NonPowerQualityMeter,
        PQubeG5,
        PQubePure,
        PQubeMini,
        PORTABLE,
        G6A,
        G6,
        G6T,
        G6_Poly,
        G6_Single,
        G6_Single_Portable,
        PQ_Analyzer,
        iPAQ_6200,
        iPAQ_6300,
        iPAQ_6400,
        PowerSentinel,
        /// <summary>
        /// Pure is 303 and Pure1Ph is 304, distinct from Pure_3_Phase (16) and Pure_Single_Phase
        /// (17).
        /// </summary>
        Pure,
        Pure1Ph,
        FENROBEX350,
        FENROBEX400,
        FENROBEX450,
        GROUND,
        MeterG4,
        MeterG41,
        VoltageRMS1Cycle,
        HarmonicsVoltageRMS1Cycle,
        Current1Cycle,
        HarmonicsCurrent1Cycle,
        Temperature,
        Humidity,
        DewPointTemperature,
        DigitalInput,
        DigitalOutput,
        AnalogInput,
        AnalogOutput,
        Instantaneous,
        Watt3PhaseAggr,
        Var3PhaseAggr,
        Var3PhaseAggr4Quad,
        VA3PhaseAggr,
        PF3PhaseAggr,
        AuxVoltge,
        AuxCurrent,
        PowerStorageStateOfCharge,
        SmartGridUnit,
        Channel_VoltageMediumPlus,
        Channel_Voltage,
        Channel_Voltage_SpecialVirtual,
        Channel_Voltage_MS,
        Current_Mode_Unspecified_Module_1Phase3Wire,
        Current_Mode_Unspecified_Module_3Phase3Wire_and_1Phase2Wire,
        ComponentUnitTypeANValem12,
        PQSGPSClock,
        PQSIII,
        PQSIVn3,
        PQSVI,
        Pq_Recorder_V3_A,
        Pq_Recorder_V3_A_8000_series,
        FENROBEX_Device,
        FENROBEX_Group,
        /// <summary>
        /// G5_PURE_UNKNOWN_TYPE (347) and G5_UNKNOWN_TYPE (348) are distinct from Unknown, UNKNOWN
        /// and G5Pure (49).
        /// </summary>
        G5_PURE_UNKNOWN_TYPE,
        G5_UNKNOWN_TYPE,
        G4_G_FIX,
        G4_G_PORT,
        GenericServer,
        /// <summary>
        /// Last member, with value 352; a new member appended after it takes 353 without shifting
        /// any existing value.
        /// </summary>
        NotSet
    }
}
