/*
 * Holds a file's name, its size as an int and its FileType in public fields set by the
 * constructor.
 */
namespace FENROBEX.Data.File
{
    public class FileMetadata
    {
        public string FileName;
        public int FileSize;
        public FileType FileType;

        public FileMetadata(string Name, int Size, FileType FType)
        {
            FileName = Name;
            FileSize = Size;
            FileType = FType;
        }
    }
}
