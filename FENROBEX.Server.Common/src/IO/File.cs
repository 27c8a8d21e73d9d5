using System;
using System.IO;

namespace FENROBEX.Server.Common.IO
{
    /// <summary>
    /// File helpers the jobs and the server share (missing from the sources; written from its
    /// callers in the site jobs and FENROBEXServer; GetNextFileFullName after the task manager's).
    /// </summary>
    public static class File
    {
        /// <summary>
        /// Example: "a.txt" becomes "a(1).txt" when it exists, and "a(2).txt" when that one exists
        /// too.
        /// </summary>
        public static String GetNextFileFullName(String fullFileName)
        {
            if (!System.IO.File.Exists(fullFileName)) return fullFileName;

            var filenameWithoutExtension = Path.GetFileNameWithoutExtension(fullFileName);
            var path = Path.GetDirectoryName(fullFileName);
            var extension = Path.GetExtension(fullFileName);
            var retFileName = string.Empty;
            int counter = 1;

            do
            {
                retFileName = Path.Combine(path, filenameWithoutExtension + "(" + counter.ToString() + ")" + extension);
                counter++;
            }
            while (System.IO.File.Exists(retFileName));

            return retFileName;
        }

        /// <summary>
        /// The name with every character that cannot stand in a file name replaced by '_'.
        /// </summary>
        public static String MakeValidFileName(String fileName)
        {
            foreach (char invalid in Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(invalid, '_');
            }
            return fileName;
        }
    }
}
