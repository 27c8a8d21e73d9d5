/*
 * A progress snapshot for one upload or download: name, progress and error are fixed by the
 * constructor, while Status and FilePath can change afterwards.
 */
using FENROBEX.Data.File;
using System;

namespace FENROBEX.Data.FileProcess
{
    public class UploadDownloadFileProgress
    {
        public string FileName { get; private set; }
        public float Progress { get; private set; }
        public FileProcessStatus Status { get; set; }
        public ParseErrorEnum Error { get; private set; }
        /// <summary>
        /// The constructor does not set this, so it stays null until assigned.
        /// </summary>
        public string FilePath { get; set; }

        public UploadDownloadFileProgress(string name, float progress, FileProcessStatus status, ParseErrorEnum error)
        {
            FileName = name;
            Progress = progress;
            Status = status;
            Error = error;
        }
    }
}
