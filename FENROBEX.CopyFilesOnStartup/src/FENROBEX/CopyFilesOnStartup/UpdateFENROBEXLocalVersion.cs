/*
 * Records a server version in an XML config file by plain text search on its ServerVersion tags.
 * When no file exists it writes a minimal document, and an existing value is only ever raised,
 * never lowered.
 */
using System;
using System.IO;
using System.Text;

namespace FENROBEX.CopyFilesOnStartup
{
    public class UpdateFENROBEXLocalVersion
    {
        public static void UpdateLocalServerVersion(string filePath, Version newVersion)
        {
            if (File.Exists(filePath))
            {
                string fileData = File.ReadAllText(filePath);
                int index = fileData.IndexOf("<ServerVersion>");
                int index2 = fileData.IndexOf("</ServerVersion>");
                string currentVersionStr = fileData.Substring(index + 15, index2 - index - 15);

                Version currentVersion = new Version(currentVersionStr);
                // An equal or newer stored version is kept as is. The replace matches the exact
                // tag-plus-value text, so every identical occurrence changes together.
                if(currentVersion < newVersion)
                {
                    fileData = fileData.Replace("<ServerVersion>" + currentVersionStr + "</ServerVersion>", "<ServerVersion>" + newVersion.ToString() + "</ServerVersion>");
                }

                // The file is rewritten even when nothing was replaced.
                File.WriteAllText(filePath, fileData);
                return;
            }

            // With no existing file, the new version is written into a four-line document.
            StringBuilder localServerConf = new StringBuilder();
            localServerConf.AppendLine(@"<?xml version=""1.0"" encoding=""utf-8""?>");
            localServerConf.AppendLine("<FENROBEXConfiguration>");
            localServerConf.AppendLine("<ServerVersion>" + newVersion.ToString() + "</ServerVersion>");
            localServerConf.AppendLine("</FENROBEXConfiguration>");


            File.WriteAllText(filePath, localServerConf.ToString());
        }
    }
}
