/*
 * Translates between equipment identifier Guids and EquipmentTag values in both directions, using
 * two dictionaries filled from one set of 108 Guid fields. The constructor only creates the two
 * dictionaries, empty. PopulateEquipmentCollection must run once before any lookup; it fills the
 * Guid-to-tag map first and the tag-to-Guid map second. Lookups by Guid are lenient: an unknown
 * Guid gives ID_EQUIP_NONE, and IsContainsGuid tells that apart from a real match. Lookups by tag
 * are strict and throw PQDIFException when the tag has no entry.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.PQDif.Common.ID
{
    /// <summary>
    /// Every field and method here is an instance member, so each EquipmentID holds its own copy of
    /// the 108 Guid values and its own pair of maps. A second instance starts empty and must be
    /// populated separately; filling one instance does nothing for another.
    /// </summary>
    public class EquipmentID
    {
        /// <summary>
        /// Only allocates the two maps. The Guid fields below are already set by their
        /// initializers, which C# runs before this body. Until PopulateEquipmentCollection is
        /// called, IsContainsGuid returns false for every Guid, GetEquipmentTag returns
        /// ID_EQUIP_NONE for every Guid, and GetEquipmentGuid throws PQDIFException for every tag.
        /// </summary>
        public EquipmentID()//Constructor Default
        {
            // The forward map uses the default Guid equality, which compares the full 128-bit
            // value, so two Guids that differ in a single byte are different keys and find
            // different entries, or none.
            EquipmentGuidCollection = new Dictionary<Guid, EquipmentTag>();
            // The reverse map uses EquipmentTag's default equality for its keys. Two tags that
            // compare equal would collide here, and the second Add would throw.
            EquipmentTagCollection = new Dictionary<EquipmentTag, Guid>();
        }

        //Equipment Guid input
        readonly Guid ID_EQUIP_WPT_5530 = new Guid(0xe2da5083, 0x7fdb, 0x11d3, 0x9b, 0x39, 0x00, 0x40, 0x05, 0x2c, 0x2d, 0x28);
        /// <summary>
        /// Each Guid is readonly and set once, at construction, by its initializer. This Guid
        /// constructor takes one 32-bit group, two 16-bit groups and eight single bytes, in that
        /// order, which is also the left-to-right order of the printed form. For example, arguments
        /// 0x1, 0x2, 0x3 followed by eight zero bytes print as
        /// 00000001-0002-0003-0000-000000000000. The code never reads any structure inside these
        /// values; it only compares them as whole keys.
        /// </summary>
        readonly Guid ID_EQUIP_WPT_5540 = new Guid(0xe2da5084, 0x7fdb, 0x11d3, 0x9b, 0x39, 0x00, 0x40, 0x05, 0x2c, 0x2d, 0x28);
        readonly Guid ID_EQUIP_BMI_3100 = new Guid(0xf1c04780, 0x50fb, 0x11d3, 0xac, 0x3e, 0x44, 0x45, 0x53, 0x54, 0x00, 0x00);
        readonly Guid ID_EQUIP_BMI_7100 = new Guid(0xe6b51717, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_BMI_8010 = new Guid(0xe6b51718, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_BMI_8020 = new Guid(0xe6b51719, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_BMI_9010 = new Guid(0xe6b5171a, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_COOPER_VHARM = new Guid(0xe6b5171b, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_COOPER_VFLICKER = new Guid(0xe6b5171c, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_DCG_EMTP = new Guid(0xe6b5171d, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_DRANETZ_656 = new Guid(0xe6b5171e, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_DRANETZ_658 = new Guid(0xe6b5171f, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_ETK_TESTPROGRAM = new Guid(0xe6b51721, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_DRANETZ_8000 = new Guid(0xe6b51720, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_ETK_PQDIFEDITOR = new Guid(0xe6b51722, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_ETK_PASS = new Guid(0xe6b51723, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_ETK_SUPERHARM = new Guid(0xe6b51724, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_ETK_SUPERTRAN = new Guid(0xe6b51725, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_ETK_TOP = new Guid(0xe6b51726, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_ETK_PQVIEW = new Guid(0xe6b51727, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_ETK_HARMONI = new Guid(0xe6b51728, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_FLUKE_CUR = new Guid(0xe6b51729, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);

        /// <summary>
        /// Declaration order in this list does not affect lookups. What ties a field to a tag is
        /// the pair of Add calls in the two populate methods, not the field's place here or its
        /// name, so a field declared out of sequence still maps correctly as long as those calls
        /// pair it with the right tag.
        /// </summary>
        readonly Guid ID_EQUIP_IEEE_COMTRADE = new Guid(0xe6b5172b, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_FLUKE_F41 = new Guid(0xe6b5172a, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_PUBLIC_ATP = new Guid(0xe6b5172c, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_METROSONIC_M1 = new Guid(0xe6b5172d, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_SQD_SMS = new Guid(0xe6b5172e, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_TELOG_M1 = new Guid(0xe6b5172f, 0xf747, 0x11cf, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_PML_3710 = new Guid(0x085726d0, 0x1dc0, 0x11d0, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_PML_3720 = new Guid(0x085726d1, 0x1dc0, 0x11d0, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_PML_3800 = new Guid(0x085726d2, 0x1dc0, 0x11d0, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_PML_7300 = new Guid(0x085726d3, 0x1dc0, 0x11d0, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_PML_7700 = new Guid(0x085726d4, 0x1dc0, 0x11d0, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_PML_VIP = new Guid(0x085726d5, 0x1dc0, 0x11d0, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_PML_LOGSERVER = new Guid(0x085726d6, 0x1dc0, 0x11d0, 0x9d, 0x89, 0x00, 0x80, 0xC7, 0x2e, 0x70, 0xa3);
        readonly Guid ID_EQUIP_PMI_SCANNER = new Guid(0x609acec1, 0x993d, 0x11d4, 0xa4, 0xb3, 0x44, 0x45, 0x53, 0x54, 0x00, 0x00);
        readonly Guid ID_EQUIP_METONE_ELT15 = new Guid(0xb5b5da62, 0xe2e1, 0x11d4, 0x82, 0xd9, 0x00, 0xe0, 0x98, 0x72, 0xa0, 0x94);
        readonly Guid ID_EQUIP_ADVANTECH_ADAM4017 = new Guid(0x92b7977b, 0x0c02, 0x4766, 0x95, 0xcf, 0xdd, 0x37, 0x9c, 0xae, 0xb4, 0x17);
        readonly Guid ID_EQUIP_ETK_DSS = new Guid(0xd347ba66, 0xe34c, 0x11d4, 0x82, 0xd9, 0x00, 0xe0, 0x98, 0x72, 0xa0, 0x94);
        readonly Guid ID_EQUIP_ADVANTECH_ADAM4018 = new Guid(0x3008151e, 0x2317, 0x4405, 0xa5, 0x9e, 0xe7, 0xb3, 0xb2, 0x06, 0x67, 0xa9);
        readonly Guid ID_EQUIP_ADVANTECH_ADAM4018M = new Guid(0x3a1af807, 0x1347, 0x45f8, 0x96, 0x6a, 0xf4, 0x81, 0xc6, 0xae, 0x20, 0x8e);
        readonly Guid ID_EQUIP_ADVANTECH_ADAM4052 = new Guid(0x8bba416b, 0xa7ec, 0x4616, 0x8b, 0x8f, 0x59, 0xfe, 0xd7, 0x49, 0x32, 0x3d);
        readonly Guid ID_EQUIP_BMI_8800 = new Guid(0xe77d1a81, 0x1235, 0x11d5, 0xa3, 0x90, 0x00, 0x10, 0xa4, 0x92, 0x4e, 0xcc);
        readonly Guid ID_EQUIP_TRINERGI_PQM = new Guid(0x0fd5a3aa, 0xd73a, 0x11d2, 0xac, 0x3e, 0x44, 0x45, 0x53, 0x54, 0x00, 0x00);
        readonly Guid ID_EQUIP_MEDCAL = new Guid(0xf3bfa0a1, 0xeb87, 0x11d2, 0xac, 0x3e, 0x44, 0x45, 0x53, 0x54, 0x00, 0x00);
        readonly Guid ID_EQUIP_GE_KV = new Guid(0x5202bd01, 0x245c, 0x11d5, 0xa4, 0xb3, 0x44, 0x45, 0x53, 0x54, 0x00, 0x00);
        readonly Guid ID_EQUIP_GE_KV2 = new Guid(0x5202bd03, 0x245c, 0x11d5, 0xa4, 0xb3, 0x44, 0x45, 0x53, 0x54, 0x00, 0x00);
        readonly Guid ID_EQUIP_ACUMENTRICS_CONTROL = new Guid(0x5202bd04, 0x245c, 0x11d5, 0xa4, 0xb3, 0x44, 0x45, 0x53, 0x54, 0x00, 0x00);
        readonly Guid ID_EQUIP_ETK_TEXTPQDIF = new Guid(0x5202bd05, 0x245c, 0x11d5, 0xa4, 0xb3, 0x44, 0x45, 0x53, 0x54, 0x00, 0x00);
        readonly Guid ID_EQUIP_ETK_PQWEB = new Guid(0x5202bd06, 0x245c, 0x11d5, 0xa4, 0xb3, 0x44, 0x45, 0x53, 0x54, 0x00, 0x00);
        readonly Guid ID_EQUIP_QWAVE_POWER_DISTRIBUTION = new Guid(0x80c4a723, 0x2816, 0x11d4, 0x8a, 0xb4, 0x00, 0x40, 0x05, 0x69, 0x8d, 0x26);
        readonly Guid ID_EQUIP_QWAVE_POWER_TRANSMISSION = new Guid(0x80c4a725, 0x2816, 0x11d4, 0x8a, 0xb4, 0x00, 0x40, 0x05, 0x69, 0x8d, 0x26);
        readonly Guid ID_EQUIP_QWAVE_MICRO = new Guid(0x80c4a727, 0x2816, 0x11d4, 0x8a, 0xb4, 0x00, 0x40, 0x05, 0x69, 0x8d, 0x26);
        readonly Guid ID_EQUIP_QWAVE_TWIN = new Guid(0x80c4a728, 0x2816, 0x11d4, 0x8a, 0xb4, 0x00, 0x40, 0x05, 0x69, 0x8d, 0x26);
        readonly Guid ID_EQUIP_QWAVE_PREMIUM = new Guid(0x80c4a729, 0x2816, 0x11d4, 0x8a, 0xb4, 0x00, 0x40, 0x05, 0x69, 0x8d, 0x26);
        readonly Guid ID_EQUIP_QWAVE_LIGHT = new Guid(0x80c4a72a, 0x2816, 0x11d4, 0x8a, 0xb4, 0x00, 0x40, 0x05, 0x69, 0x8d, 0x26);
        readonly Guid ID_EQUIP_QWAVE_NOMAD = new Guid(0x80c4a72b, 0x2816, 0x11d4, 0x8a, 0xb4, 0x00, 0x40, 0x05, 0x69, 0x8d, 0x26);
        readonly Guid ID_EQUIP_EWON_4000 = new Guid(0x80c4a762, 0x2816, 0x11d4, 0x8a, 0xb4, 0x00, 0x40, 0x05, 0x69, 0x8d, 0x26);
        readonly Guid ID_EQUIP_QUALIMETRE = new Guid(0x80c4a764, 0x2816, 0x11d4, 0x8a, 0xb4, 0x00, 0x40, 0x05, 0x69, 0x8d, 0x26);

        /// <summary>
        /// Every Guid from here to the end of the list must differ from every other field in the
        /// class, not just from its neighbours. A repeat anywhere makes the forward map's Add throw
        /// ArgumentException during population, which stops PopulateEquipmentCollection partway.
        /// </summary>
        readonly Guid ID_EQUIP_LEM_ANALYST3Q = new Guid(0xd567cb71, 0xbcc0, 0x41ee, 0x8e, 0x8c, 0x35, 0x85, 0x15, 0x53, 0xf6, 0x55);
        readonly Guid ID_EQUIP_LEM_ANALYST1Q = new Guid(0x477ecb3b, 0x917f, 0x4915, 0xaf, 0x99, 0xa6, 0xc2, 0x9a, 0xc1, 0x87, 0x64);
        readonly Guid ID_EQUIP_LEM_ANALYST2050 = new Guid(0x9878ccab, 0xa842, 0x4cac, 0x95, 0x0f, 0x6d, 0x47, 0x21, 0x5b, 0xff, 0xdf);
        readonly Guid ID_EQUIP_LEM_ANALYST2060 = new Guid(0x312471a2, 0xb586, 0x491c, 0x85, 0x5a, 0xca, 0x05, 0x45, 0x9a, 0x7e, 0x20);
        readonly Guid ID_EQUIP_LEM_MIDGET200 = new Guid(0x8449f6b9, 0x10f4, 0x40a7, 0xa1, 0xc3, 0xbe, 0x33, 0x8e, 0xb9, 0x74, 0x22);
        readonly Guid ID_EQUIP_LEM_MBX300 = new Guid(0xd4578d61, 0xdf2b, 0x4218, 0xa7, 0xb1, 0x5e, 0xf1, 0xa9, 0xbb, 0x85, 0xfa);
        readonly Guid ID_EQUIP_LEM_MBX800 = new Guid(0x1c14b57a, 0xba25, 0x47fb, 0x88, 0xfa, 0x5f, 0xe5, 0xce, 0xc9, 0x9e, 0x6a);
        readonly Guid ID_EQUIP_LEM_MBX601 = new Guid(0x1f3cda7b, 0x2ce1, 0x4030, 0xa3, 0x90, 0xe3, 0xd4, 0x9c, 0x56, 0x15, 0xd2);
        readonly Guid ID_EQUIP_LEM_MBX602 = new Guid(0x4a157756, 0x414a, 0x427b, 0x99, 0x32, 0x55, 0x76, 0x0e, 0xd5, 0xf7, 0x07);
        readonly Guid ID_EQUIP_LEM_MBX603 = new Guid(0xf7b4677b, 0xb277, 0x45b5, 0xaa, 0xae, 0x5f, 0xb3, 0x93, 0x41, 0xb3, 0x90);
        readonly Guid ID_EQUIP_LEM_MBX686 = new Guid(0x40004266, 0xa978, 0x4991, 0x9e, 0xd6, 0xc1, 0xcd, 0x73, 0x0f, 0x5b, 0xf5);
        readonly Guid ID_EQUIP_LEM_PERMA701 = new Guid(0x9b0dfd9d, 0xd4e9, 0x419d, 0xba, 0x10, 0xc1, 0xce, 0xe6, 0xcf, 0x8f, 0x93);
        readonly Guid ID_EQUIP_LEM_PERMA702 = new Guid(0x7f5d62ac, 0x9fab, 0x400f, 0xb5, 0x1a, 0xf0, 0xf3, 0x94, 0x1f, 0xb5, 0xaa);
        readonly Guid ID_EQUIP_LEM_PERMA705 = new Guid(0xd85fea9c, 0x14d5, 0x45eb, 0x83, 0x1f, 0xe0, 0x39, 0x73, 0x09, 0x2b, 0xd8);
        readonly Guid ID_EQUIP_LEM_PERMA706 = new Guid(0x16d6bbfc, 0x0b5a, 0x4cf0, 0x81, 0xcf, 0x48, 0xa3, 0x10, 0x5e, 0xff, 0x4f);
        readonly Guid ID_EQUIP_LEM_QWAVEMICRO = new Guid(0xe0380e52, 0xc205, 0x43a0, 0x9f, 0xf4, 0x76, 0xfb, 0xd6, 0x76, 0x5f, 0x37);
        readonly Guid ID_EQUIP_LEM_QWAVENOMAD = new Guid(0x165f145d, 0x90c3, 0x4591, 0x95, 0x9a, 0x33, 0xb1, 0x01, 0xd4, 0xbf, 0x8b);
        readonly Guid ID_EQUIP_LEM_QWAVELIGHT = new Guid(0x5198ceb9, 0x4b4e, 0x439c, 0xa1, 0xc0, 0x21, 0x8c, 0x96, 0x3d, 0x6a, 0x9c);
        readonly Guid ID_EQUIP_LEM_QWAVETWIN = new Guid(0x67a42a2d, 0xb831, 0x4222, 0x80, 0x5e, 0xd5, 0xfd, 0xeb, 0xdd, 0x3a, 0x46);
        readonly Guid ID_EQUIP_LEM_QWAVEPOWER_DISTRIBUTION = new Guid(0x2401bf48, 0x9db2, 0x46ec, 0xac, 0xde, 0x5d, 0xed, 0xde, 0x25, 0xe5, 0x4e);
        readonly Guid ID_EQUIP_LEM_QWAVEPREMIUM = new Guid(0x6b609a29, 0x4a64, 0x4d1c, 0xa6, 0xe3, 0xca, 0xef, 0x94, 0xfa, 0x56, 0xa0);
        readonly Guid ID_EQUIP_LEM_QWAVEPOWER_TRANSPORT = new Guid(0xd4422eeb, 0xb1cd, 0x4ba9, 0xa7, 0xc8, 0x5d, 0x14, 0x1d, 0xf4, 0x05, 0x18);
        readonly Guid ID_EQUIP_LEM_TOPASLT = new Guid(0x9c46483a, 0x541e, 0x4d66, 0x9c, 0x10, 0xf9, 0x43, 0xab, 0xfc, 0x34, 0x8a);
        readonly Guid ID_EQUIP_LEM_TOPAS1000 = new Guid(0x459b8614, 0x6724, 0x48fb, 0xb5, 0xd4, 0xf1, 0x49, 0xed, 0x0c, 0x62, 0xf5);
        readonly Guid ID_EQUIP_LEM_TOPAS1019 = new Guid(0x7b11408b, 0x9d2c, 0x407c, 0x84, 0xa5, 0x89, 0x44, 0x02, 0x18, 0xdc, 0xf8);
        readonly Guid ID_EQUIP_LEM_TOPAS1020 = new Guid(0xd1def77d, 0x990f, 0x484e, 0xa1, 0x66, 0xf7, 0x92, 0x11, 0x70, 0xa6, 0x4b);
        readonly Guid ID_EQUIP_LEM_TOPAS1040 = new Guid(0xd3cc1de2, 0x6e6b, 0x4b6e, 0xad, 0x90, 0x10, 0xd6, 0x58, 0x5f, 0x8f, 0xa2);
        readonly Guid ID_EQUIP_LEM_BEN5000 = new Guid(0xa70e32b1, 0x2f1a, 0x4543, 0xa6, 0x84, 0x78, 0xa4, 0xb5, 0xbe, 0x34, 0xbb);
        readonly Guid ID_EQUIP_LEM_BEN6000 = new Guid(0x05a4c1b5, 0x6681, 0x47e6, 0x9f, 0x64, 0x8d, 0xa1, 0x25, 0xdb, 0xec, 0x32);
        readonly Guid ID_EQUIP_LEM_EWAVE = new Guid(0xe46981d5, 0x708d, 0x4822, 0x97, 0xaa, 0xfd, 0xb6, 0xf7, 0x3b, 0x3a, 0xf2);
        readonly Guid ID_EQUIP_LEM_EWON4000 = new Guid(0xd4c0895c, 0xfd48, 0x4981, 0x99, 0x7c, 0x9e, 0x70, 0xd8, 0x0e, 0xfb, 0x06);
        readonly Guid ID_EQUIP_WPT_5510 = new Guid(0x752871de, 0x0583, 0x4d44, 0xa9, 0xae, 0xc5, 0xfa, 0xdc, 0x01, 0x44, 0xac);
        readonly Guid ID_EQUIP_WPT_5520 = new Guid(0x0b72d289, 0x7645, 0x40b8, 0x94, 0x6e, 0xc3, 0xce, 0x4f, 0x1b, 0xcd, 0x37);
        readonly Guid ID_EQUIP_WPT_5530T = new Guid(0x8f88ea9e, 0x1007, 0x4569, 0xab, 0x47, 0x75, 0x6f, 0x29, 0x2a, 0x23, 0xed);
        readonly Guid ID_EQUIP_WPT_5560 = new Guid(0x5fd9c0ff, 0x4432, 0x41b5, 0x9a, 0x9e, 0x9a, 0x32, 0xba, 0x2c, 0xf0, 0x05);
        readonly Guid ID_EQUIP_WPT_5590 = new Guid(0x2861d5ca, 0x23ac, 0x4a51, 0xa5, 0xa0, 0x49, 0x8d, 0xa6, 0x1d, 0x26, 0xdd);
        readonly Guid ID_EQUIP_ETK_NODECENTER = new Guid(0xc52e8460, 0x58b4, 0x4f1a, 0x84, 0x69, 0x69, 0xca, 0x3f, 0xef, 0x9f, 0xf1);
        readonly Guid ID_EQUIP_WPT_DRANVIEW = new Guid(0x08d97aa1, 0x1719, 0x11d6, 0xa4, 0xb3, 0x44, 0x45, 0x53, 0x54, 0x00, 0x00);
        readonly Guid ID_EQUIP_ADVANTECH_ADAM5017 = new Guid(0x2f46263c, 0x92ac, 0x4717, 0x8a, 0x08, 0xa6, 0x17, 0x7d, 0xf3, 0xf6, 0x11);
        readonly Guid ID_EQUIP_ADVANTECH_ADAM5018 = new Guid(0xcc2d3247, 0xfe65, 0x4db6, 0x82, 0x06, 0x50, 0x0a, 0x23, 0x15, 0x1b, 0xb2);
        readonly Guid ID_EQUIP_ADVANTECH_ADAM5080 = new Guid(0x6c37b63c, 0xe770, 0x4b85, 0xbd, 0x32, 0x47, 0x39, 0xd6, 0xeb, 0x98, 0x46);
        readonly Guid ID_EQUIP_ADVANTECH_ADAM5052 = new Guid(0xe9261dfe, 0x3d44, 0x47e3, 0xac, 0x36, 0x3b, 0x09, 0x7f, 0xaa, 0x8c, 0xda);
        readonly Guid ID_EQUIP_ADVANTECH_ADAM4050 = new Guid(0x9212066d, 0xea65, 0x477e, 0xbf, 0x95, 0xe4, 0xa0, 0x06, 0x6d, 0x25, 0xce);
        readonly Guid ID_EQUIP_ADVANTECH_ADAM4053 = new Guid(0xdc29b83f, 0xbebe, 0x4cf3, 0xb3, 0xfb, 0x00, 0xdc, 0x63, 0x62, 0x6d, 0xd9);
        readonly Guid ID_EQUIP_ADVANTECH_ADAM4080 = new Guid(0x64fc42c6, 0x3c90, 0x4633, 0x99, 0xdf, 0x2c, 0x60, 0x58, 0x21, 0x4b, 0x72);
        readonly Guid ID_EQUIP_ADVANTECH_ADAM5050 = new Guid(0xc950a2e3, 0x7a35, 0x440c, 0x86, 0x60, 0x63, 0xf6, 0x11, 0x97, 0x25, 0x19);
        readonly Guid ID_EQUIP_ADVANTECH_ADAM5051 = new Guid(0xc8f92334, 0xa69b, 0x4856, 0xb2, 0x53, 0xec, 0x24, 0x71, 0xd1, 0x37, 0xd6);

        /// <summary>
        /// A field on its own is inert. To become findable it needs a matching Add in both
        /// PopulateEquipmentGuidCollection and PopulateEquipmentTagCollection; with only one, the
        /// lookup works in one direction and fails in the other.
        /// </summary>
        readonly Guid ID_EQUIP_TELBETEC_BK550 = new Guid(0xf4380a60, 0x6f1d, 0x11d6, 0x9c, 0xb3, 0x00, 0x20, 0xe0, 0x10, 0x45, 0x3b);

        /// <summary>
        /// This is a real, non-empty Guid that is stored in both maps like any other. After
        /// population, GetEquipmentGuid(EquipmentTag.ID_EQUIP_NONE) returns this value instead of
        /// throwing. GetEquipmentTag gives ID_EQUIP_NONE both for this Guid and for any unknown
        /// Guid, so callers who need to tell those two cases apart must use IsContainsGuid.
        /// </summary>
        readonly Guid ID_EQUIP_NONE = new Guid(0xa169b672, 0x6a75, 0x4189, 0xa7, 0x8e, 0x74, 0x9f, 0xf9, 0x85, 0x4e, 0x0f);

        /// <summary>
        /// Call this exactly once per instance, after construction and before any lookup. A second
        /// call throws ArgumentException from the very first Dictionary.Add, because that key is
        /// already present; since nothing was added before the throw, both maps keep their earlier
        /// contents. Dictionary allows concurrent reads only while nothing modifies it, so finish
        /// population before the instance is shared between threads.
        /// </summary>
        public void PopulateEquipmentCollection()
        {
            // Fills the forward map first. If an Add in it throws, the exception leaves this
            // method before the next line runs, so the reverse map stays empty while the forward
            // map keeps the entries added up to the failing call.
            PopulateEquipmentGuidCollection();
            // Fills the reverse map from the same fields and tags. GetEquipmentGuid reads only
            // this map and GetEquipmentTag reads only the other, so the two directions stay
            // consistent only because both methods list the same pairs.
            PopulateEquipmentTagCollection();
        }
        /// <summary>
        /// Reads only the forward map. It returns true for the Guid stored under ID_EQUIP_NONE and
        /// false for a Guid that was never stored. GetEquipmentTag returns ID_EQUIP_NONE in both of
        /// those cases, so this method is the only one here that can tell them apart.
        /// </summary>
        public bool IsContainsGuid(Guid guid)
        {
            // One hash lookup. Guid is a struct and cannot be null, so no Guid argument can make
            // this call throw; before population it simply returns false.
            return EquipmentGuidCollection.ContainsKey(guid);
        }
        /// <summary>
        /// Strict reverse lookup: it returns the single Guid stored for the tag or throws, and
        /// never falls back to a default. Example: after population,
        /// GetEquipmentGuid(EquipmentTag.ID_EQUIP_NONE) returns the ID_EQUIP_NONE field's Guid,
        /// while a tag with no Add in PopulateEquipmentTagCollection, or any tag before population,
        /// raises PQDIFException.
        /// </summary>
        public Guid GetEquipmentGuid(EquipmentTag Tag)
        {
            // Checking first lets a missing tag surface as PQDIFException carrying the tag's
            // ToString() text, instead of the KeyNotFoundException that the indexer below would
            // raise for an absent key.
            if (!EquipmentTagCollection.ContainsKey(Tag))
                throw new PQDIFException("Collection not contains the requested Equipment tag (" + Tag.ToString() + ")");

            // The second lookup on the same key. It finds the entry the check above just
            // confirmed, provided no populate call runs on this instance at the same time.
            return EquipmentTagCollection[Tag];
        }
        /// <summary>
        /// Lenient forward lookup: it returns the stored tag, or ID_EQUIP_NONE when the Guid has no
        /// entry. It never throws, so callers cannot learn from the result alone whether the Guid
        /// was known.
        /// </summary>
        public EquipmentTag GetEquipmentTag(Guid guid)
        {
            // Covers every Guid before population as well as any Guid that no Add call in
            // PopulateEquipmentGuidCollection stores; both get the same ID_EQUIP_NONE fallback.
            if (!EquipmentGuidCollection.ContainsKey(guid))
                return EquipmentTag.ID_EQUIP_NONE;

            // Reached only for a stored Guid. It returns exactly the tag that
            // PopulateEquipmentGuidCollection paired with it, which is ID_EQUIP_NONE only for the
            // ID_EQUIP_NONE field's own Guid.
            return EquipmentGuidCollection[guid];
        }

        /// <summary>
        /// Forward map from Guid to tag. readonly stops the reference from being replaced outside
        /// the constructor, but the contents stay mutable, which is what lets the populate methods
        /// add entries after construction. After a full population it holds 108 entries.
        /// </summary>
        readonly Dictionary<Guid, EquipmentTag> EquipmentGuidCollection;
        /// <summary>
        /// Reverse map from tag to Guid. It is filled only by PopulateEquipmentTagCollection and
        /// read only by GetEquipmentGuid, and after a full population it also holds 108 entries.
        /// </summary>
        readonly Dictionary<EquipmentTag, Guid> EquipmentTagCollection;
        /// <summary>
        /// Makes 108 Add calls, one per Guid field. Dictionary.Add throws on a key already present,
        /// so both a repeated Guid value and a repeat call of this method stop at the first clash
        /// and leave the map partly filled.
        /// </summary>
        void PopulateEquipmentGuidCollection()
        {
            // Each line pairs a field with the tag of the same name. That pairing exists only in
            // these lines; a field paired with a differently named tag would still compile and
            // would simply return that tag.
            EquipmentGuidCollection.Add(ID_EQUIP_WPT_5530, EquipmentTag.ID_EQUIP_WPT_5530);
            EquipmentGuidCollection.Add(ID_EQUIP_WPT_5540, EquipmentTag.ID_EQUIP_WPT_5540);
            EquipmentGuidCollection.Add(ID_EQUIP_BMI_3100, EquipmentTag.ID_EQUIP_BMI_3100);
            EquipmentGuidCollection.Add(ID_EQUIP_BMI_7100, EquipmentTag.ID_EQUIP_BMI_7100);
            EquipmentGuidCollection.Add(ID_EQUIP_BMI_8010, EquipmentTag.ID_EQUIP_BMI_8010);
            EquipmentGuidCollection.Add(ID_EQUIP_BMI_8020, EquipmentTag.ID_EQUIP_BMI_8020);
            EquipmentGuidCollection.Add(ID_EQUIP_BMI_9010, EquipmentTag.ID_EQUIP_BMI_9010);
            EquipmentGuidCollection.Add(ID_EQUIP_COOPER_VHARM, EquipmentTag.ID_EQUIP_COOPER_VHARM);
            EquipmentGuidCollection.Add(ID_EQUIP_COOPER_VFLICKER, EquipmentTag.ID_EQUIP_COOPER_VFLICKER);
            EquipmentGuidCollection.Add(ID_EQUIP_DCG_EMTP, EquipmentTag.ID_EQUIP_DCG_EMTP);
            EquipmentGuidCollection.Add(ID_EQUIP_DRANETZ_656, EquipmentTag.ID_EQUIP_DRANETZ_656);
            EquipmentGuidCollection.Add(ID_EQUIP_DRANETZ_658, EquipmentTag.ID_EQUIP_DRANETZ_658);
            EquipmentGuidCollection.Add(ID_EQUIP_ETK_TESTPROGRAM, EquipmentTag.ID_EQUIP_ETK_TESTPROGRAM);
            EquipmentGuidCollection.Add(ID_EQUIP_DRANETZ_8000, EquipmentTag.ID_EQUIP_DRANETZ_8000);
            EquipmentGuidCollection.Add(ID_EQUIP_ETK_PQDIFEDITOR, EquipmentTag.ID_EQUIP_ETK_PQDIFEDITOR);
            EquipmentGuidCollection.Add(ID_EQUIP_ETK_PASS, EquipmentTag.ID_EQUIP_ETK_PASS);
            EquipmentGuidCollection.Add(ID_EQUIP_ETK_SUPERHARM, EquipmentTag.ID_EQUIP_ETK_SUPERHARM);
            EquipmentGuidCollection.Add(ID_EQUIP_ETK_SUPERTRAN, EquipmentTag.ID_EQUIP_ETK_SUPERTRAN);
            EquipmentGuidCollection.Add(ID_EQUIP_ETK_TOP, EquipmentTag.ID_EQUIP_ETK_TOP);
            EquipmentGuidCollection.Add(ID_EQUIP_ETK_PQVIEW, EquipmentTag.ID_EQUIP_ETK_PQVIEW);
            EquipmentGuidCollection.Add(ID_EQUIP_ETK_HARMONI, EquipmentTag.ID_EQUIP_ETK_HARMONI);
            EquipmentGuidCollection.Add(ID_EQUIP_FLUKE_CUR, EquipmentTag.ID_EQUIP_FLUKE_CUR);
            // The order of these calls has no effect on lookup results. It only decides which call
            // throws first if a key repeats, and how many entries are already stored at that
            // point.
            EquipmentGuidCollection.Add(ID_EQUIP_IEEE_COMTRADE, EquipmentTag.ID_EQUIP_IEEE_COMTRADE);
            EquipmentGuidCollection.Add(ID_EQUIP_FLUKE_F41, EquipmentTag.ID_EQUIP_FLUKE_F41);
            EquipmentGuidCollection.Add(ID_EQUIP_PUBLIC_ATP, EquipmentTag.ID_EQUIP_PUBLIC_ATP);
            EquipmentGuidCollection.Add(ID_EQUIP_METROSONIC_M1, EquipmentTag.ID_EQUIP_METROSONIC_M1);
            EquipmentGuidCollection.Add(ID_EQUIP_SQD_SMS, EquipmentTag.ID_EQUIP_SQD_SMS);
            EquipmentGuidCollection.Add(ID_EQUIP_TELOG_M1, EquipmentTag.ID_EQUIP_TELOG_M1);
            EquipmentGuidCollection.Add(ID_EQUIP_PML_3710, EquipmentTag.ID_EQUIP_PML_3710);
            EquipmentGuidCollection.Add(ID_EQUIP_PML_3720, EquipmentTag.ID_EQUIP_PML_3720);
            EquipmentGuidCollection.Add(ID_EQUIP_PML_3800, EquipmentTag.ID_EQUIP_PML_3800);
            EquipmentGuidCollection.Add(ID_EQUIP_PML_7300, EquipmentTag.ID_EQUIP_PML_7300);
            EquipmentGuidCollection.Add(ID_EQUIP_PML_7700, EquipmentTag.ID_EQUIP_PML_7700);
            EquipmentGuidCollection.Add(ID_EQUIP_PML_VIP, EquipmentTag.ID_EQUIP_PML_VIP);
            EquipmentGuidCollection.Add(ID_EQUIP_PML_LOGSERVER, EquipmentTag.ID_EQUIP_PML_LOGSERVER);
            EquipmentGuidCollection.Add(ID_EQUIP_PMI_SCANNER, EquipmentTag.ID_EQUIP_PMI_SCANNER);
            EquipmentGuidCollection.Add(ID_EQUIP_METONE_ELT15, EquipmentTag.ID_EQUIP_METONE_ELT15);
            EquipmentGuidCollection.Add(ID_EQUIP_ADVANTECH_ADAM4017, EquipmentTag.ID_EQUIP_ADVANTECH_ADAM4017);
            EquipmentGuidCollection.Add(ID_EQUIP_ETK_DSS, EquipmentTag.ID_EQUIP_ETK_DSS);
            EquipmentGuidCollection.Add(ID_EQUIP_ADVANTECH_ADAM4018, EquipmentTag.ID_EQUIP_ADVANTECH_ADAM4018);
            EquipmentGuidCollection.Add(ID_EQUIP_ADVANTECH_ADAM4018M, EquipmentTag.ID_EQUIP_ADVANTECH_ADAM4018M);
            EquipmentGuidCollection.Add(ID_EQUIP_ADVANTECH_ADAM4052, EquipmentTag.ID_EQUIP_ADVANTECH_ADAM4052);
            EquipmentGuidCollection.Add(ID_EQUIP_BMI_8800, EquipmentTag.ID_EQUIP_BMI_8800);
            EquipmentGuidCollection.Add(ID_EQUIP_TRINERGI_PQM, EquipmentTag.ID_EQUIP_TRINERGI_PQM);
            EquipmentGuidCollection.Add(ID_EQUIP_MEDCAL, EquipmentTag.ID_EQUIP_MEDCAL);
            EquipmentGuidCollection.Add(ID_EQUIP_GE_KV, EquipmentTag.ID_EQUIP_GE_KV);
            EquipmentGuidCollection.Add(ID_EQUIP_GE_KV2, EquipmentTag.ID_EQUIP_GE_KV2);
            EquipmentGuidCollection.Add(ID_EQUIP_ACUMENTRICS_CONTROL, EquipmentTag.ID_EQUIP_ACUMENTRICS_CONTROL);
            EquipmentGuidCollection.Add(ID_EQUIP_ETK_TEXTPQDIF, EquipmentTag.ID_EQUIP_ETK_TEXTPQDIF);
            EquipmentGuidCollection.Add(ID_EQUIP_ETK_PQWEB, EquipmentTag.ID_EQUIP_ETK_PQWEB);
            EquipmentGuidCollection.Add(ID_EQUIP_QWAVE_POWER_DISTRIBUTION, EquipmentTag.ID_EQUIP_QWAVE_POWER_DISTRIBUTION);
            EquipmentGuidCollection.Add(ID_EQUIP_QWAVE_POWER_TRANSMISSION, EquipmentTag.ID_EQUIP_QWAVE_POWER_TRANSMISSION);
            EquipmentGuidCollection.Add(ID_EQUIP_QWAVE_MICRO, EquipmentTag.ID_EQUIP_QWAVE_MICRO);
            EquipmentGuidCollection.Add(ID_EQUIP_QWAVE_TWIN, EquipmentTag.ID_EQUIP_QWAVE_TWIN);
            EquipmentGuidCollection.Add(ID_EQUIP_QWAVE_PREMIUM, EquipmentTag.ID_EQUIP_QWAVE_PREMIUM);
            EquipmentGuidCollection.Add(ID_EQUIP_QWAVE_LIGHT, EquipmentTag.ID_EQUIP_QWAVE_LIGHT);
            EquipmentGuidCollection.Add(ID_EQUIP_QWAVE_NOMAD, EquipmentTag.ID_EQUIP_QWAVE_NOMAD);
            EquipmentGuidCollection.Add(ID_EQUIP_EWON_4000, EquipmentTag.ID_EQUIP_EWON_4000);
            EquipmentGuidCollection.Add(ID_EQUIP_QUALIMETRE, EquipmentTag.ID_EQUIP_QUALIMETRE);
            // A tag whose name looks like an earlier one is still a separate key with its own
            // Guid. Both entries resolve on their own, and neither replaces the other.
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_ANALYST3Q, EquipmentTag.ID_EQUIP_LEM_ANALYST3Q);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_ANALYST1Q, EquipmentTag.ID_EQUIP_LEM_ANALYST1Q);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_ANALYST2050, EquipmentTag.ID_EQUIP_LEM_ANALYST2050);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_ANALYST2060, EquipmentTag.ID_EQUIP_LEM_ANALYST2060);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_MIDGET200, EquipmentTag.ID_EQUIP_LEM_MIDGET200);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_MBX300, EquipmentTag.ID_EQUIP_LEM_MBX300);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_MBX800, EquipmentTag.ID_EQUIP_LEM_MBX800);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_MBX601, EquipmentTag.ID_EQUIP_LEM_MBX601);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_MBX602, EquipmentTag.ID_EQUIP_LEM_MBX602);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_MBX603, EquipmentTag.ID_EQUIP_LEM_MBX603);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_MBX686, EquipmentTag.ID_EQUIP_LEM_MBX686);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_PERMA701, EquipmentTag.ID_EQUIP_LEM_PERMA701);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_PERMA702, EquipmentTag.ID_EQUIP_LEM_PERMA702);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_PERMA705, EquipmentTag.ID_EQUIP_LEM_PERMA705);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_PERMA706, EquipmentTag.ID_EQUIP_LEM_PERMA706);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_QWAVEMICRO, EquipmentTag.ID_EQUIP_LEM_QWAVEMICRO);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_QWAVENOMAD, EquipmentTag.ID_EQUIP_LEM_QWAVENOMAD);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_QWAVELIGHT, EquipmentTag.ID_EQUIP_LEM_QWAVELIGHT);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_QWAVETWIN, EquipmentTag.ID_EQUIP_LEM_QWAVETWIN);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_QWAVEPOWER_DISTRIBUTION, EquipmentTag.ID_EQUIP_LEM_QWAVEPOWER_DISTRIBUTION);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_QWAVEPREMIUM, EquipmentTag.ID_EQUIP_LEM_QWAVEPREMIUM);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_QWAVEPOWER_TRANSPORT, EquipmentTag.ID_EQUIP_LEM_QWAVEPOWER_TRANSPORT);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_TOPASLT, EquipmentTag.ID_EQUIP_LEM_TOPASLT);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_TOPAS1000, EquipmentTag.ID_EQUIP_LEM_TOPAS1000);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_TOPAS1019, EquipmentTag.ID_EQUIP_LEM_TOPAS1019);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_TOPAS1020, EquipmentTag.ID_EQUIP_LEM_TOPAS1020);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_TOPAS1040, EquipmentTag.ID_EQUIP_LEM_TOPAS1040);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_BEN5000, EquipmentTag.ID_EQUIP_LEM_BEN5000);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_BEN6000, EquipmentTag.ID_EQUIP_LEM_BEN6000);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_EWAVE, EquipmentTag.ID_EQUIP_LEM_EWAVE);
            EquipmentGuidCollection.Add(ID_EQUIP_LEM_EWON4000, EquipmentTag.ID_EQUIP_LEM_EWON4000);
            // To register one more identifier, declare a Guid field, then add one line here and
            // one at the matching place in PopulateEquipmentTagCollection. Adding only this line
            // makes GetEquipmentTag find it while GetEquipmentGuid throws for its tag.
            EquipmentGuidCollection.Add(ID_EQUIP_WPT_5510, EquipmentTag.ID_EQUIP_WPT_5510);
            EquipmentGuidCollection.Add(ID_EQUIP_WPT_5520, EquipmentTag.ID_EQUIP_WPT_5520);
            EquipmentGuidCollection.Add(ID_EQUIP_WPT_5530T, EquipmentTag.ID_EQUIP_WPT_5530T);
            EquipmentGuidCollection.Add(ID_EQUIP_WPT_5560, EquipmentTag.ID_EQUIP_WPT_5560);
            EquipmentGuidCollection.Add(ID_EQUIP_WPT_5590, EquipmentTag.ID_EQUIP_WPT_5590);
            EquipmentGuidCollection.Add(ID_EQUIP_ETK_NODECENTER, EquipmentTag.ID_EQUIP_ETK_NODECENTER);
            EquipmentGuidCollection.Add(ID_EQUIP_WPT_DRANVIEW, EquipmentTag.ID_EQUIP_WPT_DRANVIEW);
            EquipmentGuidCollection.Add(ID_EQUIP_ADVANTECH_ADAM5017, EquipmentTag.ID_EQUIP_ADVANTECH_ADAM5017);
            EquipmentGuidCollection.Add(ID_EQUIP_ADVANTECH_ADAM5018, EquipmentTag.ID_EQUIP_ADVANTECH_ADAM5018);
            EquipmentGuidCollection.Add(ID_EQUIP_ADVANTECH_ADAM5080, EquipmentTag.ID_EQUIP_ADVANTECH_ADAM5080);
            EquipmentGuidCollection.Add(ID_EQUIP_ADVANTECH_ADAM5052, EquipmentTag.ID_EQUIP_ADVANTECH_ADAM5052);
            EquipmentGuidCollection.Add(ID_EQUIP_ADVANTECH_ADAM4050, EquipmentTag.ID_EQUIP_ADVANTECH_ADAM4050);
            EquipmentGuidCollection.Add(ID_EQUIP_ADVANTECH_ADAM4053, EquipmentTag.ID_EQUIP_ADVANTECH_ADAM4053);
            EquipmentGuidCollection.Add(ID_EQUIP_ADVANTECH_ADAM4080, EquipmentTag.ID_EQUIP_ADVANTECH_ADAM4080);
            EquipmentGuidCollection.Add(ID_EQUIP_ADVANTECH_ADAM5050, EquipmentTag.ID_EQUIP_ADVANTECH_ADAM5050);
            EquipmentGuidCollection.Add(ID_EQUIP_ADVANTECH_ADAM5051, EquipmentTag.ID_EQUIP_ADVANTECH_ADAM5051);
            EquipmentGuidCollection.Add(ID_EQUIP_TELBETEC_BK550, EquipmentTag.ID_EQUIP_TELBETEC_BK550);
            // The last of the 108 entries. The fallback tag is stored here under its own Guid, so
            // after this line the forward map can return ID_EQUIP_NONE for a match as well as for
            // a miss.
            EquipmentGuidCollection.Add(ID_EQUIP_NONE, EquipmentTag.ID_EQUIP_NONE);
        }
        /// <summary>
        /// Mirrors PopulateEquipmentGuidCollection with 108 Add calls whose arguments are swapped.
        /// Each line here sits at the same place in the list as its counterpart there, which keeps
        /// the two directions inverse to each other.
        /// </summary>
        void PopulateEquipmentTagCollection()
        {
            // Here the tag is the key, so a tag repeated anywhere in this list makes Add throw.
            // That guarantees each tag maps to one Guid, and GetEquipmentGuid never has to choose
            // between two.
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_WPT_5530, ID_EQUIP_WPT_5530);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_WPT_5540, ID_EQUIP_WPT_5540);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_BMI_3100, ID_EQUIP_BMI_3100);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_BMI_7100, ID_EQUIP_BMI_7100);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_BMI_8010, ID_EQUIP_BMI_8010);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_BMI_8020, ID_EQUIP_BMI_8020);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_BMI_9010, ID_EQUIP_BMI_9010);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_COOPER_VHARM, ID_EQUIP_COOPER_VHARM);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_COOPER_VFLICKER, ID_EQUIP_COOPER_VFLICKER);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_DCG_EMTP, ID_EQUIP_DCG_EMTP);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_DRANETZ_656, ID_EQUIP_DRANETZ_656);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_DRANETZ_658, ID_EQUIP_DRANETZ_658);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ETK_TESTPROGRAM, ID_EQUIP_ETK_TESTPROGRAM);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_DRANETZ_8000, ID_EQUIP_DRANETZ_8000);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ETK_PQDIFEDITOR, ID_EQUIP_ETK_PQDIFEDITOR);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ETK_PASS, ID_EQUIP_ETK_PASS);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ETK_SUPERHARM, ID_EQUIP_ETK_SUPERHARM);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ETK_SUPERTRAN, ID_EQUIP_ETK_SUPERTRAN);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ETK_TOP, ID_EQUIP_ETK_TOP);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ETK_PQVIEW, ID_EQUIP_ETK_PQVIEW);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ETK_HARMONI, ID_EQUIP_ETK_HARMONI);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_FLUKE_CUR, ID_EQUIP_FLUKE_CUR);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_IEEE_COMTRADE, ID_EQUIP_IEEE_COMTRADE);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_FLUKE_F41, ID_EQUIP_FLUKE_F41);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_PUBLIC_ATP, ID_EQUIP_PUBLIC_ATP);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_METROSONIC_M1, ID_EQUIP_METROSONIC_M1);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_SQD_SMS, ID_EQUIP_SQD_SMS);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_TELOG_M1, ID_EQUIP_TELOG_M1);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_PML_3710, ID_EQUIP_PML_3710);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_PML_3720, ID_EQUIP_PML_3720);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_PML_3800, ID_EQUIP_PML_3800);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_PML_7300, ID_EQUIP_PML_7300);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_PML_7700, ID_EQUIP_PML_7700);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_PML_VIP, ID_EQUIP_PML_VIP);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_PML_LOGSERVER, ID_EQUIP_PML_LOGSERVER);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_PMI_SCANNER, ID_EQUIP_PMI_SCANNER);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_METONE_ELT15, ID_EQUIP_METONE_ELT15);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ADVANTECH_ADAM4017, ID_EQUIP_ADVANTECH_ADAM4017);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ETK_DSS, ID_EQUIP_ETK_DSS);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ADVANTECH_ADAM4018, ID_EQUIP_ADVANTECH_ADAM4018);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ADVANTECH_ADAM4018M, ID_EQUIP_ADVANTECH_ADAM4018M);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ADVANTECH_ADAM4052, ID_EQUIP_ADVANTECH_ADAM4052);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_BMI_8800, ID_EQUIP_BMI_8800);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_TRINERGI_PQM, ID_EQUIP_TRINERGI_PQM);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_MEDCAL, ID_EQUIP_MEDCAL);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_GE_KV, ID_EQUIP_GE_KV);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_GE_KV2, ID_EQUIP_GE_KV2);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ACUMENTRICS_CONTROL, ID_EQUIP_ACUMENTRICS_CONTROL);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ETK_TEXTPQDIF, ID_EQUIP_ETK_TEXTPQDIF);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ETK_PQWEB, ID_EQUIP_ETK_PQWEB);
            // A pair present in the other list but dropped from this one would leave
            // GetEquipmentTag returning that tag while GetEquipmentGuid throws PQDIFException for
            // it, so the two lists should change together.
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_QWAVE_POWER_DISTRIBUTION, ID_EQUIP_QWAVE_POWER_DISTRIBUTION);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_QWAVE_POWER_TRANSMISSION, ID_EQUIP_QWAVE_POWER_TRANSMISSION);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_QWAVE_MICRO, ID_EQUIP_QWAVE_MICRO);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_QWAVE_TWIN, ID_EQUIP_QWAVE_TWIN);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_QWAVE_PREMIUM, ID_EQUIP_QWAVE_PREMIUM);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_QWAVE_LIGHT, ID_EQUIP_QWAVE_LIGHT);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_QWAVE_NOMAD, ID_EQUIP_QWAVE_NOMAD);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_EWON_4000, ID_EQUIP_EWON_4000);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_QUALIMETRE, ID_EQUIP_QUALIMETRE);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_ANALYST3Q, ID_EQUIP_LEM_ANALYST3Q);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_ANALYST1Q, ID_EQUIP_LEM_ANALYST1Q);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_ANALYST2050, ID_EQUIP_LEM_ANALYST2050);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_ANALYST2060, ID_EQUIP_LEM_ANALYST2060);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_MIDGET200, ID_EQUIP_LEM_MIDGET200);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_MBX300, ID_EQUIP_LEM_MBX300);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_MBX800, ID_EQUIP_LEM_MBX800);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_MBX601, ID_EQUIP_LEM_MBX601);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_MBX602, ID_EQUIP_LEM_MBX602);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_MBX603, ID_EQUIP_LEM_MBX603);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_MBX686, ID_EQUIP_LEM_MBX686);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_PERMA701, ID_EQUIP_LEM_PERMA701);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_PERMA702, ID_EQUIP_LEM_PERMA702);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_PERMA705, ID_EQUIP_LEM_PERMA705);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_PERMA706, ID_EQUIP_LEM_PERMA706);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_QWAVEMICRO, ID_EQUIP_LEM_QWAVEMICRO);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_QWAVENOMAD, ID_EQUIP_LEM_QWAVENOMAD);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_QWAVELIGHT, ID_EQUIP_LEM_QWAVELIGHT);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_QWAVETWIN, ID_EQUIP_LEM_QWAVETWIN);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_QWAVEPOWER_DISTRIBUTION, ID_EQUIP_LEM_QWAVEPOWER_DISTRIBUTION);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_QWAVEPREMIUM, ID_EQUIP_LEM_QWAVEPREMIUM);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_QWAVEPOWER_TRANSPORT, ID_EQUIP_LEM_QWAVEPOWER_TRANSPORT);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_TOPASLT, ID_EQUIP_LEM_TOPASLT);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_TOPAS1000, ID_EQUIP_LEM_TOPAS1000);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_TOPAS1019, ID_EQUIP_LEM_TOPAS1019);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_TOPAS1020, ID_EQUIP_LEM_TOPAS1020);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_TOPAS1040, ID_EQUIP_LEM_TOPAS1040);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_BEN5000, ID_EQUIP_LEM_BEN5000);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_BEN6000, ID_EQUIP_LEM_BEN6000);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_EWAVE, ID_EQUIP_LEM_EWAVE);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_LEM_EWON4000, ID_EQUIP_LEM_EWON4000);
            // As in the forward list, position has no effect on lookups here. Keeping the same
            // order as PopulateEquipmentGuidCollection only makes it easy to check line by line
            // that both lists hold the same pairs.
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_WPT_5510, ID_EQUIP_WPT_5510);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_WPT_5520, ID_EQUIP_WPT_5520);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_WPT_5530T, ID_EQUIP_WPT_5530T);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_WPT_5560, ID_EQUIP_WPT_5560);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_WPT_5590, ID_EQUIP_WPT_5590);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ETK_NODECENTER, ID_EQUIP_ETK_NODECENTER);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_WPT_DRANVIEW, ID_EQUIP_WPT_DRANVIEW);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ADVANTECH_ADAM5017, ID_EQUIP_ADVANTECH_ADAM5017);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ADVANTECH_ADAM5018, ID_EQUIP_ADVANTECH_ADAM5018);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ADVANTECH_ADAM5080, ID_EQUIP_ADVANTECH_ADAM5080);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ADVANTECH_ADAM5052, ID_EQUIP_ADVANTECH_ADAM5052);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ADVANTECH_ADAM4050, ID_EQUIP_ADVANTECH_ADAM4050);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ADVANTECH_ADAM4053, ID_EQUIP_ADVANTECH_ADAM4053);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ADVANTECH_ADAM4080, ID_EQUIP_ADVANTECH_ADAM4080);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ADVANTECH_ADAM5050, ID_EQUIP_ADVANTECH_ADAM5050);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_ADVANTECH_ADAM5051, ID_EQUIP_ADVANTECH_ADAM5051);
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_TELBETEC_BK550, ID_EQUIP_TELBETEC_BK550);
            // Completes the reverse map at 108 entries. This includes ID_EQUIP_NONE, which is why
            // GetEquipmentGuid returns a Guid for the fallback tag instead of throwing.
            EquipmentTagCollection.Add(EquipmentTag.ID_EQUIP_NONE, ID_EQUIP_NONE);
        }
    }
}
