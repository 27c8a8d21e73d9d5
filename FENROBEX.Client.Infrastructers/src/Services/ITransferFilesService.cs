/*
 * Contract for uploading files to a component on a server. Validation of files and folders
 * produces an UploadFilesObject, which is the type UploadFiles takes, and single uploads are
 * cancelled by path.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Upload;
using FENROBEX.Client.Infrastructers.Enums.Upload;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FENROBEX.Client.Infrastructers.Services
{
    public interface ITransferFilesService
    {
        void UploadFiles(ServerCompositeKey key, Guid componentID, UploadFilesObject files);
        void CancelUploadFile(ServerCompositeKey key, Guid componentID, string path);
        /// <summary>
        /// Defaults exclude investigation formats, use a local upload and remove unclassified
        /// files; the async version has the same defaults.
        /// </summary>
        UploadFilesObject ValidateFilesAndFolders(IEnumerable<string> filesAndFoldersToLoad, bool includeInvestigationFileFormat = false, UploadMethodType uploadMethod = UploadMethodType.Local, bool removeUnclassifiedFiles = true);
        Task<UploadFilesObject> ValidateFilesAndFoldersAsync(IEnumerable<string> filesAndFoldersToLoad, bool includeInvestigationFileFormat = false, UploadMethodType uploadMethod = UploadMethodType.Local, bool removeUnclassifiedFiles = true);
    }
}
