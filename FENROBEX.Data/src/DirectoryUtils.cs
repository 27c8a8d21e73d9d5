using System;
using System.Collections.Generic;
using System.IO;

public  class DirectoryUtils
{
    /// <summary>
    /// Recursively copies files and, when copySubDirs is set, nested directories. Without
    /// overwrite, files already present at the destination are skipped instead of throwing.
    /// </summary>
    public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs, bool overwrite = false)
    {

        // Get the subdirectories for the specified directory.
        DirectoryInfo sourceDir = new DirectoryInfo(sourceDirName);

        if ( !sourceDir.Exists )
        {
            throw new DirectoryNotFoundException(
                "Source directory does not exist or could not be found: "
                + sourceDirName);
        }

        // Subdirectories are read before the destination is created, so a destination nested
        // inside the source is not picked up on this level.
        DirectoryInfo[] dirs = sourceDir.GetDirectories();
        // If the destination directory doesn't exist, create it.
        if ( !Directory.Exists(destDirName) )
        {
            Directory.CreateDirectory(destDirName);
        }
        

        // Get the files in the directory and copy them to the new location.
        FileInfo[] files = sourceDir.GetFiles();
        if (!overwrite)
        {
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                // Skipping existing files keeps CopyTo from throwing IOException when overwrite is
                // false.
                if (!File.Exists(temppath))
                {
                    file.CopyTo(temppath, overwrite);
                }
            }
        }
        else {
            foreach (FileInfo file in files)
            {
                string temppath = Path.Combine(destDirName, file.Name);
                file.CopyTo(temppath, overwrite);
            }
        }

        // If copying subdirectories, copy them and their contents to new location.
        if ( copySubDirs )
        {
            foreach (DirectoryInfo subdir in dirs)
            {
                string temppath = Path.Combine(destDirName, subdir.Name);
                // Flags are passed down unchanged, so every level follows the same copy and
                // overwrite rules.
                DirectoryCopy(subdir.FullName, temppath, copySubDirs, overwrite);
            }
        }
    }
}
