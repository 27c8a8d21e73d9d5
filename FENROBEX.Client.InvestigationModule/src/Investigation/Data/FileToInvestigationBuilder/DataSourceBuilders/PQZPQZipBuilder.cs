/*
 * Works out the time window to load for uploaded PQZ files. AddMargins either takes the stored
 * chunk bounds or merges each valid file's start and duration into one earliest-start, latest-end
 * range, then widens it by a per-file margin. If any file's timing can't be read, it instead
 * widens the passed binary range proportionally. DoNeedToWaitForSummaryData compares a window's
 * length with a configured maximum.
 */
using FENROBEX.Client.Infrastructers.Data.Upload;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.FileProcess;
using TelroLor;
using System;
using System.Linq;
using System.Threading;

namespace FENROBEX.Client.Investigation.Data.FileToInvestigationBuilder.DataSourceBuilders
{
    /// <summary>
    /// PQZ PQZip File Builder
    /// </summary>
    public class PQZPQZipBuilder : ComponentBasedFileBuilder
    {
        /// <summary>
        /// When true, AddMargins uses _chunkStartTime and _chunkEndTime instead of reading file
        /// times; null is handled the same as false.
        /// </summary>
        protected bool? _isServerComponent;
        protected PQZDateTime _chunkStartTime;
        protected PQZDateTime _chunkEndTime;

        /// <summary>
        /// Construct a PQZPQZipBuilder
        /// </summary>
        /// <param name="filesToUpload"></param>
        /// <param name="cancellationToken"></param>
        public PQZPQZipBuilder(UploadFilesObject filesToUpload, CancellationToken cancellationToken)
            : base(filesToUpload, cancellationToken)
        { }

        protected override void AddMargins(ref PQZDateTime binaryStartTime, ref PQZDateTime binaryEndTime,
            out PQZDateTime startTime, out PQZDateTime endTime)
        {
            // Stays true only while each file yields a readable start and a non-negative duration;
            // one failure switches to the proportional margin.
            bool isAddWindowRequired = true;
            startTime = PQZDateTime.MaxValue;
            endTime = PQZDateTime.MinValue;
            PQZDateTime curStartTime = new PQZDateTime();
            PQZDateTime endTimeBeforeMargin;
            PQZTimeSpan duration = new PQZTimeSpan();

            if (_isServerComponent.HasValue && _isServerComponent.Value)
            {
                startTime = _chunkStartTime;
                endTime = _chunkEndTime;
            }
            else
            {
                foreach (var file in _filesToUpload.ValidFiles)
                {
                    var fileInfo = new System.IO.FileInfo(file);
                    try
                    {
                        if (FileTimeUtil.TryGetFileTimeAndDuration(fileInfo, out curStartTime, out duration)
                            && duration >= PQZTimeSpan.Zero)
                        {
                            if (startTime > curStartTime)
                                startTime = curStartTime;
                            // File end is start plus duration: spans starting at 0 s lasting 5 s
                            // and at 3 s lasting 7 s merge to a 0–10 s range.
                            endTimeBeforeMargin = curStartTime + duration;
                            if (endTime < endTimeBeforeMargin)
                                endTime = endTimeBeforeMargin;
                        }
                        else
                        {
                            isAddWindowRequired = false;
                            break;
                        }

                    }
                    catch
                    {
                        // Exceptions while reading a file's time are swallowed and treated like a
                        // failed read.
                        isAddWindowRequired = false;
                        break;
                    }
                }
            }

            long windowSize = 0;
            if (!isAddWindowRequired)
            {
                long binaryStartTimeLong = binaryStartTime.TicksTelroLor;
                long binaryEndTimeLong = binaryEndTime.TicksTelroLor;
                // The ref binary bounds are only read, never reassigned; the margin is their span
                // scaled by MARGIN_WINDOW_FIVE_PRECENTAGE and applied to both ends.
                windowSize = (long)((binaryEndTimeLong - binaryStartTimeLong) * MARGIN_WINDOW_FIVE_PRECENTAGE);
                startTime = new PQZDateTime(binaryStartTimeLong - windowSize);
                endTime = new PQZDateTime(binaryEndTimeLong + windowSize);
            }
            else
            {
                // Three valid files widen each side by three times MARGIN_WINDOW_ONE_SECOND;
                // server-component chunk bounds get this per-file margin too.
                windowSize = MARGIN_WINDOW_ONE_SECOND * _filesToUpload.ValidFiles.Count();
                if (startTime != PQZDateTime.MinValue)
                    startTime = new PQZDateTime(startTime.TicksTelroLor - windowSize);
                if (endTime != PQZDateTime.MaxValue)
                    endTime = new PQZDateTime(endTime.TicksTelroLor + windowSize);
            }
        }

        protected override bool DoNeedToWaitForSummaryData(PQZDateTime startTime, PQZDateTime endTime)
        {
            // True only when the window is strictly longer than BINARY_MAXIMUM_DURATION; a window
            // of exactly that length returns false.
            return ((endTime - startTime) > GlobalConfigurations.BINARY_MAXIMUM_DURATION);
        }
    }
}
