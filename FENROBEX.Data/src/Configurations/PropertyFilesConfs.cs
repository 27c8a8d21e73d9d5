/*
 * Names file-entry properties such as name, type and modification time, valued 0 to 7.
 */
namespace FENROBEX.Data.Configurations
{
    public enum PropertyFilesConfs
    {

        Files,
        FileInfo,
        FileName,
        LastModified,
        DateOfDownload,
        CatalogNumber,
        FileType,
        CardTypes

    }
}
