/*
 * Tells a file entry from a folder: File is 0, Folder is 1.
 */
namespace FENROBEX.Server.Common.IO
{
    public enum FileType
    {
        File,
        Folder
    }
}
