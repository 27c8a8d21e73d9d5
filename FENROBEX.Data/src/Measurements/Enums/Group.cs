/*
 * Enumerates measurement group identifiers as int-backed members, each with a fixed integer value.
 * Members 0 to 139 carry attribute metadata: a localization key with default display text, an
 * IsServerParameter flag, an IsHarmonic flag and a GroupChannelMode setting. Thirty-five of them
 * also carry IsPowerOrEnergy(true). Members from 140 on carry no attributes at all. Values 0 to
 * 180 are written out, and every member after Voltage (180) takes the previous value plus one, so
 * its place in the list fixes its number.
 */
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.Measurements.Enums
{
    /// <summary>
    /// The underlying type is int by default, so the largest value, 1425, fits easily.
    /// default(Group) and any zero-initialised Group field are 0, which is RMS, not None, Unknown
    /// or NotDefine. Casting an int to Group performs no check, so a number with no member is
    /// accepted as is, and only Enum.IsDefined tells it apart from a declared member.
    /// </summary>
    public enum Group
    {
        #region Common

        /// <summary>
        /// Each attributed member pairs a resource key after the common prefix with fallback text,
        /// here just the bare name. The keys usually, but not always, repeat the member name, so
        /// look a key up by its string rather than deriving it from the member name. Values 0 to 9
        /// share one flag set: not a server parameter, not harmonic, and BothChannelAndFeeders.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_RMS", "RMS")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        RMS = 0,
        /// <summary>
        /// Values 1 to 3 differ from RMS (0) only in name, key and text; their flags are identical.
        /// Any branch on these flags alone therefore treats all four the same, and only the enum
        /// value separates them.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_RMSFUND", "RMS - Fundamental")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        RMSFUND = 1,
        [LocalizedDescription("Common_Measurements_Group_RMSNONFUND", "RMS - non-Fundamental")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        RMSNONFUND = 2,
        [LocalizedDescription("Common_Measurements_Group_RMSRW", "RMS - Rolling window")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        RMSRW = 3,
        /// <summary>
        /// THD and its variants, 4 to 7, repeat the flag set of the RMS block. The split into odd,
        /// even and inter parts exists only in the member names and descriptions, not in any
        /// attribute.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_THD", "THD")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        THD = 4,
        [LocalizedDescription("Common_Measurements_Group_THDODD", "THD - Odd Harmonics")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        THDODD = 5,
        [LocalizedDescription("Common_Measurements_Group_THDEVEN", "THD - Even Harmonics")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        THDEVEN = 6,
        [LocalizedDescription("Common_Measurements_Group_THDI", "THD - Inter Harmonics")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        THDI = 7,
        /// <summary>
        /// CRESTF (8) and KF (9) close the first non-harmonic run. The next member, 10, is where
        /// IsHarmonic(true) begins, and it stays true for every member through 31 without a gap.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_CRESTF", "Crest Factor")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        CRESTF = 8,
        [LocalizedDescription("Common_Measurements_Group_KF", "K Factor")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        KF = 9,
        /// <summary>
        /// Every member from HRMS (10) to HRMSPERG (31) is IsHarmonic(true). Within 0 to 139, the
        /// only other harmonic members are 104 to 109, 113 and 137 to 139. HRMS and HRMSINCYC (11)
        /// differ only in whether the text cites IEC 61000-4-30, so that reference lives in the
        /// description, not in a flag.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_HRMS", "IEC 61000-4-30 Voltage and Current - Harmonics Amplitude")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        HRMS = 10,
        [LocalizedDescription("Common_Measurements_Group_HRMSINCYC", "Voltage and Current - Harmonics Amplitude")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        HRMSINCYC = 11,
        /// <summary>
        /// The group members HRMSG, IHRMSG (15) and HRMSPERG (31) carry the same flags as their
        /// per-order neighbours. The attributes therefore do not separate group data from per-order
        /// data; only the value does.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_HRMSG", "Harmonic RMS Group")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        HRMSG = 12,
        /// <summary>
        /// The inter-harmonic amplitude members 13 to 16 keep BothChannelAndFeeders. The mode first
        /// changes to OnlyFeeders at 18, just after the angle member 17.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_IHRMS", "IEC 61000-4-30 Voltage and current - Inter-Harmonics Amplitude")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        IHRMS = 13,
        [LocalizedDescription("Common_Measurements_Group_IHRMSPER", "IEC 61000-4-30 Voltage and current - Inter-Harmonics Amplitude (%)")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        IHRMSPER = 14,
        [LocalizedDescription("Common_Measurements_Group_IHRMSG", "Amplitude Inter Harmonics RMS Group")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        IHRMSG = 15,
        [LocalizedDescription("Common_Measurements_Group_IHRMSB", "IEC 61000-4-30 Spectrum Amplitude - per Harmonic")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        IHRMSB = 16,

        /// <summary>
        /// IHRMSA (17) is the plain angle member and is not a server parameter, while the sin and
        /// cos sum members after it (18, 19) are. The same split holds for 20 with 21 and 22, 23
        /// with 24 and 25, 26 with 27 and 28, 46 with 47 and 48, and 121 with 122 and 123. Only at
        /// 128 is the plain angle itself a server parameter too.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_IHRMSA", "IEC 61000-4-30 Spectrum Angle Relative to Fundamental")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        IHRMSA = 17,
        /// <summary>
        /// Attribute order on a member has no meaning in C#, so placing IsServerParameter before
        /// LocalizedDescription here and on 19 gives the same metadata as the usual order. Every
        /// member whose text names a sin or cos sum, from 18 to 132, is both
        /// IsServerParameter(true) and OnlyFeeders.
        /// </summary>
        [IsServerParameter(true), IsHarmonic(true), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        [LocalizedDescription("Common_Measurements_Group_IHRMSASIN", "Angle Inter Harmonics RMS sin sum")]
        IHRMSASIN = 18,
        [IsServerParameter(true), IsHarmonic(true), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        [LocalizedDescription("Common_Measurements_Group_IHRMSACOS", "Angle Inter Harmonics RMS cos sum")]
        IHRMSACOS = 19,

        /// <summary>
        /// This run holds two reference frames: angles relative to the fundamental (17, 23) and
        /// angles relative to V1 (20, 26). Each has its own sin and cos sum pair. All of 18 to 28
        /// are OnlyFeeders and harmonic, so a new angle variant that should match them needs the
        /// same three settings plus its own pair.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_IHRMSPA", "IEC 61000-4-30 Spectrum Angle Relative to V1")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        IHRMSPA = 20,
        [LocalizedDescription("Common_Measurements_Group_IHRMSPASIN", "Phasor Inter Harmonics RMS sin sum")]
        [IsServerParameter(true), IsHarmonic(true), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        IHRMSPASIN = 21,
        [LocalizedDescription("Common_Measurements_Group_IHRMSPACOS", "Phasor Inter Harmonics RMS cos sum")]
        [IsServerParameter(true), IsHarmonic(true), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        IHRMSPACOS = 22,
        /// <summary>
        /// HRMSANG (23) and HRMSANGREV1 (26) are the plain harmonic-angle members and are not
        /// server parameters. Their sum pairs, 24 to 25 and 27 to 28, are. Like IHRMSA they are
        /// channel-independent only in name; the mode on each is OnlyFeeders.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_HRMSANG", "Angle Harmonic Relative to Fundamental")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        HRMSANG = 23,
        [LocalizedDescription("Common_Measurements_Group_HRMSANGSIN", "Angle Harmonic sum sin")]
        [IsServerParameter(true), IsHarmonic(true), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        HRMSANGSIN = 24,
        [LocalizedDescription("Common_Measurements_Group_HRMSANGCOS", "Angle Harmonic sum cos")]
        [IsServerParameter(true), IsHarmonic(true), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        HRMSANGCOS = 25,
        [LocalizedDescription("Common_Measurements_Group_HRMSANGREV1", "Angle Harmonic Relative to V1 Fundamental")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        HRMSANGREV1 = 26,
        [LocalizedDescription("Common_Measurements_Group_HRMSANGREV1SIN", "Angle Harmonic sum sin relative to V1")]
        [IsServerParameter(true), IsHarmonic(true), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        HRMSANGREV1SIN = 27,
        [LocalizedDescription("Common_Measurements_Group_HRMSANGREV1COS", "Angle Harmonic sum cos relative to V1")]
        [IsServerParameter(true), IsHarmonic(true), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        HRMSANGREV1COS = 28,

        /// <summary>
        /// The percentage members 29 to 31 go back to BothChannelAndFeeders and remain harmonic.
        /// They mirror 10 to 12 one to one (plain, in-cycle, group), so a flag change on one family
        /// has a matching member to weigh in the other.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_HRMSPER", "IEC 61000-4-30 Voltage and Current - Harmonics Amplitude (%)")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        HRMSPER = 29,
        [LocalizedDescription("Common_Measurements_Group_HRMSPERINCYC", "Voltage and Current - Harmonics Amplitude (%)")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        HRMSPERINCYC = 30,
        [LocalizedDescription("Common_Measurements_Group_HRMSPERG", "Percentage Harmonics RMS Group")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        HRMSPERG = 31,
        /// <summary>
        /// FREQ (32) and FREQBYPHASE (33) begin a run up to 45 that is neither harmonic nor
        /// OnlyFeeders. In that run only the peak members 36, 37 and 40 are server parameters.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_FREQ", "Frequency Main")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        FREQ = 32,
        [LocalizedDescription("Common_Measurements_Group_FREQBYPHASE", "Frequency By Phase")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        FREQBYPHASE = 33,
        /// <summary>
        /// WAVE (34) and WAVEREALTIME (35) carry the same key and the same default text, so only
        /// the member name and value tell them apart. Both are non-server, non-harmonic and
        /// BothChannelAndFeeders.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_WAVE", "Waveform")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        WAVE = 34,
        [LocalizedDescription("Common_Measurements_Group_WAVE", "Waveform")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        WAVEREALTIME = 35,
        /// <summary>
        /// The three peak members, 36, 37 and 40, are the only server parameters between 29 and 46.
        /// The waveform members beside them (34, 35, 38, 39) are not server parameters.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_PEAK", "Peak")]
        [IsServerParameter(true), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        PEAK = 36,
        [LocalizedDescription("Common_Measurements_Group_PEAKF", "Fundamental Peak")]
        [IsServerParameter(true), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        PEAKF = 37,
        [LocalizedDescription("Common_Measurements_Group_WAVEF", "Waveform - Fundamental")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        WAVEF = 38,
        /// <summary>
        /// WAVEH (39) and PEAKH (40) mention harmonics in their text but are IsHarmonic(false). The
        /// flag is set member by member and cannot be inferred from the description.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_WAVEH", "Harmonics Waveform")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        WAVEH = 39,
        [LocalizedDescription("Common_Measurements_Group_PEAKH", "Harmonics Peak")]
        [IsServerParameter(true), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        PEAKH = 40,
        /// <summary>
        /// UNDERDEV (41) and OVERDEV (42) form a pair with identical flags. PST, PLT and PINSTMAX
        /// (43 to 45) share those flags, and PINSTMAX ends the BothChannelAndFeeders run that began
        /// at 32.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_UNDERDEV", "Under Deviation")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        UNDERDEV = 41,
        [LocalizedDescription("Common_Measurements_Group_OVERDEV", "Over Deviation")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        OVERDEV = 42,
        [LocalizedDescription("Common_Measurements_Group_PST", "PST")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        PST = 43,
        [LocalizedDescription("Common_Measurements_Group_PLT", "PLT")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        PLT = 44,
        [LocalizedDescription("Common_Measurements_Group_PINSTMAX", "Pinst Max")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        PINSTMAX = 45,
        /// <summary>
        /// Values 46 to 49 are the first non-harmonic OnlyFeeders members. PHASORAMPANG (49) has no
        /// sin or cos partner, unlike PHASORANG (46).
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_PHASORANG", "Phasor Angle")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        PHASORANG = 46,
        [LocalizedDescription("Common_Measurements_Group_PHASORANGSin", "Phasor angle sin sum")]
        [IsServerParameter(true), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        PHASORANGSIN = 47,
        [LocalizedDescription("Common_Measurements_Group_PHASORANGCos", "Phasor angle cos sum")]
        [IsServerParameter(true), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        PHASORANGCOS = 48,
        [LocalizedDescription("Common_Measurements_Group_PHASORAMPANG", "Phasor Amplitude and Angle")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        PHASORAMPANG = 49,
        /// <summary>
        /// Values 50 to 57 are the only members with GroupChannelMode.OnlyChannels. Among them only
        /// DIPULSECOUNT (55) is a server parameter.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_AI", "Analog Input")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyChannels)]
        AI = 50,
        [LocalizedDescription("Common_Measurements_Group_AO", "Analog Output")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyChannels)]
        AO = 51,
        [LocalizedDescription("Common_Measurements_Group_DI", "Digital Input")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyChannels)]
        DI = 52,
        [LocalizedDescription("Common_Measurements_Group_DO", "Digital Output")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyChannels)]
        DO = 53,
        [LocalizedDescription("Common_Measurements_Group_RELAY", "Relay")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyChannels)]
        RELAY = 54,
        [LocalizedDescription("Common_Measurements_Group_DIPULSECOUNT", "Digital Input Pulse Counter")]
        [IsServerParameter(true), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyChannels)]
        DIPULSECOUNT = 55,
        [LocalizedDescription("Common_Measurements_Group_CUSTOM", "Custom")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyChannels)]
        CUSTOM = 56,
        /// <summary>
        /// TOLERANCE (57) is a different member from Tolerance (565) and TolerancePercentage (1094)
        /// further down. C# names are case-sensitive, and Enum.Parse is case-sensitive by default,
        /// so the spellings are not aliases and map to different values.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_TOLERANCE", "Tolerance")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyChannels)]
        TOLERANCE = 57,
        /// <summary>
        /// IsPowerOrEnergy(true) appears on 58 to 75 and on 79 to 95, 35 members in all. No member
        /// sets it to false; the others simply leave it off. Every member from 58 to 109 is
        /// OnlyFeeders.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_ACTPWR", "Active Power")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        ACTPWR = 58,
        [LocalizedDescription("Common_Measurements_Group_REAPWR", "Reactive Power")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        REAPWR = 59,
        [LocalizedDescription("Common_Measurements_Group_APPPWR", "Apparent Power")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        APPPWR = 60,
        [LocalizedDescription("Common_Measurements_Group_PF", "Power Factor")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        PF = 61,
        /// <summary>
        /// Each power-factor member has a Source twin next to it: 61 with 62, 63 with 64, 69 with
        /// 70, and 74 with 75. Within a pair the flags are identical, so only name, key, text and
        /// value separate them.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_PFSOURCE", "Power Factor Source")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        PFSOURCE = 62,
        [LocalizedDescription("Common_Measurements_Group_PFTRUE", "True Power Factor (λ)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        PFTRUE = 63,
        [LocalizedDescription("Common_Measurements_Group_PFSOURCETRUE", "True Power Factor (λ)  Source")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        PFTRUESOURCE = 64,
        /// <summary>
        /// DF (65) ends the first power block. It is flagged as power or energy even though its
        /// text names a distortion factor, so the attribute follows its place in the block rather
        /// than its wording.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_DF", "Distortion Factor")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        DF = 65,
        /// <summary>
        /// The fundamental set (66 to 70) and the harmonics-aggregation set (71 to 75) repeat the
        /// layout of 58 to 62: active, reactive, apparent, power factor, source. Both leave out the
        /// true power factor members and DF, and keep the same flags throughout.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_ACTPWRF", "Active Power - Fundamental")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        ACTPWRF = 66,
        [LocalizedDescription("Common_Measurements_Group_REAPWRF", "Reactive Power - Fundamental")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        REAPWRF = 67,
        [LocalizedDescription("Common_Measurements_Group_APPPWRF", "Apparent Power - Fundamental")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        APPPWRF = 68,
        [LocalizedDescription("Common_Measurements_Group_PFF", "Power Factor - Fundamental")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        PFF = 69,
        [LocalizedDescription("Common_Measurements_Group_PFFSOURCE", "Power Factor Source - Fundamental")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        PFFSOURCE = 70,
        /// <summary>
        /// Although the text says harmonics aggregation, 71 to 75 are IsHarmonic(false). The
        /// per-harmonic power members that are flagged harmonic come later, at 104 to 109.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_ACTPWRH", "Active Power - Harmonics Aggregation")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        ACTPWRH = 71,
        [LocalizedDescription("Common_Measurements_Group_REAPWRH", "Reactive Power - Harmonics Aggregation")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        REAPWRH = 72,
        [LocalizedDescription("Common_Measurements_Group_APPPWRH", "Apparent Power - Harmonics Aggregation")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        APPPWRH = 73,
        [LocalizedDescription("Common_Measurements_Group_PFH", "Power Factor - Harmonics Aggregation")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        PFH = 74,
        [LocalizedDescription("Common_Measurements_Group_PHSOURCE", "Power Factor Source - Harmonics Aggregation")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        PFHSOURCE = 75,
        /// <summary>
        /// The resistance members 76 to 78 sit inside the power area but carry no IsPowerOrEnergy
        /// attribute. That splits the power-or-energy members into two runs, 58 to 75 and 79 to 95.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_R", "Resistance")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        R = 76,
        [LocalizedDescription("Common_Measurements_Group_RH", "Resistance - Harmonics Aggregation")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        RH = 77,
        [LocalizedDescription("Common_Measurements_Group_RF", "Resistance - Fundamental")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        RF = 78,
        /// <summary>
        /// Energy members 79 to 83 give In and Out pairs for active and reactive energy, plus one
        /// apparent member. Members 84 to 90 repeat that scheme for counters, with an extra
        /// combined active and reactive pair at 84 and 85.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_ENERGYINACT", "Active Energy Consumption (In)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        ENERGYINACT = 79,
        [LocalizedDescription("Common_Measurements_Group_ENERGYINREA", "Reactive Energy Consumption (In)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        ENERGYINREA = 80,
        [LocalizedDescription("Common_Measurements_Group_ENERGYAPP", "Apparent Energy")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        ENERGYAPP = 81,
        [LocalizedDescription("Common_Measurements_Group_ENERGYOUTACT", "Active Energy Production (Out)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        ENERGYOUTACT = 82,
        [LocalizedDescription("Common_Measurements_Group_ENERGYOUTREA", "Reactive Energy Production (Out)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        ENERGYOUTREA = 83,
        [LocalizedDescription("Common_Measurements_Group_ENERGYACTCOUNTER", "Active Energy Counter")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        ENERGYACTCOUNTER = 84,
        [LocalizedDescription("Common_Measurements_Group_ENERGYREACOUNTER", "Reactive Energy Counter")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        ENERGYREACOUNTER = 85,
        [LocalizedDescription("Common_Measurements_Group_ENERGYINACTCOUNTER", "Active Energy Counter (In)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        ENERGYINACTCOUNTER = 86,
        [LocalizedDescription("Common_Measurements_Group_ENERGYINREACOUNTER", "Reactive Energy Counter (In)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        ENERGYINREACOUNTER = 87,
        [LocalizedDescription("Common_Measurements_Group_ENERGYAPPCOUNTER", "Apparent Energy Counter")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        ENERGYAPPCOUNTER = 88,
        [LocalizedDescription("Common_Measurements_Group_ENERGYOUTACTCOUNTER", "Active Energy Counter (Out)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        ENERGYOUTACTCOUNTER = 89,
        [LocalizedDescription("Common_Measurements_Group_ENERGYOUTREACOUNTER", "Reactive Energy Counter (Out)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        ENERGYOUTREACOUNTER = 90,
        /// <summary>
        /// The demand members 91 to 95 follow the same order as 79 to 83: In active, In reactive,
        /// apparent, Out active, Out reactive. DEMANDOUTREA (95) is the last member with
        /// IsPowerOrEnergy.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_DEMANDINACT", "Active Demand Consumption (In)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        DEMANDINACT = 91,
        [LocalizedDescription("Common_Measurements_Group_DEMANDINREA", "Reactive Demand Consumption (In)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        DEMANDINREA = 92,
        [LocalizedDescription("Common_Measurements_Group_DEMANDAPP", "Apparent Demand")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        DEMANDAPP = 93,
        [LocalizedDescription("Common_Measurements_Group_DEMANDOUTACT", "Active Demandy Production (Out)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        DEMANDOUTACT = 94,
        [LocalizedDescription("Common_Measurements_Group_DEMANDOUTREA", "Reactive Demand Production (Out)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders), IsPowerOrEnergy(true)]
        DEMANDOUTREA = 95,
        /// <summary>
        /// The sequence and unbalance members 96 to 103 are OnlyFeeders, not harmonic, not server
        /// parameters, and carry no power flag. The ratio in each description is display text only;
        /// the enum holds no formula.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_UNBAL", "Negative Sequence Unbalance (U2/U1)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        UNBAL = 96,
        [LocalizedDescription("Common_Measurements_Group_ZUNBAL", "Zero Sequence Unbalance (U0/U1)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        ZUNBAL = 97,
        [LocalizedDescription("Common_Measurements_Group_ZSEQ", "Zero Sequence (U0)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        ZSEQ = 98,
        [LocalizedDescription("Common_Measurements_Group_NSEQ", "Negative Sequence (U2)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        NSEQ = 99,
        [LocalizedDescription("Common_Measurements_Group_PSEQ", "Positive Sequence (U1)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        PSEQ = 100,
        [LocalizedDescription("Common_Measurements_Group_UNBALIL", "Negative Sequence Unbalance Based On IL (U2/IL)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        UNBALIL = 101,
        [LocalizedDescription("Common_Measurements_Group_ZUNBALIL", "Zero Sequence Unbalance Based On IL (U0/IL)")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        ZUNBALIL = 102,
        [LocalizedDescription("Common_Measurements_Group_TOTALRMS", "Total RMS")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        TOTALRMS = 103,

        /// <summary>
        /// Values 104 to 109 are the per-harmonic power members. Outside the angle run 18 to 28,
        /// they are the only members that are both harmonic and OnlyFeeders, and none of them is a
        /// server parameter.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_PWRHRMSANG", "Angle - per harmonic")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        PWRHRMSANG = 104,
        [LocalizedDescription("Common_Measurements_Group_PWRHRMSPF", "Power Factor - per Harmonic")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        PWRHRMSPF = 105,
        [LocalizedDescription("Common_Measurements_Group_PWRHRMSPFSOURCE", "Power Factor Source - per Harmonic")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        PWRHRMSPFSOURCE = 106,
        [LocalizedDescription("Common_Measurements_Group_PWRHRMSACT", "Active Power - per Harmonic")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        PWRHRMSACT = 107,
        [LocalizedDescription("Common_Measurements_Group_PWRHRMSREACT", "Reactive Power - per Harmonic")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        PWRHRMSREACT = 108,
        [LocalizedDescription("Common_Measurements_Group_PWRHRMSAPP", "Apparent Power - per Harmonic")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        PWRHRMSAPP = 109,
        /// <summary>
        /// TEMPC (110) is the only member that uses GroupParameterMode.Additional.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_TEMPC", "Temperature")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.Additional)]
        TEMPC = 110,
        /// <summary>
        /// IL (111) is a server parameter with BothChannelAndFeeders. Its 15- and 30-minute forms,
        /// IL15 (133) and IL30 (134), drop the server flag and use NotDefined instead.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_IL", "IL")]
        [IsServerParameter(true), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        IL = 111,
        /// <summary>
        /// TDD (112) and HDD (113) sit side by side, but only HDD is harmonic. The 15- and
        /// 30-minute forms of TDD are 135 and 136, and they use NotDefined.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_TDD", "TDD")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        TDD = 112,
        [LocalizedDescription("Common_Measurements_Group_HDD", "HDD")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        HDD = 113,
        [LocalizedDescription("Common_Measurements_Group_Tif", "TIF")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        TIF = 114,
        [LocalizedDescription("Common_Measurements_Group_WAVECYCSTAT", "Waveform cycle statistics")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        WAVECYCSTAT = 115,
        /// <summary>
        /// GETTIMES (116) is the only server parameter with GroupParameterMode.NotDefined. The
        /// other NotDefined members, 133 to 136, are not server parameters.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_GETTIMES", "Get times accordign to calculation base of parameter")]
        [IsServerParameter(true), IsHarmonic(false), GroupChannelMode(GroupParameterMode.NotDefined)]
        GETTIMES = 116,
        /// <summary>
        /// The impedance members 117 to 124 and the admittance members 125 to 132 are all
        /// OnlyFeeders and non-harmonic, but their server flags differ member by member. On the
        /// impedance side only 120, 122 and 123 are server parameters; on the admittance side 125
        /// and 128 to 132 are. Copying flags from one block to the other changes the metadata.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_IMPAMP", "Impedance Amplitue")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        IMPAMP = 117,
        [LocalizedDescription("Common_Measurements_Group_IMPREAL", "Impedance Real")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        IMPREAL = 118,
        [LocalizedDescription("Common_Measurements_Group_IMPIMG", "Impedance Imaginary")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        IMPIMG = 119,
        /// <summary>
        /// IMPAMPCOUNT (120) shares the amplitude wording with IMPAMP (117) but is a server
        /// parameter while IMPAMP is not. Code that needs the count must select it by its own name
        /// or value.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_IMPAMP", "Impedance Amplitude")]
        [IsServerParameter(true), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        IMPAMPCOUNT = 120,
        [LocalizedDescription("Common_Measurements_Group_IMPANG", "Impedance angle")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        IMPANG = 121,
        [LocalizedDescription("Common_Measurements_Group_IMPANG", "Impedance angle Sin Sum")]
        [IsServerParameter(true), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        IMPANGSIN = 122,
        [LocalizedDescription("Common_Measurements_Group_IMPANG", "Impedance angle Cos Sum")]
        [IsServerParameter(true), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        IMPANGCOS = 123,
        [LocalizedDescription("Common_Measurements_Group_IMPAMPANG", "Impedance amplitude and angle")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        IMPAMPANG = 124,
        /// <summary>
        /// ADMAMP (125) is a server parameter, but ADMREAL (126) and ADMIMG (127) after it are not.
        /// From 128 to 132 every admittance member is a server parameter again.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_ADMAMP", "Admittance Amplitude")]
        [IsServerParameter(true), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        ADMAMP = 125,
        [LocalizedDescription("Common_Measurements_Group_ADMREAL", "Admittance Real")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        ADMREAL = 126,
        [LocalizedDescription("Common_Measurements_Group_ADMIMG", "Admittance Imaginary")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        ADMIMG = 127,
        [LocalizedDescription("Common_Measurements_Group_ADMANG", "Admittance Angle")]
        [IsServerParameter(true), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        ADMANG = 128,
        [LocalizedDescription("Common_Measurements_Group_ADMAMPANG", "Admittance Amplitude and Angle")]
        [IsServerParameter(true), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        ADMAMPANG = 129,
        [LocalizedDescription("Common_Measurements_Group_ADMAMP", "Admittance Amplitude Count")]
        [IsServerParameter(true), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        ADMAMPCOUNT = 130,
        [LocalizedDescription("Common_Measurements_Group_ADMANG", "Admittance Angle Sin Sum")]
        [IsServerParameter(true), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        ADMANGSIN = 131,
        [LocalizedDescription("Common_Measurements_Group_ADMANG", "Admittance Angle Cos Sum")]
        [IsServerParameter(true), IsHarmonic(false), GroupChannelMode(GroupParameterMode.OnlyFeeders)]
        ADMANGCOS = 132,
        /// <summary>
        /// Values 133 to 136 pair 15- and 30-minute forms of IL and TDD. All four are NotDefined,
        /// non-harmonic and not server parameters.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_IL15", "IL 15 Min")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.NotDefined)]
        IL15 = 133,
        [LocalizedDescription("Common_Measurements_Group_IL30", "IL 30 Min")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.NotDefined)]
        IL30 = 134,
        [LocalizedDescription("Common_Measurements_Group_TDD15", "TDD 15 Min")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.NotDefined)]
        TDD15 = 135,
        [LocalizedDescription("Common_Measurements_Group_TDD30", "TDD 30 Min")]
        [IsServerParameter(false), IsHarmonic(false), GroupChannelMode(GroupParameterMode.NotDefined)]
        TDD30 = 136,
        /// <summary>
        /// HRAWDATA (137), HRAWDATAREAL (138) and HRAWDATAIMAGE (139) are the last attributed
        /// members. All three are harmonic and BothChannelAndFeeders, and they share one key with
        /// different default text.
        /// </summary>
        [LocalizedDescription("Common_Measurements_Group_HRAWDATA", "Harmonics Raw Data")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        HRAWDATA = 137,
        [LocalizedDescription("Common_Measurements_Group_HRAWDATA", "Harmonics Raw Data Real")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        HRAWDATAREAL = 138,
        [LocalizedDescription("Common_Measurements_Group_HRAWDATA", "Harmonics Raw Data Image")]
        [IsServerParameter(false), IsHarmonic(true), GroupChannelMode(GroupParameterMode.BothChannelAndFeeders)]
        HRAWDATAIMAGE = 139,
        /// <summary>
        /// From E1L1 (140) onward no member has any attribute, even though 140 to 155 still lie
        /// inside the Common region. A region is only an editor marker and has no effect on values
        /// or metadata.
        /// </summary>
        E1L1 = 140,
        EQTOTHARMSUMMARY = 141,
        PPWCHANSUMMARY = 142,
        PPTHDREPORT = 143,
        DMDPF = 144,
        STDDMDPF = 145,
        SPWRAPPPWR = 146,
        SPWRACTPWR = 147,
        SPWRREAPWR = 148,
        CUSTOMPF = 149,
        CUSTOMTRUEPF = 150,
        /// <summary>
        /// Casing styles are mixed from here on, for example AvgDemand and MaxVA beside DMDPF.
        /// Because names are case-sensitive and Enum.Parse is case-sensitive unless told otherwise,
        /// a string lookup has to use the exact spelling shown.
        /// </summary>
        AvgDemand = 151,
        MaxVA = 152,
        MaxVI = 153,
        MaxW = 154,
        MaxVAR = 155,
        #endregion,
        /// <summary>
        /// The region closes before 156, but values 156 to 180 are still written out explicitly.
        /// Moving these lines therefore keeps their numbers, unlike the implicitly numbered members
        /// after Voltage.
        /// </summary>
        CHANNEL_RAW_DATA_GROUPE = 156,
        CHANNEL_RAW_STATUS_GROUPE = 157,
        COUNTERS_GROUPE = 158,
        /// <summary>
        /// Energy (159) is its own member and shares no value with ENERGY_TOTALS, EnergyInfo or the
        /// ENERGY_* members below. No member in the enum is declared as an alias of another.
        /// </summary>
        Energy = 159,
        NET = 160,
        PmuAngle = 161,
        PmuFreq = 162,
        PowerK = 163,
        PowerL = 164,
        PowerBlondelK = 165,
        PowerBlondelL = 166,
        /// <summary>
        /// Measurement groups of the G4 device map (FENROBEX.G4.Json, G4JsonMap).
        /// </summary>
        Current = 167,
        /// <summary>
        /// Values 167 to 180 run in alphabetical order from Current to Voltage. Voltage = 180 is
        /// the last explicit number and the base from which every later member counts.
        /// </summary>
        HfPowerPf = 168,
        HfPowerQ = 169,
        HfVoltage = 170,
        Power = 171,
        PowerHarmonicD = 172,
        PowerHarmonicP = 173,
        PowerHarmonicPf = 174,
        PowerHarmonicQ = 175,
        PowerHarmonicS = 176,
        PowerSlowPf = 177,
        PowerSlowQ = 178,
        SoftVi = 179,
        Voltage = 180,
        /// <summary>
        /// Active is the first implicitly numbered member: it gets 180 + 1 = 181, ActiveNegative
        /// 182, ActivePositive 183, and so on. Inserting or removing any member from here down
        /// renumbers every member below it, while appending after the last member leaves all
        /// existing values unchanged.
        /// </summary>
        Active,
        ActiveNegative,
        ActivePositive,
        BIN,
        CosfD,
        CosfDs,
        Current_INT_HARMONICS,
        Current_INT_HARMONICS_Top_50,
        DPF,
        DPFs,
        /// <summary>
        /// DataQuality is 191, ten places after Active (181). Any later value can be counted the
        /// same way from the nearest known anchor.
        /// </summary>
        DataQuality,
        ENERGY_P,
        ENERGY_P_FUND,
        ENERGY_Q,
        ENERGY_Q_FUND,
        ENERGY_S,
        EnergyE10Min_d,
        EnergyE10Min_nd,
        EnergyE10Min_t,
        EnergyE10Sec,
        EnergyE1Min,
        /// <summary>
        /// FRQ (202) is one of several frequency spellings, and each is a distinct member with its
        /// own value: FREQ (32), Frequency (317), FREQUENCY (577) and Hz (1046).
        /// </summary>
        FRQ,
        HarmoncAmplitudeTHD_Spectrum_Avg,
        HarmoncAmplitudeTHD_Spectrum_Max,
        HarmoncAmplitudeTHD_Spectrum_Min,
        INTERHRMS,
        InterHarmonicsBIN,
        MTRMSA,
        MTRMSV,
        PFs,
        PeriodIEC6100043,
        PowerFactorA,
        PowerFactorASource,
        PowerFactorT1,
        PowerFactorT1Source,
        PowerFactorT2,
        PowerFactorT2Source,
        PowerFactorT3,
        PowerFactorT3Source,
        PowerFactorTotal,
        PowerFactorTotalSource,
        PowerPQ1,
        PowerPQ2,
        PowerPQ3,
        Q1_kvarh,
        Q1s_kvarh,
        /// <summary>
        /// RMSA (227) and RMSV (228) have no link by value to RMS (0). A similar name never implies
        /// a shared number or shared metadata in this enum.
        /// </summary>
        RMSA,
        RMSV,
        Reactive,
        StationPQ,
        V_Avg,
        V_Max,
        WAV,
        /// <summary>
        /// Waveform (234) is separate from WAVE (34), WAV (233), WAVEFORMS (303) and WaveformLog
        /// (1138). Code that matches on one of these does not see the others.
        /// </summary>
        Waveform,
        Worst_Case_EN50160_095_Voltage_INT_HARMONICS,
        Worst_Case_EN50160_095_Voltage_INT_HARMONICS_Top_50,
        Worst_Case_EN50160_Current_Harmonics,
        Worst_Case_EN50160_Current_Harmonics_Top_50,
        Worst_Case_Voltage_INTER_HARMONICS,
        Worst_Case_Voltage_INTER_HARMONICS_Top_50,
        Worst_Case_Voltage_INT_HARMONICS,
        Worst_Case_Voltage_INT_HARMONICS_Top_50,
        emaxPF,
        emaxPFs,
        FrequencyBased_CenterFrequencyCorrection,
        FrequencyBased_CenterFrequencyCorrectionWhenSufficient,
        Rms_VllAvg,
        Rms_new,
        DCChannel,
        KFactor,
        HarmonicsSubgroups,
        Harmonics,
        InterharmonicsPersentage,
        /// <summary>
        /// Interharmonics is 254. It differs from Interharmonic (1078), InterHarmonic (688) and
        /// INTER_HARMONIC (596) only in casing or plural form, and all four are separate members.
        /// </summary>
        Interharmonics,
        // Names the server and other parts use.
        FundamentalVoltage,
        /// <summary>
        /// FundamentalVoltage, just above, takes 255 because the comment line before it uses no
        /// value. This member is therefore 256, and each member below adds one from here.
        /// </summary>
        FundamentalVoltageAngleConvertedCompRef,
        ReactivePowerActive,
        ReactivePowerReactive,
        ReactivePowerApparent,
        PowerActiveHarmonicActive,
        PowerActiveBasicActive,
        PowerActiveSubharmonicActive,
        PowerActiveEvenActive,
        PowerActiveInterharmonicCenterActive,
        PowerActiveDisplacementActive,
        PowerActiveDistortionActive,
        WaveCycStatDeviation,
        HarmonicEvenValue,
        HarmonicOddValue,
        PowerActiveActive,
        PowerActiveOddActive,
        FundamentalAngle,
        PowerActiveFundamentalActive,
        HarmonicValue,
        InterharmonicCentredValue,
        SubharmonicValue,
        RapidVoltageDeviation,
        FrequencyPhasePrevData,
        /// <summary>
        /// Voltage_PN is 279. It and the Voltage_* members around it are independent of Voltage
        /// (180); the shared prefix carries no numeric or attribute link.
        /// </summary>
        Voltage_PN,
        Voltage_PP,
        Voltage_NG,
        Voltage_NG_HalfCycle,
        VoltageHalfCycle_PN,
        VoltageMidRange,
        VoltageCycHarmonics,
        VoltageCycHarmonicsPhaseAngle,
        VoltageHalfCycleHarmonics,
        VoltageHalfCycleHarmonicsPhaseAngle,
        VoltageSubHarmonics,
        VoltageSubHarmonicsPhaseAngle,
        VoltageRawHalfCycle,
        VoltageRaw,
        SV_DIP,
        SV_SWL,
        SV_VPH_SEC_AV,
        SV_SEC_AV,
        SV_POST_INT_AV,
        ThdToThfAlgInfoEnumStandard,
        VoltagesAndCurrentsAngles,
        FrequencyAndTime,
        Residual,
        FEEDER_BUS,
        WAVEFORMS,
        DIGITAL,
        TRANSIENTS,
        HARMONIC_ANALYZER,
        /// <summary>
        /// RMSF (307) and RMSH (308) are new members, not aliases of RMSFUND (1) or of any
        /// attributed member. Because no member is written as Name = OtherName, every name here has
        /// its own value.
        /// </summary>
        RMSF,
        RMSH,
        THDO,
        THDE,
        CrestFactor,
        WaveformFundamental,
        WaveformHarmonicsOnly,
        WaveformCycle,
        PeakFundamental,
        PeakHarmonics,
        /// <summary>
        /// Frequency (317) and FrequencyByPhase (318) repeat in another casing what FREQ (32) and
        /// FREQBYPHASE (33) name in the attributed part. They carry none of that metadata.
        /// </summary>
        Frequency,
        FrequencyByPhase,
        Unbalance,
        ZeroUnbalance,
        ZeroSequence,
        NegativeSequence,
        PositiveSequence,
        ActivePower,
        ActivePowerFundamental,
        ActivePowerHarmonicsOnly,
        ReactivePower,
        ReactivePowerFundamental,
        ReactivePowerHarmonicsOnly,
        ApparentPower,
        ApparentPowerFundamental,
        ApparentPowerHarmonicsOnly,
        /// <summary>
        /// PowerFactor (333) and the power-factor members after it have no IsPowerOrEnergy
        /// attribute, unlike PF (61). Any lookup of that attribute on them finds nothing to read.
        /// </summary>
        PowerFactor,
        PowerFactorTrue,
        PowerFactorFundamental,
        PowerFactorHarmonicsOnly,
        PowerFactorSource,
        PowerFactorTrueSource,
        PowerFactorSourceFundamental,
        PowerFactorSourceHarmonicsOnly,
        HarmonicsActivePower,
        HarmonicsReactivePower,
        HarmonicsApparentPower,
        HarmonicsPowerFactor,
        HarmonicsPowerFactorSource,
        Resistance,
        ResistanceFundamental,
        ResistanceHarmonicsOnly,
        ImpedanceFundamentalAndHarmonic,
        ImpedanceFundamental,
        ImpedanceHarmonic,
        ImpedanceHarmonicImg,
        ImpedanceHarmonicReal,
        AdmittanceFundamentalAndHarmonic,
        AdmittanceFundamental,
        AdmittanceHarmonic,
        AdmittanceHarmonicImg,
        AdmittanceHarmonicReal,
        /// <summary>
        /// OverDeviation (359) and UnderDeviation (360) come in the reverse order of UNDERDEV (41)
        /// and OVERDEV (42). OVER_DEVIATION (610) and UNDER_DEVIATION (611) below are yet another
        /// distinct pair.
        /// </summary>
        OverDeviation,
        UnderDeviation,
        Hrmsp,
        Hrmspincyc,
        Hrmsp_g,
        INTHARMAngle,
        INTHARMAngleRelativeToV1,
        Phasor,
        PhasorRelativeToV1,
        Time,
        HarmonicsAngle,
        HarmonicsAngleRelativeToV1,
        ActiveEnergyIn,
        ActiveEnergyOut,
        ReactiveEnergyIn,
        ReactiveEnergyOut,
        ApparentEnergy,
        StandardChannel,
        Network,
        Calc,
        HeaderInfo,
        myCurrent,
        ActiveEnergyImportCounter,
        ReactiveEnergyImportCounter,
        ActiveEnergyExportCounter,
        ReactiveEnergyExportCounter,
        EnergyCounter,
        PHASEANGLE,
        VPHASOR,
        DPhasor35,
        DPhasor3,
        HighResPhasorAngle128,
        HighResPhasor128,
        VPHASORANGLE,
        HighResVPhasorAngle128,
        WaveformVoltages,
        WaveformVoltages256,
        WaveformVoltageCurrent,
        WaveformVoltageCurrent256,
        CurrentAngleP1,
        CurrentAngleP2,
        CurrentAngleP3,
        CurrentAngleP1200mSec,
        CurrentAngleP2200mSec,
        CurrentAngleP3200mSec,
        VoltageToVoltageAngle200mSec,
        VoltageToVoltageAngle3Sec,
        VoltageToVoltageAngle10Sec,
        VoltageToVoltageAngle150_12Cycles,
        VoltageToVoltageAngle3Seconds,
        VoltageToVoltageAngle,
        VoltageToVoltageHarmAngleP1,
        VoltageToVoltageHarmAngleP2,
        VoltageToVoltageHarmAngleP3,
        DIGITAL_INPUT,
        DIGITAL_OUTPUT,
        ANALOG_INPUT,
        ANALOG_OUTPUT,
        RELAY_OUTPUT,
        COUNTER_INPUT,
        FLICKER,
        /// <summary>
        /// PHASOR (420) differs from Phasor (366), Phasors (963) and PHASORAMPANG (49). Only the
        /// last of these has attributes.
        /// </summary>
        PHASOR,
        HARMONIC_PHASOR,
        PEAK_POWER,
        PEAK_VOLTAGE,
        PEAK_CURRENT,
        RMSAndLL_Avg,
        ValueA,
        NONFUND,
        Angle,
        AngleDisplay,
        HRMSPL,
        HRMSPP,
        ActiveDemandWh,
        Null_ActiveEnergyWh,
        ApparentDemandVAh,
        Null_ApparentEnergyVAh,
        ReactiveDemandVARh,
        Null_ReactiveEnergyVARh,
        Null_ActiveDemandW,
        ActiveEnergyWh,
        Null_ApparentDemandVA,
        ApparentEnergyVAh,
        /// <summary>
        /// Unknown (442) is an ordinary member with a nonzero value. A zero-initialised Group reads
        /// as RMS, and an undefined number cast to Group stays unnamed; neither becomes Unknown.
        /// </summary>
        Unknown,
        THDUnifiedLineNeutralRMS1,
        THDUnifiedLineNeutralRMS2,
        THDUnifiedLineNeutralDC,
        THDUnifiedLineNeutralfund,
        THDUnifiedLineLineRMS1,
        THDUnifiedLineLineRMS2,
        THDUnifiedLineLineDC,
        THDUnifiedLineLinefund,
        PF_Lag,
        PF_Lead,
        TotalActivePower,
        TotalReactivePower,
        TotalApparentPower,
        PF_BlankCoil_1,
        PF_Worst_1,
        TotalActivePower_BlankCoil,
        TotalReactivePower_BlankCoil,
        TotalApparentPower_BlankCoil,
        PF_NetworkBlanking,
        PF_NetworkWorst,
        THD_fund,
        THD_THUD,
        THD_RMS1,
        PF_AllFeedersAlarm1,
        PF_AllFeedersScorecard,
        TotalActivePower_AllFeeders,
        TotalReactivePower_AllFeeders,
        TotalApparentPower_AllFeeders,
        PF_HighResALL,
        PF_HighResIssue,
        TotalActivePower_PQZHIP,
        TotalReactivePower_PQZHIP,
        TotalApparentPower_PQZHIP,
        ILphase_rms30_1s_Limit,
        HarmonicAndInterharmonic,
        Harmonic,
        /// <summary>
        /// GenericNone (479) is another nonzero member and has no special standing in the enum. It
        /// is unrelated to None (964) and NotDefine (1262).
        /// </summary>
        GenericNone,
        UserDefined,
        LowerOrderHarmonics,
        DigitalInVoltageSampling,
        DigitalInVoltageFundamental,
        DigitalInCurrentSampling,
        DigitalInCurrentFundamental,
        VoltageChange,
        Angle_Harmonics,
        PhaseAmpSampling_New,
        PhaseAngleSampling_New,
        NetFeederPFTrueDisplacement,
        NetFeederPFTrueFundamental,
        PFDisplacementDisplayed,
        PFFundamentalDisplayed,
        PFTrueDisplayed,
        NetFeederPFTrueDisplayed,
        NetFeederPFFundamentalDisplayed,
        NetFeederPFDisplacementDisplayed,
        NetFeederTHDU,
        NetFeederTHDI,
        CurrentAverageAtEVcharger,
        CurrentAverageAtEVchargerNonFundamental,
        CurrentNonFundamentalAtAnalytics,
        HarmonicDemandDistortionIntolerant,
        HarmonicMinMaxInclTPN,
        HRMSOriginal,
        VoltageUnbalanceIEEEBased,
        VoltageUnbalanceIEEEOriginal,
        NetFeederPower,
        RMS_OriginalInclTPN,
        SequenceIEEEOrgianl,
        SequenceIECOriginal,
        VirualChannel,
        FundamentalFrequency,
        FundamentalFrequency5Cycle,
        BA_FPhase_Avg_10Sec_Grid_Sync,
        NetFeederDP_OriginalInclTPN,
        TransmissionNetDisturbancePower,
        RMS_FundamentalInclTPN,
        CurrentAngle,
        CurrentInharmonicAngle,
        CurrentInterHarmonicAngle,
        CurrentHarmonicAngle,
        VoltageFundamentalAngle,
        VoltageHarmonicAngle,
        ImpedanceAngle,
        ImpedanceFundamentalAngle,
        ImpedanceHarmonicAngle,
        CurrentChannelGroundAngle,
        CurrentChannelGroundHarmonicAngle,
        CurrentChannelGroundInharmonicAngle,
        Standard,
        UE,
        IE,
        ANG,
        EANG,
        I,
        IN,
        INCalc,
        TIFHCalc,
        EAMP,
        HPST,
        /// <summary>
        /// DATA (542) and Data (797) differ only in case and are separate members. A
        /// case-insensitive parse would find more than one match here, so the case-sensitive
        /// default is the one that gives a single answer.
        /// </summary>
        DATA,
        F,
        QH,
        TIN,
        TIFH,
        QDD,
        QNOTSUP,
        DV,
        VAH,
        VARH,
        IH,
        E,
        INH,
        U,
        V,
        VH,
        VI,
        CosPhi,
        PCC_RVC,
        UNBALANCE_VSYM,
        Clase_A_Flags,
        INTER_HARMONIC_FREQUENCY,
        ELECTRICITY,
        /// <summary>
        /// Tolerance (565) differs from TOLERANCE (57) by case alone. Only TOLERANCE carries the
        /// OnlyChannels attributes.
        /// </summary>
        Tolerance,
        VOLTAGE_SPECTRUM,
        CURRENT_SPECTRUM_BIN,
        CURRENT_SPECTRUM,
        RAW_DATA,
        WAVE_FORM_SHAPE,
        WAVE_FORM_MAGNITUDE,
        Flagging,
        AC_INJECTION,
        /// <summary>
        /// DC (574), Dc (848), DCChannel (249) and MEASURED_DC (597) are four distinct members.
        /// None of them shares metadata with another.
        /// </summary>
        DC,
        FRACTIONAL_MAINS_VOLTAGE,
        PQZ,
        /// <summary>
        /// FREQUENCY is 577. It joins FREQ, Frequency, FRQ and Hz as a separate member; none of
        /// them is interchangeable with another by value.
        /// </summary>
        FREQUENCY,
        RAPID_VOLTAGE_CHANGE,
        RINGING,
        DIPS,
        OVER_VOLTAGE,
        SWELLS,
        UNDER_VOLTAGE,
        /// <summary>
        /// FLAG (584), Flagging (572) and Flags (991) are separate members, with Clase_A_Flags
        /// (562) beside them.
        /// </summary>
        FLAG,
        RVC_CYCLE,
        NUMBER_OF_RVC_CYCLE,
        DIPS_DURATION,
        OVER_DEVIATION_DURATION,
        SWELLS_DURATION,
        UNDER_DEVIATION_DURATION,
        Current_Angle,
        Current_THD,
        Current_RMS,
        Current_THD_Expanded,
        HUMIDITY,
        INTER_HARMONIC,
        MEASURED_DC,
        MEASURED_SAMPLING_FREQUENCY,
        PREF_POWER_INSTANTANEOS_A,
        PREF_POWER_INSTANTANEOS_B,
        PREF_VOLTAGE_INSTANTANEOS,
        PQZ_Magnitude,
        PQZ_THD,
        /// <summary>
        /// TEMPERATURE (604) and MEASUERD_TEMPERATURE (1203) are separate from TEMPC (110). TEMPC
        /// is the only one with the Additional channel mode.
        /// </summary>
        TEMPERATURE,
        Voltage_Angle,
        Voltage_RMS,
        Voltage_THD,
        Voltage_THD_Expanded,
        NEUTRAL_RMS,
        OVER_DEVIATION,
        UNDER_DEVIATION,
        AVAILABLE_CAPACITY_CURRENT,
        AVAILABLE_CAPACITY_VOLTAGE,
        SELDETIX_PRESSURE_GROUP,
        CAPACITY_CURRENT,
        CAPACITY_VOLTAGE,
        EXCURSION_RISK,
        FREQUENCY_VARIATIONS_EXCURSION_RISK,
        INTER_HARMONIC_SUB_GROUP,
        PRESSURE_AVG,
        PRESSURE_MIN,
        VOLTAGE_VARIATIONS_EXCURSION_RISK,
        TOLERANCE_CONFIGURATION,
        FREQ_NOMINAL,
        FREQ_VARIATION_UNDER_OR_OVER_DEVIATION,
        VOLTAGE_TOLERANCE,
        THDAndTHFAndKFactor,
        EnergyCalculationType,
        PWRHRMS,
        HarmonicTHDPercent,
        SingleCalculationType,
        PercentOfTotal1,
        PercentOfTotal2,
        PartOfTotal1,
        PartOfTotal2,
        TotalOfParts,
        Distortion,
        DistortionAmps,
        HARMONIC_PHASE_MAGNITUDE,
        AVERAGE,
        TOTAL,
        PQZ_FENROBEX_V5,
        TddIc,
        TddIl,
        HIGH_RESOLUTION,
        IHRMSES,
        YGroups,
        EnergyInfo,
        StatisticTIF,
        StatisticTIF_CYC,
        StatisticTD,
        StatisticHDD,
        HARMONIC_POWER,
        StatisticTHC,
        StatisticHDD_AGG,
        StatisticTD_AGG,
        INTER_HARMONIC_POWER,
        HARMONIC_P_AMOUNT,
        INTER_HARMONIC_P_AMOUNT,
        QUARTER_SAMPLE_HARMONIC_POWER_PARAM,
        /// <summary>
        /// Group0 is 661 and Group2 below is 666. The digits in a name like these are part of the
        /// name only, never its value.
        /// </summary>
        Group0,
        InCyclDD,
        StandardAggNorm,
        StandardAggHarmonic,
        INSTANT_CURRT,
        Group2,
        AVGInstant,
        StatisticTD_SAG,
        StatisticTD_SAGSWL,
        StatisticTD_SWL,
        StatisticTD_SWL2,
        StatisticTD_UPSWL,
        VoltageFundamentalMaximum,
        VoltageFundamentalMinimum,
        VoltageFundamentalVector95Average,
        NeutralCurrentMaximum,
        VoltageArithmeticFlickerValues,
        VoltageArithmeticFlickerStatistics,
        VoltageHarmonics,
        VoltageInterharmonics,
        CurrentHarmonicsComponents,
        CurrentHarmonics3rdZeroSequence,
        CurrentHarmonics3rdPositiveSequence,
        /// <summary>
        /// HarmonicPower (684) differs from HARMONIC_POWER (653), and both differ from
        /// HARMONIC_POWER_AGGREGATED and HARMONIC_POWER_PQZ further down.
        /// </summary>
        HarmonicPower,
        DirectionalInterHarmonicHarmonicPower,
        DirectionalInterHarmonic,
        InterHarmonicHarmonicPower,
        InterHarmonic,
        AverageSingleCycle,
        VoltageHarmonic,
        Phasor50,
        SymmetricalComponents,
        SymmetricalComponents50,
        M_DC_Bias,
        T_PST,
        Open_Inverter,
        Open_WRMS_Fundamental,
        Open_Angle,
        Open_THD_Fundamental,
        Flux_Angle,
        Flux_THD_Fundamental,
        Voltage_Negative_Flicker_Inverter,
        VoltageControlled,
        FLK,
        ActivePowerHarmonics_W,
        ApparentPowerHarmonics_VA,
        ReactivePowerHarmonics_VAr,
        PhaseAngleFromX00MS,
        PhaseAngleFromP00MS,
        PhaseAngleFromST00MS,
        CBCFrequency,
        CURRENT_AGG,
        CURRENT_FUND,
        CURRENT_INSTANT,
        CURRENT_MIN,
        Q_SET,
        CURRENT_OVER_100_FUND,
        CURRENT_OVER_100_MIN,
        CURRENT_OVER_100_MAX,
        CURRENT_OVER_100_HARM,
        CURRENT_OVER_100_INTER,
        VOLTAGE_AV,
        CURRENT_OVER_100_SUB,
        NORMAL_IEC_TEST_CURRENT,
        VOLTAGE_AV_MIN,
        VOLTAGE_AV_MAX,
        CURRENT_HARM_PQZ,
        I_AMP_HARM_GROUP,
        CTD,
        X_CTD,
        TRANSIENT_ITHD,
        WAVE_SHAPE_IX,
        CURRENT_INSTANT_L,
        MULTI_Q_SET,
        CURRENT_IMPEDANCE,
        VOLTAGE_AV_HARM,
        VOLTAGE_AV_INTER,
        VOLTAGE_AV_SUB,
        VOLTAGE_AV_ABOVE_1000,
        VOLTAGE_BASE_PERCENT_15SEC_AND_1MIN,
        VOLTAGE_BASE_PERCENT_182_CYCLE,
        VOLTAGE_BASE_PERCENT_10MIN,
        VOLTAGE_BASE_PERCENT_10MIN_INVERSE,
        FLUCUATION_MIN,
        FLUCUATION_MAX,
        ST_RST_RATE_OF_VOLTAGE_CHANG,
        STEADY_STATE_VOLTAGE_RATE_CHANG,
        TRANSIENT_VOLTAGE_VRMS_X,
        TRANSIENT_VOLTAGE_U10MS,
        TRANSIENT_VOLTAGE_DENT_TIME,
        TRANSIENT_SURGE,
        STD_EN_50160_MAINS_SIGNALLING_MAX,
        STD_EN_50160_MAINS_SIGNALLING_98TH_PERCENTILE,
        TRANSIENT_VTHD,
        CTD_VOLTAGE_G4,
        X_CTD_VOLTAGE_G4,
        STEADY_STATE_VOLTAGE_X0,
        WAVE_SHAPE_VX,
        TRANSIENT_INSTANTANEOUS_FULL_WAVEFORM,
        TRANSIENT_INSTANTANEOUS_HALF_WAVEFORM,
        TRANSIENT_RMS_50MS,
        PURE_ACTIVE_POWER,
        IO_INPUT,
        IO_OUTPUT,
        CURRENT_HARM,
        CURRENT_HARM_MIN,
        IDMD,
        EDMD,
        G61000_6_1,
        G61000_6_2,
        G61000_6_3,
        Scope,
        EventScope,
        HarmnicsList,
        InterHarmnicsList,
        PhasorAngles,
        Harmonics_Interharmonics,
        TenMinutePhasor,
        Fundamental,
        TenMinuteFundamental,
        IndividualHarmonicCurrentFlickerAnalysis,
        IndividualActualSingleValues,
        HarmonicCurrentFlickerAnalysis,
        ActualSingleValuesAndVariation,
        FEDERS_RMS,
        FEEDERS_THD,
        FEEDERS_HARMONICS,
        AnalogDataMinimumAData,
        AnalogDataMaximumAData,
        AnalogDataCycAData,
        LogicalDataData,
        HarmonicsimpedanceRXHRIH,
        ActiveFlickerCycData,
        RapidVoltageChangeOcurredData,
        RapidVoltageChangeCycData,
        BinaryDataStatus,
        /// <summary>
        /// Data is 797. It is the mixed-case twin of DATA (542), and LogicalDataData and the other
        /// *Data members nearby are separate from both.
        /// </summary>
        Data,
        SCEMethod1AndMethod2Data,
        SCEMethod3StatusControl,
        SCEMethod3CyclicData,
        LRGControl,
        TheHarmonicFrequencies,
        InstantaneousDataCurrentChannels,
        AnalogDataCycAverageData,
        LogicalChannelValuesData,
        SagsAndSwellsPerSummaryBufferRecordData,
        SagsAndSwellPerWaveExtentionBuffer,
        BinaryDataInverseCurrents,
        CycInformationOfRMSInTheInstantaneousData,
        AvailabilityIndexData,
        BL61000Time,
        BL61000Length,
        LoomingAbsoluteMinuteData,
        ValuesRelatedToCounters,
        CycInformationofDipsTablePerPhaseData,
        CycInformationOfSI,
        CycInformationOfVoltageAndCurrentChannel,
        Frequency3SecWGreaterThan21,
        Frequency10Sec,
        LogicalParametersData,
        SagsAndSwellsPerCycleBufferRecordData,
        RangeParametersData,
        ElectroMagnechanicMeasurementOfStatus,
        ElectroMagnechanicMeasuremenCycData,
        InstantaneousPowerMeasurementData,
        PowerMeasurement1CycDataData,
        StatusData,
        StatusAndCommentsFlagsState,
        Status,
        HighSpeedChannelData,
        DisturbanceDirectionDetectionData,
        DisturbanceDirectionDetectionStatus,
        FundmentalReactivePower,
        FundmentalReactivePowerPerHarmonicOrder,
        ApparentPowerPerHarmonicOrder,
        FundmentalReactivePowerHarmonicPerHarmonic,
        FundmentalReactivePowerPerHarmonicOrderPerHarmonicOrder,
        ApparentPowerPerHarmonicOrderPerHarmonicOrder,
        PowerFactorPerHarmonicOrder,
        Net_400Hz,
        STD_EVENTS,
        MERGE_EVENTS,
        Net_Quantities_QVAVG,
        Net_Quantities_AMPRMS,
        Net_Quantities_PQSALL,
        Measure_NeutralFbInterruption,
        InterHarmonicFrequency,
        Dc,
        Event,
        StartOfEvent,
        EndOfEvent,
        SecondsOfEvent,
        CycleOfEvent,
        ReconstructOfEvent,
        SwellCount,
        MeanAmplitudeOfSwell,
        HighThresholdForSwell,
        LowThresholdForSwell,
        DurationOfSwell,
        DurationAboveThresholdForSwell,
        ITIC,
        VUIH,
        VTIM,
        SEMI,
        VSEM,
        Phase_Angle,
        AC_Magnitude,
        Phasor_Angle,
        Inter_Harmonic_Magnitude,
        Power_Phase,
        harmonic_percentage,
        harmonic_neumeric,
        harmonic_sign,
        power_smi,
        technical_measurements,
        technical_measurements_non_nominal,
        e_flicker,
        DigitalInput,
        DigitalOutput,
        Analog,
        AnalogOutput,
        FLICKER_PST,
        FLICKER_PINST,
        PowerElem6Cycle,
        PowerElem6CycleBuffered,
        /// <summary>
        /// groupGAP_31 is 886. Its suffix, like those of groupGAPMONITOR_32 and the groupEM_*
        /// members, is only part of the name.
        /// </summary>
        groupGAP_31,
        groupGAPMONITOR_32,
        groupEM_33,
        groupEM_37,
        groupEM_38,
        NetworkFeeder,
        GlobalPerTest,
        VoltageToVoltageHarmAngleP1200mSec,
        WaveformCurrents,
        WaveformVoltageToVoltage,
        AngleVsTrigger200mSec,
        WaveformCurrents256,
        WaveformVoltageToVoltage256,
        AngleVsTrigger256_200mSec,
        CurrentRMSP1200mSec,
        AngleVsTrigger3Sec,
        AngleVsTrigger10Sec,
        AngleVsTrigger256_3Sec,
        AngleVsTrigger256_10Sec,
        RMSWave,
        RMSHalfCycle,
        VoltageRMSWave,
        VoltageRMSHalfCycle,
        MagPhaseNeg,
        Other,
        I_Rms_1_2,
        U_Rms_1_2,
        U_DC_1_2,
        /// <summary>
        /// PLL_Angle_45 is 914 and Symmetric_Component_48 is 915. A trailing number in these names
        /// does not match the member's value.
        /// </summary>
        PLL_Angle_45,
        Symmetric_Component_48,
        Voltage_16,
        Single_Voltage_25,
        Single_Current_22,
        Voltage_TI_124,
        Current_TI_127,
        Voltage_INH_128,
        Current_INH_116,
        Voltage_Digits_123,
        Current_Digits_120,
        Power_Value_19,
        V_AN_32,
        Freq_3,
        Morsetter_CMV,
        SequenceValues,
        SymmetricalCompenentsAbsoluteValues,
        SymmetricalCompenentsAngles,
        Negative_Sequence_Symmetrical_Components_Virtual_Results,
        Zero_Sequence_Symmetrical_Components_Virtual_Results,
        Negative_Sequence_Symmetrical_Component_Phase_Angle,
        Zero_Sequence_Symmetrical_Component_Phase_Angle,
        OMS_ADVANCED,
        InterHarmonicAmplitude,
        InterHarmonicAngle,
        InterHarmonicPhasorAngle,
        InterHarmonicInPhaseAndQuadrature,
        InterHarmonicGroupAmplitude,
        WaveformEnvelope,
        WaveformAmplitude,
        WaveformDeviationFromSpecification,
        RapidVoltageChanges_RVC,
        RapidVoltageChanges_RVCPercentile,
        Magnitude,
        MagnitudePercentile,
        TemporaryOvervoltages_TOV,
        TemporaryOvervoltages_TOVPercentile,
        Capacitor_SwitchingActivityStatisticsGroup,
        Capacitor_StatusRangeStatisticsGroup,
        Capacitor_CurrentRangeStatisticsGroup,
        Capacitor_VoltageRangeStatisticsGroup_Type3,
        Capacitor_VoltageRangeStatisticsGroup,
        Capacitor_CurrentRangeStatisticsGroup_Type3,
        Capacitor_SwitchingActivityStatisticsGroup_Type3,
        Capacitor_ThermalRangeStatisticsGroup,
        Capacitor_ThermalRangeStatisticsGroup_Type3,
        Induction_DriverEfficiencyIndexStatisticsGroup_Type3,
        Induction_ThermalRangeStatisticsGroup_Type3,
        Flickering,
        Phasors,
        /// <summary>
        /// None is 964, not 0. A zero-initialised Group means RMS, so comparing against Group.None
        /// does not detect an unset value.
        /// </summary>
        None,
        P1,
        P2,
        P3,
        Q1,
        Q2,
        Q3,
        K0Flick,
        Inst,
        YPos,
        KKLF,
        KB,
        KBIndSet1,
        KBCpd,
        KBRaw,
        KBL,
        KBLIndSet1,
        KBLCpd,
        KBLRaw,
        EnergyImportActive,
        EnergyImportReactive,
        SamplesValue,
        Instantaneous,
        Periodic10Minutes,
        Periodic3Seconds,
        CurrentStatus,
        Latent_Harmonic_Group,
        Flags,
        VectorShift,
        Current_MIN_MAX_AIN,
        AIN_MIN_MAX,
        A_Harmonic_Voltage,
        ItcRtc,
        A_Harmonic_Rms,
        INSTANTANEOUSAVGRMS,
        PqGroup,
        FundamentalPower,
        FundamentalSignedPower,
        FundamentalApparentPower,
        FundamentalPF,
        FundamentalDisplacementPF,
        phasePower,
        signedUnitPowerFactor,
        MSR_RAW,
        PF_Actual,
        PF_Demand,
        PF_MeanActual,
        PowerFactorMinimum_Actual,
        PowerFactorMinimum_Demand,
        PowerFactorMinimum_MeanActual,
        HarmCUr,
        HarmVolt,
        HarmVPP,
        Power_sv_avg,
        Power_l_avg,
        Power_sv_tot_avg,
        Power_l_tot_avg,
        Power_av_avg,
        Power_ld_avg,
        Power_sv_basic_fund_avg,
        Power_ld_basic_fund_avg,
        Power_sc_net_avg,
        Power_ld_net_avg,
        Power_ld_base_msrd_avg,
        Quality_flicker,
        Power_ld_held_residue_avg,
        Ampl,
        Ampl_MAX,
        Ampl_MIN,
        RVC,
        PCC,
        MSV,
        IHarm,
        IanDemand,
        IcDemand,
        InDemand,
        Iab,
        LineVoltage,
        LineVoltage_MAX,
        LineVoltage_MIN,
        LineVoltageAvg,
        NeutralCurrent,
        /// <summary>
        /// Hz (1046) is one more frequency-related member. It carries no link to FREQ, Frequency or
        /// FREQUENCY.
        /// </summary>
        Hz,
        FundamentalAngleDeviation,
        HarmonicAngle,
        FreqDeviation,
        Id,
        Iq,
        VoltageDeviation,
        RealPowerP,
        InstPower,
        AvgPower,
        DemandPower,
        NominalApparentPowerS,
        ActivePowerMax,
        ActivePowerMin,
        DisplacementPower,
        NonFundamentalPower,
        NegSeqPower,
        ZeroSeqPower,
        UnbalancePower,
        PowerFactorInd,
        PowerFactorCap,
        Impedence,
        FrequencyBin,
        Regular,
        NominalPercentage,
        Statistical_Supply,
        Crest,
        Spec_H,
        HarmonicPercentege,
        Spec_PP,
        Spec_I,
        Spec,
        /// <summary>
        /// Interharmonic is 1078. It is distinct from Interharmonics (254) and InterHarmonic (688)
        /// by spelling and casing alone.
        /// </summary>
        Interharmonic,
        Spec_DI,
        Spec_DPP,
        Spec_PP_H,
        Spec_HZero,
        Spec_Factor,
        Spec_Zero,
        Flicker_Instantaneous,
        Flicker_InstantaneousAVG,
        Flicker_ShortTerm,
        Flicker_LongTerm,
        TotalValueVoltageCurrent,
        Current10Min,
        Current15Min,
        Current30Min,
        Current60Min,
        TolerancePercentage,
        Power_NoPower,
        Power_NoPowerReactive,
        Power_NoPowerApparent,
        Power_PF,
        Power_HarmonicActive,
        Power_HarmonicReactive,
        Power_HarmonicApparent,
        Power_ActivePerHarmonicVoltage,
        Power_ReactivtPerHarmonicVoltage,
        Power_ActivePerHarmonicCurrent,
        Power_PFPerHarmonycVoltage,
        Power_EnergyPowerAbsorbed,
        Power_EnergyReactiveAbsorbed,
        UNBALANCE_COMP_S2S1,
        UNBALANCE_COMP_S0,
        UNBALANCE_COMP_Sneg,
        UNBALANCE_COMP_Spos,
        Power_PowerFactor_Per_Harmonic_Voltage,
        Power_Active_Per_Harmonic_Voltage,
        Power_Reactive_Per_Harmonic_Voltage,
        Power_Apparent_Per_Harmonic_Voltage,
        IMPEDANCE_WPS,
        THD_Transposed,
        Bin_Distress,
        A2S_PP_F,
        A2S_PP_V,
        Power_ActivePowerPerHarmonic,
        Uavg,
        Ua,
        Upp,
        RmsSignal1Harmonic,
        RmsSignal50Harmonics,
        RmsSignal256Harmonics,
        ThdfSignal,
        ThdfWideBandSignal,
        ThdSignal,
        ThdPercentSignal,
        TifSignal,
        TrueRms5Cycle,
        VoltageAngleRmsPattern,
        CurrentAngleRmsPattern,
        VoltageMaskDeviation,
        FlickerSignal,
        WaveformLog,
        FlickerSignalShort,
        FlickerSignalLong,
        TrueRms,
        CurrentVector,
        /// <summary>
        /// Swell (1143) and Sag (1144) differ from SWELLS (582), SagSwell (1254) and VoltageSwell
        /// (1252). Each is its own value.
        /// </summary>
        Swell,
        Sag,
        RmsSignalWideBand,
        PeakCurrents,
        PeakVoltages,
        ChannelMin,
        ChannelMax,
        ChannelMinMax,
        ChannelAverage,
        LimitMax,
        LimitMin,
        LimitAverage,
        NominalValues,
        Extremes,
        ExtremesMin,
        ExtremesMax,
        CbemaCurveData,
        CbemaCurveLimits,
        CbemaValue,
        EMI_Limit,
        EMI_LimitMin,
        EMI_LimitMax,
        ExtendedHarmonics,
        Limits,
        ThresholdRmsCurves,
        ThresholdValleyCurves,
        NetworkMin,
        NetworkMax,
        NetworkAverage,
        ValuesOverNetwork,
        ValuesOverNetworkMin,
        ValuesOverNetworkMax,
        PQZIP_GROUP_WAVEFORMPOINT,
        PQZIP_GROUP_WAVEFORMRMS,
        PQZIP_GROUP_FLICKER,
        PQZIP_GROUP_HARMONICS,
        PQZIP_GROUP_FRSCPCEVALUATION,
        PQZIP_GROUP_FRSCPCAGGREGATION,
        PQZIP_GROUP_SAGSWELL,
        PQZIP_GROUP_TRANSIENT,
        PQZIP_GROUP_EVENTTABLE,
        PQZIP_GROUP_IHARM,
        PQZIP_GROUP_FCCSCPCAGGREGATION,
        PQZIP_GROUP_FCCSCPCEVALUATION,
        PQZIP_GROUP_FREQUENCYINFORMATION,
        PQZIP_GROUP_ANGLEINFORMATION,
        PQZIP_GROUP_DEVIATIONINFORMATION,
        PQZIP_GROUP_FREQUENCYSTATISTICS,
        PQZIP_GROUP_ANGLESTATISTICS,
        PQZIP_GROUP_DEVIATIONSTATISTICS,
        PQZIP_GROUP_FREQUENCYSERIES,
        PQZIP_GROUP_ANGLESERIES,
        PQZIP_GROUP_DEVIATIONSERIES,
        PQZIP_GROUP_FREQUENCYEVENTTABLE,
        PQZIP_GROUP_ANGLEEVENTTABLE,
        PQZIP_GROUP_DEVIATIONEVENTTABLE,
        BH_PEAK,
        HARM_MIN_MAX,
        POWER_FACTOR_MIN_MAX,
        FLKR_PINST,
        MEASUERD_TEMPERATURE,
        ENERGY_P_INTG,
        ENERGY_Q_INTG,
        ENERGY_S_INTG,
        ENERGY_P_INTG_POS,
        ENERGY_P_INTG_NEG,
        ENERGY_Q_INTG_POS,
        ENERGY_Q_INTG_NEG,
        NOMINAL_TOLERANCE,
        ANGLE_N_POLORITY,
        REACTIVE_POWER_N_POLORITY,
        S_APPARENT_POWER_N_POLORITY,
        /// <summary>
        /// A C# identifier cannot begin with a digit, so these names start with an underscore. This
        /// member's value is 1215, and the digits after the underscore are only part of its name.
        /// </summary>
        _6270_Vrms_flickerMeasurement,
        _6271_Vrms1minMeasurement,
        _6272_Vrms10minMeasurement,
        _6354_ValueCodeNotDefined,
        WAC,
        HighFrequencyVoltage,
        HighFrequencyCurrent,
        HighFrequencyPower,
        HarmonicsSpectrumCurrent,
        HarmonicsSpectrumVoltage,
        HarmonicsSpectrumPower,
        CommufacRMS_AMPLITUDE,
        CommufacDIF_AMPLITUDE,
        LF_DIGITAL,
        Angles,
        RapidVoltageChangeEmissionLevel,
        MainsSignallingVoltageEmissionLevel,
        MainsSignallingVoltage,
        RapidVoltageChangeDeltaUMax,
        RapidVoltageChangeDeltaUss,
        RapidVoltageChangePST,
        ChannelsVoltageHarmonics,
        ChannelsVoltageInterHarmonics,
        ChannelsVoltageSpectra,
        ChannelsVoltageSpectraWithInterHarmonics,
        WaveFormRMS,
        WaveFormSpectra,
        FrequencyInterval,
        Voltage10MinuteInterval,
        VoltageCycle,
        WaveCycle,
        Voltage10SecondInterval,
        Voltage150_180CycleInterval,
        Harmonics_Current_VoltageCorrelation_Voltage_ChannelDisturbanceContributionFrequency192,
        VoltageSag,
        VoltageInterruption,
        VoltageTransient,
        VoltageSwell,
        VoltageRapidChange,
        SagSwell,
        PowerFrequency,
        RapidVoltageChanges,
        Impulse,
        Oscillatory,
        InterruptionsMomentary,
        InterruptionsMomentaryEvents,
        Fundemental_Q,
        /// <summary>
        /// NotDefine (1262) is an ordinary member of this enum. It is unrelated to
        /// GroupParameterMode.NotDefined, which the attributed members use for their channel mode.
        /// </summary>
        NotDefine,
        SumActivePower,
        SumActivePowerFund,
        SumApparentPower,
        SumApparentPowerFund,
        SumReactivePower,
        SumReactivePowerFund,
        VoltMinRms,
        VoltMinRmsFund,
        EnergyRealConsumptionTotalSign,
        PowerFactorTotalSign,
        EnergyReactConsumptionTotalSign,
        EnergyAppConsumptionTotalSign,
        PowerActiveWattsIECTotal,
        PowerReactiveWattsIECTotal,
        PowerApparentWattsIECTotal,
        EnergyRealImportTotalSign,
        EnergyRealExportTotalSign,
        PowerFactorAvgSign,
        PowerActiveWattsIECAvg,
        PowerReactiveWattsIECAvg,
        PowerApparentWattsIECAvg,
        ActiveDemand,
        App,
        ActiveExport,
        ReactiveExport,
        AppDemand,
        ReactiveDemand,
        ActiveDemandExport,
        ReactiveDemandExport,
        FeederMetering,
        Vk,
        Ak,
        Pk,
        Uh,
        Ph,
        TODDFFT,
        TODD,
        EnergyActiveSum,
        EnergyReactiveSum,
        EnergyApparentSum,
        QSUMPOWERFACTOR,
        GENERAL_ORGANIZATION,
        REAL_POWER,
        Basic,
        MeasuredFrequency,
        MeasuredFrequencyByPhase,
        MainFrequencyAndVoltage,
        GenericGroups,
        LOGIC_1,
        LOGIC_2,
        V_Source,
        POWER_INTERHARMONIC,
        POWER_INTERHARMONIC_AGGREGATED,
        POWER_PQZ,
        INTERVAL_TEN_CYCLE,
        INTERVAL_TEN_CYCLE_PQZ,
        VOLTAGE_INTERHARMONIC,
        VOLTAGE_INTERHARMONIC_AGGREGATED,
        VOLTAGE_PQZ,
        POWER_FULL_INTERHARMONIC,
        POWER_FULL_INTERHARMONIC_AGGREGATED,
        POWER_FULL_PQZ,
        ENERGY_TOTALS,
        ANGLE_INTERHARMONIC,
        ANGLE_INTERHARMONIC_AGGREGATED,
        ANGLE_PQZ,
        CURRENT_AMPLITUDE_WITH_GROUNDING_CHECK,
        VOLTAGE_AMPLITUDE_WITH_GROUNDING_CHECK,
        VOLTAGE_AMPLITUDE_COTOUTTEST,
        CURRENT_AMPLITUDE_COTOUTTEST,
        CURRENT_ZERO_SEQUENCE_PERCEN_WITH_GROUNDING_CHECK,
        CURRENT_ZERO_SEQUENCE_PERCEN_COTOUTTEST,
        SV_TRANSIENT,
        TDD_EN50160,
        MARKED_VALUES,
        VOLTAGE_AMPLITUDE_ALARM_COUNT_CH,
        CURRENT_AMPLITUDE_ALARM_COUNT_CH,
        POWER_AVERAGE,
        POWER_AVERAGE_FULL,
        POWER_TIME_BY_U,
        VOLTAGE_AMPLITUDE_BEGIN_GROUPING_NUM,
        CURRENT_AMPLITUDE_BEGIN_GROUPING_NUM,
        CURRENT_ZERO_SEQUENCE_PERCEN_BEGIN_GROUPING_NUM,
        SV_TRANSIENT_COT,
        FREQUENCY_MEAN_COT,
        FREQUENCY_MEAN_TEN_CYCLES,
        VAR_INT_TIMES_PSONE_COT,
        PERSISTENCE_VAR_INT_AVG,
        HARMONIC_POWER_FULL_AGGREGATED,
        HARMONIC_VOLTAGE_CH_AGGREGATED,
        HARMONIC_VOLTAGE_CH_PQZ,
        HARMONIC_CURRENT_CH_AGGREGATED,
        HARMONIC_CURRENT_CH_PQZ,
        INTERHARMONICS_VOLTAGE_CH,
        INTERHARMONICS_CURRENT_CH,
        HARMONIC_VOLTAGE_AGGREGATED_EXCLD_BUCKET_HARM_COT,
        INTERVAL_TEN_CYLE_AGGREGATED,
        DFT_SAG_COUNTERS,
        DFT_SAG_COUNTERS_COT,
        DFT_SAG_COUNTERS_COT_SWELL,
        PQZ_CURVE_DATA,
        HARMONIC_ANGLE_AGGREGATED,
        HARMONIC_ANGLE_PQZ,
        HARMONIC_POWER_AGGREGATED,
        HARMONIC_POWER_PQZ,
        HARMONIC_POWER_FULL_PQZ,
        HARMONIC_ENERGIES_PQZ,
        HARMONIC_VOLTAGE_AGGREGATED,
        HARMONIC_VOLTAGE_PQZ,
        HARMONIC_VOLTAGE_EN50160,
        HARMONIC_ENERGIES_EN50160,
        INTERHARMONICS_VOLTAGE,
        INTERHARMONICS_VOLTAGE_AGGREGATED,
        INTERHARMONICS_VOLTAGE_PQZ,
        INTERHARMONICS_CURRENT,
        INTERHARMONICS_CURRENT_AGGREGATED,
        INTERHARMONICS_CURRENT_PQZ,
        HARMONIC_CURRENT_EN50160,
        VUB_COM_LOAD_BASED,
        VOLTAGE_UNBALANCE_EN50160,
        CURRENT_UNBALANCE_EN50160,
        VOLTAGE_UNBALANCE,
        VUB_MEASURED_FREQ,
        HARMONIC_CURRENT,
        HARMONIC_CURRENT_AGGREGATED,
        HARMONIC_CURRENT_PQZ,
        HARMONIC_VOLTAGE_AGGREGATED_EXCLD_BUCKET_HARM,
        HARMONIC_THYRISTOR_OVERHANG,
        VUB_EN50160,
        POWER_INTERHARMONIC_EN50160,
        FLICKER_PLT,
        FLICKER_100,
        FLICKER_PLT_COT,
        HARMONIC_BUCKET,
        POWER_FULL,
        POWER_APPARENT_VECTORIAL,
        POWER_APPARENT_ARITHMETICALLY,
        POWER_FULL_APPARENT_VECTORIAL,
        POWER_FULL_APPARENT_ARITHMETICALLY,
        ANGLE_COMMON,
        ANGLE_SEQUENCE,
        HARMONIC_VOLTAGE,
        HARMONIC_POWER_FULL,
        HARMONIC_CURRENT_CH,
        HARMONIC_VOLTAGE_CH,
        VOLTAGE_AMPLITUDE,
        CURRENT_AMPLITUDE,
        CURRENT_ZERO_SEQUENCE_PERCEN,
        FREQUENCY_MEAN,
        CURRENT_EN50160_EXCLD_BUCKET_HARM,
        CURRENT_EN50160,
        CURRENT_TDD_EN50160,
        VOLTAGE_RCC_LOAD_BASED,
        VOLTAGE_RCC_TIME_BASED,
        VOLTAGE_THD_JEITA,
        CURRENT_THD_JEITA,
        VOLTAGE_TDH,
        POWER_PU,
        HARMONIC_ENERGIES,
        FREQUENCY_EN50160,
        SAG_SWELL_IEC62586,
        LDA_COT,
        /// <summary>
        /// This is the last member, with value 1425. Since every value from 0 to 1425 is used
        /// exactly once, the enum has 1426 members, and the next member appended after it would
        /// take 1426.
        /// </summary>
        LDA_CUR_TRIG
    }
}
