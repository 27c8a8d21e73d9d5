/*
 * Byte codes for license editions; only the first four members carry a localization key and label,
 * and the rest have none.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Data.License
{
    public enum FENROBEXLicenseType : byte
    {
        /// <summary>
        /// Values are implicit: Express 0, Professional 1, Enterprise 2, NotDefined 3, then Basic 4
        /// up to Student 28, so the declaration order must not change.
        /// </summary>
        [LocalizedDescription("Common_FENROBEXLicenseType_Express", "Express")]
        Express,
        [LocalizedDescription("Common_FENROBEXLicenseType_Professional", "Professional")]
        Professional,
        [LocalizedDescription("Common_FENROBEXLicenseType_Enterprise", "Enterprise")]
        Enterprise,
        [LocalizedDescription("Common_FENROBEXLicenseType_NotDefined", "NotDefined")]
        NotDefined,
        Basic,
        Personal,
        // Names the server and other parts use.
        PartialLicense,
        FullLicense,
        EnterpriseService,
        LocalMachineExpress,
        Unknown,
        LocalMachinePro,
        None,
        HistoricalAndDataLogger,
        UserServer,
        Server,
        Invalid,
        Trial,
        Phasor,
        UpPlayer,
        ServerInstallation,
        Undefined,
        Simulator,
        VU_License,
        EU_License,
        Standard,
        CLIENT_SERVER,
        Demo,
        Student
    }
}
