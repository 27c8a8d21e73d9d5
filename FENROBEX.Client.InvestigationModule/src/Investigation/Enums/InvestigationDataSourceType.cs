/*
 * Kinds of investigation source with localized labels. None is first, so it has value 0 and is
 * what an unset field of this type holds.
 */
using FENROBEX.Translator.Utils;

namespace FENROBEX.Client.Investigation.Enums {
    public enum InvestigationDataSourceType {
        [LocalizedDescription("Investigation_InvestigationDataSourceType_None", "None")]
        None,
        [LocalizedDescription("Investigation_InvestigationDataSourceType_Component", "Component")]
        Component,
        [LocalizedDescription("Investigation_InvestigationDataSourceType_FileFolder", "File\\Folder")]
        FileFolder,
        [LocalizedDescription("Investigation_InvestigationDataSourceType_FTPFolder", "FTP Folder")]
        FTPFolder
    }
}
