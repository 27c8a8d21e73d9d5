using System;
using FENROBEX.Translator.Utils;
using FENROBEX.Data.Common.Attributes;

namespace FENROBEX.Data.Measurements.Enums
{
    /// <summary>
    /// Values are explicit and grouped in ranges: 1–22 for channels, 50–56 for power, 57–63 for
    /// line, 64–67 for three-phase totals, and 80–82 for leakage and DC. None is 255, the largest
    /// byte value, so it stays clear of every range. The names the server uses follow from 256 on,
    /// so the type is a ushort.
    /// </summary>
    public enum PhaseMeasurementEnum : ushort
    {
        /// <summary>
        /// The Type attribute text names a PhaseTypeEnum member, so the string must match one of
        /// those names exactly.
        /// </summary>
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV1N", "V1N")]
        UV1N = 1,  
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV2N", "V2N")]
        UV2N = 2,  
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV3N", "V3N")]
        UV3N = 3,  
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UVN", "VN")]
        UVN = 4,
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV1G", "V1G")]
        UV1G = 5,  
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV2G", "V2G")]
        UV2G = 6,  
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV3G", "V3G")]
        UV3G = 7,
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV12", "V12")]
        UV12 = 8,
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV23", "V23")]
        UV23 = 9,
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV31", "V31")]
        UV31 = 10, 

        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UI1", "I1")]
        UI1 = 11,  
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UI2", "I2")]
        UI2 = 12,  
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UI3", "I3")]
        UI3 = 13,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UIN", "IN")]
        UIN = 14,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UIG", "IG")]
        UIG = 15,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UI12", "I12")]
        UI12 = 16,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UI23", "I23")]
        UI23 = 17,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UI31", "I31")]
        UI31 = 18,

        [Type("Freq")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UFrequency", "Frequency")]
        UFREQUENCY = 19,

        /// <summary>
        /// The DC and auxiliary channels continue the 1–22 block. They are tagged Voltage or
        /// Current rather than placed in a separate group.
        /// </summary>
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UVDC", "VDC")]
        UVDC = 20,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UIDC", "IDC")]
        UIDC = 21,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UIAUX", "I Auxiliary")]
        UIAUX = 22,

        /// <summary>
        /// The power members jump to 50, leaving 23–49 unused. Display texts are bare phase labels
        /// such as "1" or "12", so the quantity name must come from elsewhere.
        /// </summary>
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UP1", "1")]
        UP1 = 50,
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UP2", "2")]
        UP2 = 51, 
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UP3", "3")]
        UP3 = 52,
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UPN", "N")]
        UPN = 53,
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UP12", "12")]
        UP12 = 54,
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UP23", "23")]
        UP23 = 55,
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UP31", "31")]
        UP31 = 56,

        [Type("Line")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UL1", "L1")]
        UL1 = 57,
        [Type("Line")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UL2", "L2")]
        UL2 = 58, 
        [Type("Line")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UL3", "L3")]
        UL3 = 59,
        [Type("Line")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_ULN", "LN")]
        ULN = 60,
        [Type("Line")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UL12", "L12")]
        UL12 = 61,
        [Type("Line")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UL23", "L23")]
        UL23 = 62,
        [Type("Line")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UL31", "L31")]
        UL31 = 63, 
        
        /// <summary>
        /// The three-phase aggregates take 64–67, one per group. The power aggregate displays as
        /// "Total" rather than "P123".
        /// </summary>
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UV123", "V123")]
        UV123 = 64,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UI123", "I123")]
        UI123 = 65,
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UP123", "Total")]
        UP123 = 66,
        [Type("Line")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UL123", "L123")]
        UL123 = 67,
        /// <summary>
        /// Leakage and DC power start at 80. UPDC is tagged Power, while UVDC and UIDC keep their
        /// values in the low block.
        /// </summary>
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UVLEAK", "V Leakage")]
        UVLEAK = 80,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UILEAK", "I Leakage")]
        UILEAK = 81,
        [Type("Power")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_UPDC", "DC")]
        UPDC = 82,
        /// <summary>
        /// Sequence and difference phasors that Modbus devices report (FENROBEX.Modbus reads them
        /// from a device's phasor list).
        /// </summary>
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_PosDir_Voltage", "V Positive")]
        PosDir_Voltage = 83,
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_NegDir_Voltage", "V Negative")]
        NegDir_Voltage = 84,
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_ZeroDir_Voltage", "V Zero")]
        ZeroDir_Voltage = 85,
        [Type("Voltage")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_Dif2to1_Voltage", "V2/V1")]
        Dif2to1_Voltage = 86,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_PosDir_Current", "I Positive")]
        PosDir_Current = 87,
        [Type("Current")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_NegDir_Current", "I Negative")]
        NegDir_Current = 88,

        /// <summary>
        /// Tagged Unknown to match the PhaseTypeEnum fallback member.
        /// </summary>
        [Type("Unknown")]
        [LocalizedDescriptionAttribute("Common_Measurements_PhaseMeasurementEnum_None", "None")]
        None = 255,
        Auxiliary = 0,
        Frequency = 23,
        Neutral,
        No_Phase,
        P1t,
        P2t,
        P2ush,
        P3t,
        P3ush,
        PNt,
        PNush,
        PS1t,
        PS2t,
        PS3t,
        PSb1,
        PSb2,
        PSb3,
        PSt,
        Pb1,
        Pb2,
        Pb3,
        Phase3Imag,
        Phase3Real,
        PhaseA,
        PhaseB,
        PhaseC,
        PhaseNotApplicable,
        Pt,
        Push1 = 68,
        Push2,
        Push3,
        ResultantPhase,
        A_B_C,
        // Names the server and other parts use.
        LN1 = 256,
        LN2,
        LN3,
        FundamentalALL,
        FundamentalAPhase,
        FundamentalBPhase,
        FundamentalCPhase,
        LL12,
        LL23,
        LL31,
        FundamentalThreePhase,
        FundamentalASeq,
        NA,
        FrequencyChannel,
        R,
        S,
        T,
        N,
        R_NG,
        S_NG,
        T_NG,
        R_S,
        S_T,
        T_R,
        THREE_FREQ_V_AND_I,
        ONE_ANG,
        A,
        B,
        C,
        I_N,
        I_G,
        THREE_ANG,
        Fourth,
        A_B,
        B_C,
        C_A,
        PosRSNTO,
        POWER_R,
        POWER_S,
        POWER_T,
        POWER_N,
        ONE_AND_THREE_ANG,
        THREE_VOLTAGE,
        THREE_CURRENT,
        THREE_POWER,
        ERROR,
        CALCULATED,
        NOT_SET,
        Summation,
        PA,
        FREQ,
        FeederVoltageCurrent_Ua,
        FeederVoltageCurrent_Ub,
        FeederVoltageCurrent_Uc,
        FeederVoltageCurrent_Un,
        FeederVoltageCurrent_Uag,
        FeederVoltageCurrent_Ubg,
        FeederVoltageCurrent_Ucg,
        FeederVoltageCurrent_Uab,
        FeederVoltageCurrent_Ubc,
        FeederVoltageCurrent_Uca,
        FeederFund50_60_Uan,
        DC_V,
        Feeder_With_Voltage_Ia,
        Feeder_With_Voltage_Ib,
        Feeder_With_Voltage_Ic,
        Feeder_With_Voltage_In,
        Feeder_With_Voltage_Ig,
        Feeder_With_Voltage_Iab,
        Feeder_With_Voltage_Ibc,
        Feeder_With_Voltage_Ica,
        FeederFund50_60_Ia,
        FeederFund50_60_In,
        DC_A,
        fa,
        Power_A,
        Power_B,
        Power_C,
        Power_N,
        Fundamental_PF,
        Voltage_Triple,
        Current_Triple,
        Power_Triple,
        Complex,
        Total,
        Triple,
        NetFeedTriple,
        TriAvr,
        V_ABC,
        V_ABC_AVG,
        I,
        L1,
        L2,
        L3,
        L1_L2,
        L2_L3,
        L3_L1,
        L1_N,
        L2_N,
        L3_N,
        N_G,
        U0,
        UD,
        UI,
        Unknown,
        AN,
        BN,
        CN,
        Avg,
        U12,
        U23,
        U31,
        AllPhases,
        _255,
        Ground,
        A_NG,
        B_NG,
        C_NG,
        S123_NG,
        N1_NG,
        VAN,
        VBN,
        VCN,
        IA,
        IB,
        IC,
        IN,
        N_NG,
        SumNG,
        SumNG1,
        N2_NG,
        A_N,
        B_N,
        C_N,
        AvaragePhaseToGround,
        V1,
        SIG_A,
        L1_F,
        BvaragePhaseToGround,
        V2,
        SIG_B,
        L2_F,
        CvaragePhaseToGround,
        V3,
        SIG_C,
        L3_F,
        NvaragePhaseToGround,
        SIG_N,
        N_NEW,
        Sum,
        B3NN,
        Net_Foherence,
        Net_Frequency,
        Cg,
        Clc,
        CD_F,
        CPC,
        Cx,
        D,
        DF,
        Dg,
        Dp,
        Dt,
        Dxc,
        E,
        Eg,
        Del,
        FeederPtIndex,
        FOHERENCE_NET,
        FOHERENCE_TEST,
        FREQUENCY_NET,
        FREQUENCY_TEST,
        G_2U0,
        G_60R0,
        K,
        L1_DXC,
        L3_DXC,
        Lk,
        M,
        Mg,
        Mp,
        MTD,
        Ng,
        P,
        Pg,
        Q,
        Rg,
        S_NEUTRAL,
        AB,
        BC,
        CA,
        all,
        sixSeq,
        abcSeq,
        ZeroSeq,
        Phase1,
        Phase2,
        PB,
        Phase3,
        PC,
        System,
        I1,
        Signal,
        U1,
        VI1,
        EL1_E2,
        I2,
        U2,
        VI2,
        EL1_E3,
        I3,
        U3,
        VI3,
        INCALC,
        INH,
        I1I2I3,
        U1U2U3,
        V1V2V3,
        IN1_3,
        UN1_3,
        VN1_3,
        Unbalance,
        UAVG,
        IAVG,
        VAVG,
        U123N,
        I123N,
        Phase_V1_V2,
        Phase_V2_V3,
        Phase_V3_V1,
        Phase_I1_I2,
        Phase_I2_I3,
        Phase_I3_I1,
        U1_U2,
        Undefined_255,
        FastClassAFlags,
        AvgClassAFlags,
        MagRes,
        AngRes,
        ABSOLUTE,
        ELN,
        PN,
        POS,
        DC,
        Invalid,
        Source,
        VA_IA_PF,
        VB_IB_PF,
        VC_IC_PF,
        VAB_IAB_PF,
        VBC_IBC_PF,
        VCA_ICA_PF,
        THD_V_IA,
        THD_V_IB,
        THD_V_IC,
        THD_VAB_IAB,
        Line,
        IL1L2,
        THD_VBC_IBC,
        THD_VCA_ICA,
        THD_V_IN,
        HARM_V_IA,
        HARM_V_IB,
        HARM_V_IC,
        HARM_VAB_IAB,
        HARM_VBC_IBC,
        HARM_VCA_ICA,
        HARM_V_IN,
        THD_VM_IM,
        THD_VL1L2_IL1L2,
        THD_V_I1,
        THD_V_I2,
        HARM_V_I1,
        HARM_V_I2,
        HARM_VM_IM,
        HARM_VL1L2_IL1L2,
        ANGLE_VM_IM,
        ANGLE_VL1L2_IL1L2,
        K_Factor_VA_IA,
        K_Factor_VB_IB,
        K_Factor_VC_IC,
        K_Factor_VAB_IAB,
        K_Factor_VBC_IBC,
        K_Factor_VCA_ICA,
        K_Factor_VM_IM,
        K_Factor_VL1L2_IL1L2,
        Dmd_IA,
        Dmd_IB,
        Dmd_IC,
        Dmd_IAB,
        Dmd_IBC,
        Dmd_ICA,
        Dmd_PA,
        Dmd_PB,
        Dmd_PC,
        Dmd_PT,
        Dmd_PAB,
        Dmd_PBC,
        Dmd_PCA,
        Dmd_QA,
        Dmd_QB,
        Dmd_QC,
        Dmd_QT,
        Dmd_QAB,
        Dmd_QBC,
        Dmd_QCA,
        Dmd_SA,
        Dmd_SB,
        Dmd_SC,
        Dmd_ST,
        Dmd_SAB,
        Dmd_SBC,
        Dmd_SCA,
        Dmd_I1,
        Dmd_I2,
        Dmd_P1,
        Dmd_P2,
        Dmd_Q1,
        Dmd_Q2,
        Dmd_S1,
        Dmd_S2,
        Dmd_PF,
        Ph1PhMin,
        Ph2PhMin,
        Ph3PhMin,
        Ph12PhAvg,
        Ph23PhAvg,
        Ph31PhAvg,
        Inapplicable,
        PhaseUnknown,
        Average,
        G,
        Not_PhaseMeasurement,
        THREE_PHASE_VOLTAGE,
        THREE_PHASE_CURRENT,
        AVG,
        CurrentAnglePhase1,
        VoltagePhase1,
        Current1,
        CurrentAngle1,
        CurrentA,
        CurrentAngleA,
        CurrentAnglePhase2,
        VoltagePhase2,
        Current2,
        CurrentAngle2,
        CurrentB,
        CurrentAngleB,
        CurrentAnglePhase3,
        VoltagePhase3,
        Current3,
        CurrentAngle3,
        CurrentC,
        CurrentAngleC,
        PowerSolving,
        Voltage1Solving,
        Current1Solving,
        PowerFundamentalAveragePhase1,
        P4LN,
        Pt4LN,
        A1,
        A2,
        P4Ln,
        Pt4Ln,
        B1,
        B2,
        P4lN,
        Pt4lN,
        C1,
        C2,
        G3,
        X,
        XN,
        Total1Pr,
        INDIVIDUAL_A,
        INDIVIDUAL_B,
        INDIVIDUAL_C,
        NET_1,
        NET_2,
        INDIVIDUAL_NET_1,
        INDIVIDUAL_NET_2,
        DIFF_N_TO_NET_1,
        DIFF_N_TO_NET_2,
        DIFF_NET_1_TO_NET_2,
        DIFF_NET_1_TO_N,
        DIFF_NET_2_TO_N,
        DIFF_NET_2_TO_NET_1,
        DIFF_NET_1_TO_ALL,
        DIFF_NET_2_TO_ALL,
        NATURAL_SUM_SHIELD,
        VIRTUAL_SHIELD,
        NATURAL_SUM_SHIELD_DERIVATION,
        L12,
        L1N,
        L2N,
        L23,
        L3N,
        L31,
        L211,
        L212,
        L3N2,
        L311,
        L312,
        L1_2,
        L2_2,
        L3_2,
        N2,
        INDIVIDUAL_A2,
        INDIVIDUAL_B2,
        INDIVIDUAL_C2,
        L1N2,
        L2N2,
        L3N22,
        L3N21,
        L1_SHIELD,
        L2_SHIELD,
        L3_SHIELD,
        INDIVIDUAL_A_SHIELD,
        INDIVIDUAL_B_SHIELD,
        INDIVIDUAL_C_SHIELD,
        P1_P2_P3_Avarage,
        P2_P3_Avarage,
        P1_P2_P3_Worst,
        Cross_P1_P2,
        Cross_P2_P1,
        LN,
        A0,
        ABN,
        BCN,
        ABCN,
        CBN,
        ResidualA,
        NeutralA,
        ResidualB,
        NeutralB,
        ResidualC,
        NeutralC,
        ResidualN,
        NeutralN,
        Blank,
        NonStandard,
        ZeroSequenceCurrent,
        Velocity,
        Damping,
        DampingRatio

    }
}
