namespace FENROBEX.PQDif.Common.ID
{
    /// <summary>
    /// Equipment Tag
    /// </summary>
    public enum EquipmentTag
    {
        /// <summary>
        /// Equipment WPT 5530
        /// </summary>
        ID_EQUIP_WPT_5530 = 0,
        /// <summary>
        /// Equipment wpt 5540
        /// </summary>
        ID_EQUIP_WPT_5540 = 1,
        /// <summary>
        /// Equipment bmi 3100
        /// </summary>
        ID_EQUIP_BMI_3100 = 2,
        /// <summary>
        /// Equipment bmi 7100
        /// </summary>
        ID_EQUIP_BMI_7100 = 3,
        /// <summary>
        /// Equipment bmi 8010
        /// </summary>
        ID_EQUIP_BMI_8010 = 4,
        /// <summary>
        /// Equipment bmi 8020
        /// </summary>
        ID_EQUIP_BMI_8020 = 5,
        /// <summary>
        /// Equipment bmi 9010
        /// </summary>
        ID_EQUIP_BMI_9010 = 6,
        /// <summary>
        /// Equipment cooper vharm
        /// </summary>
        ID_EQUIP_COOPER_VHARM = 7,
        /// <summary>
        /// Equipment cooper vflicker
        /// </summary>
        ID_EQUIP_COOPER_VFLICKER = 8,
        /// <summary>
        /// Equipment eticker data source
        /// </summary>
        ID_EQUIP_DCG_EMTP = 9,
        /// <summary>
        /// Equipment Dranetz 656
        /// </summary>
        ID_EQUIP_DRANETZ_656 = 10,
        /// <summary>
        /// Equipment Dranetz 658
        /// </summary>
        ID_EQUIP_DRANETZ_658 = 11,
        /// <summary>
        /// Equipment Etock Testprogram
        /// </summary>
        ID_EQUIP_ETK_TESTPROGRAM = 12,
        /// <summary>
        /// Equipment dranetz 8000
        /// </summary>
        ID_EQUIP_DRANETZ_8000 = 13,
        /// <summary>
        /// Equipment Etk pqdif editor
        /// </summary>
        ID_EQUIP_ETK_PQDIFEDITOR = 14,
        /// <summary>
        /// Equipment etk pass
        /// </summary>
        ID_EQUIP_ETK_PASS = 15,
        /// <summary>
        /// Equipemnt etk super harm
        /// </summary>
        ID_EQUIP_ETK_SUPERHARM = 16,
        /// <summary>
        /// Equipment supertran
        /// </summary>
        ID_EQUIP_ETK_SUPERTRAN = 17,
        /// <summary>
        /// Equipment etk top
        /// </summary>
        ID_EQUIP_ETK_TOP = 18,
        /// <summary>
        /// Equipment ETK pqview
        /// </summary>
        ID_EQUIP_ETK_PQVIEW = 19,
        /// <summary>
        /// Equipment Etk Harmoni
        /// </summary>
        ID_EQUIP_ETK_HARMONI = 20,
        /// <summary>
        /// Equpment Fluke
        /// </summary>
        ID_EQUIP_FLUKE_CUR = 21,
        /// <summary>
        /// comtrade
        /// </summary>
        ID_EQUIP_IEEE_COMTRADE = 22,
        /// <summary>
        /// Equipment Flueke F41
        /// </summary>
        ID_EQUIP_FLUKE_F41 = 23,
        /// <summary>
        /// Equipment Public ATP
        /// </summary>
        ID_EQUIP_PUBLIC_ATP = 24,
        /// <summary>
        /// Equipment Metrosonic M1
        /// </summary>
        ID_EQUIP_METROSONIC_M1 = 25,
        /// <summary>
        /// Equipment SQD SMS
        /// </summary>
        ID_EQUIP_SQD_SMS = 26,
        /// <summary>
        /// Equipment telog m1
        /// </summary>
        ID_EQUIP_TELOG_M1 = 27,
        /// <summary>
        /// Equipment PML 3710
        /// </summary>
        ID_EQUIP_PML_3710 = 28,
        /// <summary>
        /// Equipment PML 3720
        /// </summary>
        ID_EQUIP_PML_3720 = 29,
        /// <summary>
        /// Equipment PML 3800
        /// </summary>
        ID_EQUIP_PML_3800 = 30,
        /// <summary>
        /// Equipment PML 7300
        /// </summary>
        ID_EQUIP_PML_7300 = 31,
        /// <summary>
        /// Euipment PML 7700
        /// </summary>
        ID_EQUIP_PML_7700 = 32,
        /// <summary>
        /// Equipment PML VIP
        /// </summary>
        ID_EQUIP_PML_VIP = 33,
        /// <summary>
        /// Equipment PML Logserver
        /// </summary>
        ID_EQUIP_PML_LOGSERVER = 34,
        /// <summary>
        /// Equipment PMI Scanner
        /// </summary>
        ID_EQUIP_PMI_SCANNER = 35,
        /// <summary>
        /// Equipment Metone Elt15
        /// </summary>
        ID_EQUIP_METONE_ELT15 = 36,
        /// <summary>
        /// Equipment Advantech Adam 4017
        /// </summary>
        ID_EQUIP_ADVANTECH_ADAM4017 = 37,
        /// <summary>
        /// ETK DSS
        /// </summary>
        ID_EQUIP_ETK_DSS = 38,
        /// <summary>
        /// Advantech Adam 4018
        /// </summary>
        ID_EQUIP_ADVANTECH_ADAM4018 = 39,
        /// <summary>
        /// Advantech Adam 4018m
        /// </summary>
        ID_EQUIP_ADVANTECH_ADAM4018M = 40,
        /// <summary>
        /// advanatech adam 4052
        /// </summary>
        ID_EQUIP_ADVANTECH_ADAM4052 = 41,
        /// <summary>
        /// BMI 8800
        /// </summary>
        ID_EQUIP_BMI_8800 = 42,
        /// <summary>
        /// Trinergi PQM
        /// </summary>
        ID_EQUIP_TRINERGI_PQM = 43,
        /// <summary>
        /// MEDCAL
        /// </summary>
        ID_EQUIP_MEDCAL = 44,
        /// <summary>
        /// GE KV
        /// </summary>
        ID_EQUIP_GE_KV = 45,
        /// <summary>
        /// GE KV2
        /// </summary>
        ID_EQUIP_GE_KV2 = 46,
        /// <summary>
        /// Acumentrics Control System
        /// </summary>
        ID_EQUIP_ACUMENTRICS_CONTROL = 47,
        /// <summary>
        /// ETK Text Program.
        /// </summary>
        ID_EQUIP_ETK_TEXTPQDIF = 48,
        /// <summary>
        /// ETK PQWEB
        /// </summary>
        ID_EQUIP_ETK_PQWEB = 49,
        /// <summary>
        /// QWave Power Distribution
        /// </summary>
        ID_EQUIP_QWAVE_POWER_DISTRIBUTION = 50,
        /// <summary>
        /// QWave Power Transmission
        /// </summary>
        ID_EQUIP_QWAVE_POWER_TRANSMISSION = 51,
        /// <summary>
        /// QWave Power Micro
        /// </summary>
        ID_EQUIP_QWAVE_MICRO = 52,
        /// <summary>
        /// QWave Twin
        /// </summary>
        ID_EQUIP_QWAVE_TWIN = 53,
        /// <summary>
        /// QWave Premium
        /// </summary>
        ID_EQUIP_QWAVE_PREMIUM = 54,
        /// <summary>
        /// QWave Light
        /// </summary>
        ID_EQUIP_QWAVE_LIGHT = 55,
        /// <summary>
        /// QWave Nomad
        /// </summary>
        ID_EQUIP_QWAVE_NOMAD = 56,
        /// <summary>
        /// eWon 4000
        /// </summary>
        ID_EQUIP_EWON_4000 = 57,
        /// <summary>
        /// Qualimetre
        /// </summary>
        ID_EQUIP_QUALIMETRE = 58,
        /// <summary>
        /// LEM Analyst 3Q
        /// </summary>
        ID_EQUIP_LEM_ANALYST3Q = 59,
        /// <summary>
        /// LEM Analyst 1Q
        /// </summary>
        ID_EQUIP_LEM_ANALYST1Q = 60,
        /// <summary>
        /// LEM Analyst 2050
        /// </summary>
        ID_EQUIP_LEM_ANALYST2050 = 61,
        /// <summary>
        /// LEM Analyst 2060
        /// </summary>
        ID_EQUIP_LEM_ANALYST2060 = 62,
        /// <summary>
        /// LEM Midget200
        /// </summary>
        ID_EQUIP_LEM_MIDGET200 = 63,
        /// <summary>
        /// LEM MBX300
        /// </summary>
        ID_EQUIP_LEM_MBX300 = 64,
        /// <summary>
        /// LEM MBX800
        /// </summary>
        ID_EQUIP_LEM_MBX800 = 65,
        /// <summary>
        /// LEM MBX601
        /// </summary>
        ID_EQUIP_LEM_MBX601 = 66,
        /// <summary>
        /// LEM MBX602
        /// </summary>
        ID_EQUIP_LEM_MBX602 = 67,
        /// <summary>
        /// LEM MBX603
        /// </summary>
        ID_EQUIP_LEM_MBX603 = 68,
        /// <summary>
        /// LEM MBX686
        /// </summary>
        ID_EQUIP_LEM_MBX686 = 69,
        /// <summary>
        /// LEM Perma701
        /// </summary>
        ID_EQUIP_LEM_PERMA701 = 70,
        /// <summary>
        /// LEM Perma702
        /// </summary>
        ID_EQUIP_LEM_PERMA702 = 71,
        /// <summary>
        /// LEM Perma705
        /// </summary>
        ID_EQUIP_LEM_PERMA705 = 72,
        /// <summary>
        /// LEM Perma706
        /// </summary>
        ID_EQUIP_LEM_PERMA706 = 73,
        /// <summary>
        /// LEM Qwave Micro
        /// </summary>
        ID_EQUIP_LEM_QWAVEMICRO = 74,
        /// <summary>
        /// LEM QWave Nomad
        /// </summary>
        ID_EQUIP_LEM_QWAVENOMAD = 75,
        /// <summary>
        /// LEM Qwave Light
        /// </summary>
        ID_EQUIP_LEM_QWAVELIGHT = 76,
        /// <summary>
        /// LEM Qwave Twin
        /// </summary>
        ID_EQUIP_LEM_QWAVETWIN = 77,
        /// <summary>
        /// LEM Qwave Power Distribution
        /// </summary>
        ID_EQUIP_LEM_QWAVEPOWER_DISTRIBUTION = 78,
        /// <summary>
        /// LEM Qwave Premium
        /// </summary>
        ID_EQUIP_LEM_QWAVEPREMIUM = 79,
        /// <summary>
        /// LEM Qwave Power Transport
        /// </summary>
        ID_EQUIP_LEM_QWAVEPOWER_TRANSPORT = 80,
        /// <summary>
        /// LEM Topas LT
        /// </summary>
        ID_EQUIP_LEM_TOPASLT = 81,
        /// <summary>
        /// LEM Topas 1000
        /// </summary>
        ID_EQUIP_LEM_TOPAS1000 = 82,
        /// <summary>
        /// LEM Topas 1019
        /// </summary>
        ID_EQUIP_LEM_TOPAS1019 = 83,
        /// <summary>
        /// LEM Topas 1020
        /// </summary>
        ID_EQUIP_LEM_TOPAS1020 = 84,
        /// <summary>
        /// LEM Topas 1040
        /// </summary>
        ID_EQUIP_LEM_TOPAS1040 = 85,
        /// <summary>
        /// LEM BEN5000
        /// </summary>
        ID_EQUIP_LEM_BEN5000 = 86,
        /// <summary>
        /// LEM BEN6000
        /// </summary>
        ID_EQUIP_LEM_BEN6000 = 87,
        /// <summary>
        /// LEM EWave
        /// </summary>
        ID_EQUIP_LEM_EWAVE = 88,
        /// <summary>
        /// LEM eWon4000
        /// </summary>
        ID_EQUIP_LEM_EWON4000 = 89,
        /// <summary>
        /// WPT 5510
        /// </summary>
        ID_EQUIP_WPT_5510 = 90,
        /// <summary>
        /// WPT 5520
        /// </summary>
        ID_EQUIP_WPT_5520 = 91,
        /// <summary>
        /// WPT-5530T
        /// </summary>
        ID_EQUIP_WPT_5530T = 92,
        /// <summary>
        /// WPT-5560
        /// </summary>
        ID_EQUIP_WPT_5560 = 93,
        /// <summary>
        /// WPT-5590
        /// </summary>
        ID_EQUIP_WPT_5590 = 94,
        /// <summary>
        /// Node Center for QWave
        /// </summary>
        ID_EQUIP_ETK_NODECENTER = 95,
        /// <summary>
        /// WPT Dran View
        /// </summary>
        ID_EQUIP_WPT_DRANVIEW = 96,
        /// <summary>
        /// ADVANTECH-ADAM-5017
        /// </summary>
        ID_EQUIP_ADVANTECH_ADAM5017 = 97,
        /// <summary>
        /// ADVANTECH-ADAM-5018
        /// </summary>
        ID_EQUIP_ADVANTECH_ADAM5018 = 98,
        /// <summary>
        /// ADVANTECH-ADAM-5080
        /// </summary>
        ID_EQUIP_ADVANTECH_ADAM5080 = 99,
        /// <summary>
        /// ADVANTECH-ADAM-5052
        /// </summary>
        ID_EQUIP_ADVANTECH_ADAM5052 = 100,
        /// <summary>
        /// ADVANTECH-ADAM-4050
        /// </summary>
        ID_EQUIP_ADVANTECH_ADAM4050 = 101,
        /// <summary>
        /// ADVANTECH-ADAM-4053
        /// </summary>
        ID_EQUIP_ADVANTECH_ADAM4053 = 102,
        /// <summary>
        /// ADVANTECH-ADAM-4080
        /// </summary>
        ID_EQUIP_ADVANTECH_ADAM4080 = 103,
        /// <summary>
        /// ADVANTECH-ADAM-5050
        /// </summary>
        ID_EQUIP_ADVANTECH_ADAM5050 = 104,
        /// <summary>
        /// ADVANTECH-ADAM-5051
        /// </summary>
        ID_EQUIP_ADVANTECH_ADAM5051 = 105,
        /// <summary>
        /// TELBETEC-BK-550
        /// </summary>
        ID_EQUIP_TELBETEC_BK550 = 106,
        /// <summary>
        /// None
        /// </summary>
        ID_EQUIP_NONE = 107
    }
}
