/*
 * Keeps one ExcelWriter per Guid file ID and forwards each export request to the writer registered
 * under that ID. SetWritterForFileID must run first for an ID. The dictionary indexer throws
 * KeyNotFoundException for an unknown ID, and a forwarding call on a disposed entry hits a null
 * writer. DisposeComponentWriter disposes the writer but keeps its key with a null value, so
 * SetWritterForFileID can later build a fresh writer for the same ID. StopTask sets a flag and
 * passes the stop to every writer that has not been disposed.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.ExcelEngine.Writer;
using FENROBEX.Data.Configurations.SystemElectricalMapping;
using FENROBEX.Data.Tasks.ExportDataTask.Enums;
using FENROBEX.Data.Events;
using TelroLor;

namespace FENROBEX.ExcelEngine
{
    public class FENROBEXExcelEngine
    {
        #region Members Variables
        private const char PATH_CODE_SEPERATOR_CHARACTER = '?';
        private double _progress;

        /// <summary>
        /// Maps each file ID to its writer. A null value marks a writer that DisposeComponentWriter
        /// has disposed; its key stays in the map.
        /// </summary>
        private Dictionary<Guid, ExcelWriter> _excelWriterPerID;

        private bool _stopTask;
        public delegate void ProgressChangedHanler(double progress);

        /// <summary>
        /// Raised only through HandleProgressChanged, which passes the current _progress value.
        /// </summary>
        public event ProgressChangedHanler ProgressChange;

        #endregion

        #region Construcotr

        public FENROBEXExcelEngine()
        {
            _excelWriterPerID = new Dictionary<Guid, ExcelWriter>();
            _stopTask = false;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Builds a writer only when the ID is absent or its entry was nulled by disposal. If a
        /// live writer already exists, excelOutputStreamFullPath is ignored, so a second call with
        /// another path keeps writing to the first file. Progress is reset to 1 on every call.
        /// </summary>
        public void SetWritterForFileID(Guid ID, string excelOutputStreamFullPath)
        {
            _progress = 1;
            if (!_excelWriterPerID.ContainsKey(ID) || _excelWriterPerID[ID] == null)
            {
                ExcelWriter excelWriter = new ExcelWriter(excelOutputStreamFullPath);
                // Add is kept for new keys only, because Dictionary.Add throws ArgumentException
                // for a key that already exists, such as a disposed slot.
                if (!_excelWriterPerID.ContainsKey(ID))
                {
                    _excelWriterPerID.Add(ID, excelWriter);
                }
                else
                {
                    _excelWriterPerID[ID] = excelWriter;
                }
            }            
        }



        /// <summary>
        /// Like the forwarding methods below, this needs a registered, undisposed writer for the
        /// ID.
        /// </summary>
        public void ResetLastPointMeasured(Guid ID)
        {
            _excelWriterPerID[ID].ResetLastPointMeasured();
        }

        /// <summary>
        /// Throws KeyNotFoundException for an ID that was never registered. The null check makes a
        /// second call for the same ID do nothing.
        /// </summary>
        public void DisposeComponentWriter(Guid ID)
        {
            if (_excelWriterPerID[ID] != null)
            {
                _excelWriterPerID[ID].Dispose();
                // Nulling the value rather than removing the key lets StopTask skip this entry and
                // lets SetWritterForFileID refill the same slot.
                _excelWriterPerID[ID] = null;
            }
        }

        public void CreateOpeningSheet(Guid compID, string compVirtualName, long startTime, long endTime, PQZTimeSpan GMTOffset)
        {
            this._excelWriterPerID[compID].CreateOpeningSheet(compID, compVirtualName, startTime, endTime, GMTOffset);            
        }

        public void CreateConfigurationFirstPage( Guid fileID,              
                                                  List<Guid> compID, 
                                                  List<string> compVirtualName, 
                                                  long startTime, 
                                                  long endTime,
                                                  PQZTimeSpan PQZOffset,                                                   
                                                  IEnumerable<ResolutionTypeData> lowResTypes,
                                                  IEnumerable<ResolutionTypeData> highResTypes,
                                                  ResolutionTypeData? waveResType,
                                                  EnergyResolutionTypeData? energyResType )
        {
            // The list arguments are passed unchanged. compID and compVirtualName are separate
            // lists, presumably matched by position.
            _excelWriterPerID[fileID].CreateConfigurationFirstPage( compID, compVirtualName, startTime, endTime, PQZOffset, lowResTypes, highResTypes, waveResType, energyResType);            
        }

        public void CreateEventsLogPage( Guid fileID, List<string> compName, List<SortedSet<EventBase>> events, PQZTimeSpan GMTOffset)
        {
            // The writer's CreateEventLog takes the events first and the names second, the reverse
            // of this method's parameter order.
            _excelWriterPerID[fileID].CreateEventLog( events, compName, GMTOffset);
        }

        public void WriteDataToWorksheet( Guid ID, 
                                          FENROBEXRecordsContainer PQZrecords, 
                                          List<string> compNames, 
                                          List<SystemElectricalMappingByTime> componentElectricalMap,
                                          bool firstTime, 
                                          string sheetTitle, 
                                          bool formatValues, 
                                          out List<string> logError)
        {
            // Passes the arguments in the writer's order, with an explicit null as the final
            // argument. logError is produced by the writer.
            this._excelWriterPerID[ID].WriteDataToWorksheet(PQZrecords, firstTime, sheetTitle, compNames, componentElectricalMap,formatValues, out logError, null);
        }

        public void WriteEmptyWorksheet(Guid ID, string sheetTitle, out List<string> logError)
        {
            this._excelWriterPerID[ID].WriteEmptyWorkSheet(sheetTitle, out logError);
        }

        public void InsertEventsLogFromList( Guid ID, List<EventBase> Events,  PQZTimeSpan GMTOffset)
        {
            this._excelWriterPerID[ID].InsertEventsLogFromList(Events, GMTOffset);
        }

        /// <summary>
        /// The flag is set before the writers are notified. Disposed entries are skipped because
        /// their value is null.
        /// </summary>
        public void StopTask()
        {
            _stopTask = true;
            foreach (KeyValuePair<Guid, ExcelWriter> excelWritterPerID in _excelWriterPerID)
            {
                if (excelWritterPerID.Value != null)
                {
                    excelWritterPerID.Value.StopTask();
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Does nothing when no handler is subscribed, since invoking a null event would throw.
        /// </summary>
        private void HandleProgressChanged()
        {
            if (ProgressChange != null)
            {
                this.ProgressChange(_progress);
            }
        }
        #endregion

        #region Accessors
        /// <summary>
        /// Read-only. It changes only when SetWritterForFileID sets it to 1.
        /// </summary>
        public double Progress
        {
            get { return _progress; }
        }


        #endregion
    }
}
