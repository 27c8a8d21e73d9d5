/*
 * Holds a file's name, size and type as public, mutable fields that the constructor fills from its
 * three arguments.
 */
namespace FENROBEX.Server.Common.IO
{
    public class FileMetadata
    {
        public string FileName;
        public int FileSize;
        public FileType FileType;

        public FileMetadata(string Name,int Size,FileType FType)
        {
            this.FileName = Name;
            this.FileSize = Size;
            this.FileType = FType;
        }
    }
}
