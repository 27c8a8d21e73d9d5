/*
 * Tracks one task attachment while it downloads for a WPF view. It holds the file's size and name,
 * and reports progress and status through change notifications. It finishes or cancels the
 * download when the download service reports progress. The caller must set Stream and FilePath,
 * and OpenAfterDownload if wanted, before progress arrives, because UpdateProgress writes, closes
 * and deletes through them.
 */
using FENROBEX.Client.Infrastructers.Enums.Download;
using FENROBEX.Data.Common;
using System;
using System.Diagnostics;
using System.IO;

namespace FENROBEX.Client.Schedule.Data
{
    public class FileAttachmentViewModel : Microsoft.Practices.Prism.ViewModel.NotificationObject
    {
        double _progress;
        DownloadStatus _status;
        /// <summary>
        /// Runs once after the downloaded file has been started and is then cleared; it is not
        /// called if starting the file throws.
        /// </summary>
        public Action OnLaunchigFileAfterDownload;
        public FileAttachmentViewModel(long size, string path)
        {
            FileInfo fileInfo = new FileInfo(path);
            // Name keeps the whole string passed in, so FileNameWithoutExtension is derived from
            // it, and Extension comes from the same string through FileInfo.
            Name =path;
            Extension = fileInfo.Extension;
            FileNameWithoutExtension = Path.GetFileNameWithoutExtension(Name);
            _status = DownloadStatus.None;
            SizeInBytes = size;
        }

        public long SizeInBytes { get; set; }
        public string Name { get; set; }
        public bool IsSelected { get; set; }
        public string Extension { get; set; }
        public double DownLoadProgress
        {
            get
            { return _progress; }
            set
            {
                _progress = value;
                RaisePropertyChanged(nameof(DownLoadProgress));
            }
        }
        public string FileNameWithoutExtension { get; private set; }

        public void UpdateProgress(double progress, PQZStatus status)
        {
            if (status == PQZStatus.OK)
            {
                // Progress is rounded to two places first, so a report of 99.996 becomes 100 and
                // completes the download.
                DownLoadProgress = Math.Round(progress, 2);
                if (DownLoadProgress >= 100)
                {
                    Stream.Flush();
                    Stream.Close();
                    // Reset to zero once the file is done; Status, not progress, marks completion.
                    DownLoadProgress = 0;
                    Status = DownloadStatus.Downloaded;
                    if (OpenAfterDownload)
                    {
                        try
                        {
                            new Process()
                            {
                                StartInfo = new ProcessStartInfo(FilePath)
                            }.Start();
                            OnLaunchigFileAfterDownload?.Invoke();
                            OnLaunchigFileAfterDownload = null;
                        }
                        catch (Exception)
                        {
                        }
                    }

                }
            }
            else
            {
                // Any status other than OK closes the stream, removes the partial file at FilePath
                // and marks the download Canceled.
                Stream.Close();
                File.Delete(FilePath);
                Status = DownloadStatus.Canceled;
            }
        }
        public FileStream Stream
        {
            get;
            set;
        }

        public string FilePath
        {
            get;
            set;
        }
        public DownloadStatus Status
        {
            get
            { return _status; }
            set
            {
                _status = value;
                RaisePropertyChanged(nameof(Status));
            }
        }

        public bool OpenAfterDownload
        {
            get;
            set;
        }
    }
}
