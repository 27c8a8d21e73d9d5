namespace FENROBEX.Client.Infrastructers.Data.Upload
{
    using FENROBEX.Client.Infrastructers.Enums;
    using System.IO;

    /// <summary>
    /// Class to hold info of files uploaded\downloaded from\to server.
    /// </summary>
    public class FileUploadDownloadStatus
    {
        /// <summary>
        /// FileName is taken from the path, and the queue uses it as a key.
        /// </summary>
        public FileUploadDownloadStatus(ServerCompositeKey serverKey, System.Guid componentID, string filePath, long size)
        {
            ServerID = serverKey;
            ComponentID = componentID;
            Status = FileStatus.Waiting;
            FilePath = filePath;
            FileName = Path.GetFileName(filePath);
            this.Size = size;
        }

        public ServerCompositeKey ServerID { get; private set; }
        /// <summary>
        /// Gets the component ID.
        /// </summary>
        /// <value>
        /// The component ID.
        /// </value>
        public System.Guid ComponentID { get; private set; }
        /// <summary>
        /// Gets the file path.
        /// </summary>
        /// <value>
        /// The file path.
        /// </value>
        public string FilePath { get; private set; }

        public double Progress { get; set; }

        public FileStatus Status { get; set; }

        public string FileName { get; private set; }
        public long Size { get; private set; }
        public bool IsCanceledByUser { get; set; }
        /// <summary>
        /// Only upload outcomes and these errors count as finished; processing states do not.
        /// </summary>
        public bool IsFinished
        {
            get
            {
                return this.Status == FileStatus.FailedToUpload ||
                    this.Status == FileStatus.FinishedToUpload ||
                    this.Status == FileStatus.Error ||
                    this.Status == FileStatus.FileWasRemoved;
            }
        }
    }
}
