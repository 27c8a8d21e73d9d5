/*
 * Splits a validation result, grouped by file format, into valid and invalid file lists and
 * chooses one FileFormat for the upload. When the overall status is OK, each entry whose key is
 * not NONE and whose own status is OK counts as valid. All other entries, the NONE key included,
 * have their files listed as invalid. When the overall status is not OK, every file is invalid,
 * ValidFiles is never assigned, and FileFormat keeps its default.
 */
namespace FENROBEX.Client.Infrastructers.Data.Upload
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using FENROBEX.CommonUI.Data;
    using FENROBEX.CommonUI.Enums;
    using FENROBEX.Data.Common;
    using FENROBEX.Client.Infrastructers.Enums.Upload;
    using FENROBEX.Data.Configurations;

    /// <summary>
    /// The result values of Upload Files
    /// </summary>
    public class UploadFilesObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UploadFilesObject" /> class.
        /// </summary>
        /// <param name="files">The files.</param>
        /// <param name="status">The status.</param>
        public UploadFilesObject(Dictionary<SupportedFileFormatType, FENROBEXResultStatusPair<List<string>>> files, PQZStatus status, IEnumerable<string> filesAndFolders, UploadMethodType uploadMethod = UploadMethodType.Local)
        {
            this.Files = files;
            this.Status = status;
            FilesAndFolders = filesAndFolders;
            List<string> invalidfiles = new List<string>();
            HashSet<SupportedFileFormatType> validFormats = new HashSet<SupportedFileFormatType>();
            List<string> validFiles = new List<string>();
            if (status == PQZStatus.OK)
            {                
                foreach (var kvp in Files)
                {
                    if (kvp.Key !=  SupportedFileFormatType.NONE && kvp.Value.ResponseStatus == PQZStatus.OK ) 
                    {
                        // When several formats are valid, FileFormat ends up as the last one met
                        // in the dictionary's enumeration order, unless the check below overrides
                        // it.
                        this.FileFormat = kvp.Key;
                        validFormats.Add(kvp.Key);
                        validFiles.AddRange(kvp.Value.Response);
                    }
                }
                this.ValidFiles = validFiles;
                // With more than one valid format and Comtrade_87 among them, FileFormat becomes
                // Comtrade_99. For example, valid {Comtrade_87, another format} gives Comtrade_99;
                // Comtrade_87 alone stays Comtrade_87.
                if (validFormats.Count > 1) 
                {
                    foreach (SupportedFileFormatType item in validFormats)
                    {
                        if (item == SupportedFileFormatType.Comtrade_87)
                        {
                            this.FileFormat = SupportedFileFormatType.Comtrade_99;
                            break;
                        }
                    }                
                }

                foreach (var kvp in Files)
                {
                    // Membership in validFormats decides validity, so a NONE entry or an entry
                    // with a failed status contributes its files here.
                    if (!validFormats.Contains(kvp.Key)) 
                    {
                        invalidfiles.AddRange(kvp.Value.Response);
                    }
                }
            }
            else
            {
                // In this branch ValidFiles stays null.
                foreach (var kvp in files)
                {
                    invalidfiles.AddRange(kvp.Value.Response);
                }
            }           

            this.UploadMethod = uploadMethod;
            this.InvalidFiles = invalidfiles;
          
        }        

        /// <summary>
        /// Gets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        public PQZStatus Status { get; private set; }

        /// <summary>
        /// Gets the files grouped by file format.
        /// </summary>
        /// <value>
        /// The files.
        /// </value>
        public Dictionary<SupportedFileFormatType, FENROBEXResultStatusPair<List<string>>> Files { get; private set; }

        /// <summary>
        /// Gets the file format.
        /// </summary>
        /// <value>
        /// The file format.
        /// </value>
        public SupportedFileFormatType FileFormat { get; private set; }
        public IEnumerable<string> ValidFiles { get; private set; }

        /// <summary>
        /// Gets a list of invalid files.
        /// </summary>
        /// <value>
        /// The invalid files.
        /// </value>
        public IEnumerable<string> InvalidFiles { get; private set; }


        public UploadMethodType UploadMethod { get; set; }
        public IEnumerable<string> FilesAndFolders { get; set; }
        public ConfigurationParameterAndValueContainer FTPConfigurations { get; set; }
    }
}
