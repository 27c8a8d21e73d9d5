/*
 * Serializes in-memory PQDIF records into a binary stream as a chain of linked records: one
 * container, then data source, monitor settings and observation records. WritePQDIFRecord only
 * buffers each PQDIFRecord and writes the one buffered before it, so a record reaches the stream
 * when the next one arrives or when Flush, Close or Dispose run. Those final paths mark the last
 * observation so its next-record link is zero. Each record writer builds a PQDifBinaryRecord tree
 * of collections and elements, calls SetOffsets, writes through this writer and advances
 * _NextIndex, which becomes the ExternalOffset of the next record. To append to an existing file,
 * CheckForExistingData must run before the first flush: it walks the existing chain, moves the
 * writer to the end and lets UpdateLastRecord relink the old last record to the new ones.
 */
#region USING_DIRECTIVES

using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;    
using FENROBEX.PQDif.Common;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.Tags;
using FENROBEX.PQDif.Common.Data;
using FENROBEX.PQDif.Common.Public;
using FENROBEX.PQDif.Common.PQDifBinary;
using FENROBEX.PQDif.Common.PQDifBinary.Vectors;
using FENROBEX.PQDif.Common.PQDifBinary.Scalars;
using FENROBEX.PQDIFEngine.Common.Data;

#endregion

namespace FENROBEX.PQDif
{
    /// <summary>
    /// Writer for PQDIF file
    /// </summary>
    public class PQDIFWriter : BinaryWriter
    {
        #region CONSTANTS

        /// <summary>
        /// Next record offset - 40 bytes from the begining of record header 
        /// [ 4 bytes TagGUID][ 4 bytes type of record][ 4 bytes sizeofheader][ 4 bytes num elements][ 4 bytes sizeof data]
        /// [ 4 bytes sizeofheader (odd)] [16 bytes record GUID][ 4 bytes last data offset][ 4 bytes next record link comp=>true/false]
        /// [ 4 bytes size of data] [ 4 bytes size of data(comp)]
        /// Total is 40.
        /// </summary>
        private const int NEXT_RECORD_OFFSET = 40;
        
        /// <summary>
        /// The default Number Of Containers parameters in Container Record.
        /// </summary>
        private const int CONTAINER_PARAMETERS_COUNT = 18;

        /// <summary>
        /// The default Number Of Containers parameters in DataSource Record.
        /// </summary>
        private const int DATASOURCE_PARAMETERS_COUNT = 12;

        /// <summary>
        /// The default Number Of Containers parameters in Monitor Record.
        /// </summary>
        private const int MONITOR_PARAMETERS_COUNT = 7;

        /// <summary>
        /// The default Number Of Containers parameters in Observation Record.
        /// </summary>
        private const int OBSERVATION_PARAMETERS_COUNT = 10;

        /// <summary>
        /// The default Number Of Containers parameters in OneChannel Definition Record.
        /// </summary>
        private const int ONE_CHANNEL_DEFINITION_PARAMETERS_COUNT = 5;

        /// <summary>
        /// The default Number Of Containers parameters in OneSeries Definition Record.
        /// </summary>
        private const int ONE_SERIES_DEFINITION_PARAMETERS_COUNT = 5;

        /// <summary>
        /// The default Number Of Containers parameters in OneChannelSetting Record.
        /// </summary>
        private const int ONE_CHANNEL_SETTING_PARAMETERS_COUNT = 3;

        /// <summary>
        /// The default Number Of Containers parameters in OneChannelInstanse Record.
        /// </summary>
        private const int ONE_CHANNEL_INSTANCE_PARAMETERS_COUNT = 6;

        #endregion
        #region CLASS FIELDS

        /// <summary>
        /// Stream state
        /// </summary>
        private bool _IsStreamWriteable = false;

        /// <summary>
        /// To Compress flag.
        /// </summary>
        private bool _IsCompress = false;

        /// <summary>
        /// The next index.
        /// </summary>
        private int _NextIndex = 0;

        /// <summary>
        /// Flag that is writing container record
        /// </summary>
        private bool _IsContainerWrite = false;

        /// <summary>
        /// Cache PQDIFRecord
        /// </summary>
        private PQDIFRecord _LastRecord = null;

        /// <summary>
        /// Last written PQDif monitor record
        /// </summary>
        private PQDIFMonitorRecord _LastMonitorRecord = null;

        /// <summary>
        /// Last written PQDif data source record
        /// </summary>
        private PQDIFDataSourceRecord _LastDataSourceRecord = null;

        /// <summary>
        /// The last record offset.
        /// </summary>
        private int _LastRecordOffset = -1;

        /// <summary>
        /// The last record size.
        /// </summary>
        private int _LastRecordSize = -1;

        #endregion

        #region PUBLIC PROPERTIES

        /// <summary>
        /// Gets or sets the compression algorithm id.
        /// </summary>
        /// <value>The compression algorithm id.</value>
        public PQDif.Common.ID.CompressionAlgorihtmID CompressionAlgorithmID { get; set; }

        /// <summary>
        /// Gets or sets the compression style id.
        /// </summary>
        /// <value>The compression style id.</value>
        public PQDif.Common.ID.CompressionStyleID CompressionStyleID { get; set; }
        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Writer constructor
        /// </summary>
        /// <param name="Output">Stream to write</param>
        /// <param name="ToCompress">To compress the stream or not</param>
        public PQDIFWriter(Stream Output, bool ToCompress)
            : base(Output, UnicodeEncoding.Unicode)
        {
            // initialize properties
            InitializeNewWrite(ToCompress);
            // No record is pending at construction, so the first WritePQDIFRecord call only stores
            // its argument and writes nothing.
            _LastRecord = null;
            // Enables WritePQDIFRecord until Flush, Close or Dispose clears this flag; after any
            // of those, further WritePQDIFRecord calls throw PQDIFException.
            _IsStreamWriteable = true;
        }

        /// <summary>
        /// Check for existed data.
        /// </summary>
        /// <param name="output">PQDIF file as stream.</param>
        public void CheckForExistingData(Stream output)
        {
            // Prepares the writer to append: it finds the last record of the file already in the
            // stream so new records follow it and the existing container is reused.
            int ContainerOffest = 0;
            int ContainerSize = 0;
            // FindLastRecordOffset returns the start of the last record in the chain and reports
            // its full size, header plus data, through ContainerSize; it returns 0 for an empty
            // stream or when the first record is already the last one.
            ContainerOffest = FindLastRecordOffset(output, out ContainerSize);
            // Only a positive offset counts as an existing chain to extend; with 0 the fields keep
            // their constructor values, so the container is written on the first flush.
            if (ContainerOffest > 0 && ContainerOffest < int.MaxValue)
            {
                // The file already has its container, so WriteContainerRecord returns at once
                // instead of writing a second one.
                _IsContainerWrite = true;
                // New records are numbered from the end of the old last record; e.g. a last record
                // at 2048 with 512 bytes gives _NextIndex 2560, the ExternalOffset of the first
                // appended record.
                _NextIndex = ContainerOffest + ContainerSize;
                // Both values are kept for UpdateLastRecord, which later patches the old last
                // record's next-record link to point at the appended data.
                _LastRecordOffset = ContainerOffest;
                _LastRecordSize = ContainerSize;
            }
            // Seek acts on this writer's own BaseStream, moving it to the length of the stream
            // passed in, so appended bytes follow the existing data.
            Seek((int)output.Length, SeekOrigin.Begin);
        }

        /// <summary>
        /// Clean up the file writer.
        /// </summary>
        /// <param name="disposing">Disposing flag.</param>
        protected override void Dispose(bool disposing)
        {
            // Any exception while writing the pending record is caught and dropped below, so the
            // base disposal at the end still runs and the stream is released.
            try
            {
                // Marked closed before the final write, so any WritePQDIFRecord call made
                // afterward throws.
                _IsStreamWriteable = false;

                // Null when nothing is pending, including after Flush or Close already wrote it;
                // Close reaches this method again through base.Close, and this check keeps the
                // record from being written twice.
                if (_LastRecord != null)
                {
                    // Found before writing so the final observation of the whole pending record,
                    // across all its data sources, can be told apart from the others inside the
                    // loop.
                    PQDIFObservationRecord LastObservation = FindLastObservation(_LastRecord);
                    // Writes only if this writer has not yet written a container and
                    // CheckForExistingData did not find one.
                    WriteContainerRecord(_LastRecord.ContainerRecord);

                    //writing records
                    foreach (PQDIFDataSourceRecord DataSource in _LastRecord.DataSourceRecords)
                    {
                        // Skipped inside the call when this data source has the same ID as the
                        // data source written last.
                        WriteDataSourceRecord(DataSource);

                        //writing data
                        foreach (IInnerDataSourceDataAndInfo CommonData in DataSource.InnerDataSourceDataAndInfo)
                        {
                            // Monitors and observations are written in their list order, so a
                            // monitor placed before an observation precedes it in the file.
                            PQDIFMonitorRecord Monitor = CommonData as PQDIFMonitorRecord;
                            if (Monitor != null)
                            {
                                WriteMonitorRecord(Monitor);
                            }

                            // An item that is neither a monitor nor an observation fails both
                            // casts and is not written.
                            PQDIFObservationRecord Observation = CommonData as PQDIFObservationRecord;
                            if (Observation != null)
                            {
                                // The last observation of the final pending record is written with
                                // IsLast = true. This ends the record chain with a zero link and
                                // relinks an appended file.
                                WriteObservationRecord(Observation, Observation == LastObservation);
                            }
                        }
                    }
                    // Cleared so a later Flush or Close finds nothing left to write.
                    _LastRecord = null;
                }
            }
            catch
            {

            }
            // Runs even after a swallowed failure above; BinaryWriter closes the underlying stream
            // here when disposing is true, since the constructor did not ask to leave it open.
            base.Dispose(disposing);
        }//Dispose

        /// <summary>
        /// Writes a PQDIF record to a binary stream
        /// </summary>
        /// <param name="Record">PQDIF Record</param>
        public void WritePQDIFRecord(PQDIFRecord Record)
        {
            // Buffering scheme: the argument is held in _LastRecord and written only on the next
            // call or when the writer is flushed, closed or disposed; only those final paths know
            // which observation ends the file. A null argument leaves nothing pending.
            if (!_IsStreamWriteable)
            {
                // Raised after Flush, Close or Dispose, each of which clears _IsStreamWriteable.
                throw new PQDIFException("Stream is not writeable");
            }
            // this is the last offset written witout writing
            if (_LastRecord != null)
            {
                //flush previously saved record
                WriteContainerRecord(_LastRecord.ContainerRecord);

                //writing records
                foreach (PQDIFDataSourceRecord DataSource in _LastRecord.DataSourceRecords)
                {
                    // Records flushed here always have a successor, the record being passed in,
                    // which is why every observation below gets IsLast false.
                    WriteDataSourceRecord(DataSource);

                    //writing data
                    foreach (IInnerDataSourceDataAndInfo CommonData in DataSource.InnerDataSourceDataAndInfo)
                    {
                        // Each item of the data source's inner list is either a monitor settings
                        // record or an observation; the two casts route it to the matching writer.
                        PQDIFMonitorRecord Monitor = CommonData as PQDIFMonitorRecord;
                        if (Monitor != null)
                        {
                            WriteMonitorRecord(Monitor);
                        }

                        PQDIFObservationRecord Observation = CommonData as PQDIFObservationRecord;
                        if (Observation != null)
                        {
                            // False keeps a non-zero next-record link because another record
                            // follows; the zero link is set only by Flush, Close or Dispose.
                            WriteObservationRecord(Observation, false);
                        }
                    }
                }
            }
            //saving new parameters for write
            _LastRecord = Record;
        }

        /// <summary>
        /// Clean up any resources being used
        /// </summary>
        public override void Flush()
        {
            // Flush ends the writing session: it clears _IsStreamWriteable, so WritePQDIFRecord
            // throws afterward, and writes the pending record as the final one.
            _IsStreamWriteable = false;

            if (_LastRecord != null)
            {
                // Null when the pending record holds no observations; then no observation is
                // written with IsLast and no earlier record in an appended file is relinked.
                PQDIFObservationRecord LastObservation = FindLastObservation(_LastRecord);
                // Same container, data source, monitor and observation order as in
                // WritePQDIFRecord, so the file layout does not depend on which path flushes.
                WriteContainerRecord(_LastRecord.ContainerRecord);

                //writing records
                foreach (PQDIFDataSourceRecord DataSource in _LastRecord.DataSourceRecords)
                {
                    WriteDataSourceRecord(DataSource);

                    //writing data
                    foreach (IInnerDataSourceDataAndInfo CommonData in DataSource.InnerDataSourceDataAndInfo)
                    {
                        PQDIFMonitorRecord Monitor = CommonData as PQDIFMonitorRecord;
                        if (Monitor != null)
                        {
                            WriteMonitorRecord(Monitor);
                        }

                        PQDIFObservationRecord Observation = CommonData as PQDIFObservationRecord;
                        if (Observation != null)
                        {
                            // Only the matching observation gets IsLast true, which zeroes its
                            // next-record link and triggers UpdateLastRecord.
                            WriteObservationRecord(Observation, Observation == LastObservation);
                        }
                    }
                }

                // Clearing prevents a later Close or Dispose from writing the same record again.
                _LastRecord = null;
            }

            // Pushes buffered bytes to the underlying stream after the last record has been
            // written.
            base.Flush();
        }

        /// <summary>
        /// Releases the resources
        /// </summary>
        public override void Close()
        {
            // Close repeats Flush's final write; base.Close then disposes the writer, where the
            // cleared _LastRecord means nothing more is written.
            _IsStreamWriteable = false;

            if (_LastRecord != null)
            {
                // Looked up before any write so the IsLast comparison below refers to the final
                // observation of the pending record.
                PQDIFObservationRecord LastObservation = FindLastObservation(_LastRecord);
                WriteContainerRecord(_LastRecord.ContainerRecord);

                //writing records
                foreach (PQDIFDataSourceRecord DataSource in _LastRecord.DataSourceRecords)
                {
                    WriteDataSourceRecord(DataSource);

                    //writing data
                    foreach (IInnerDataSourceDataAndInfo CommonData in DataSource.InnerDataSourceDataAndInfo)
                    {
                        PQDIFMonitorRecord Monitor = CommonData as PQDIFMonitorRecord;
                        if (Monitor != null)
                        {
                            WriteMonitorRecord(Monitor);
                        }

                        PQDIFObservationRecord Observation = CommonData as PQDIFObservationRecord;
                        if (Observation != null)
                        {
                            // As in Flush, only the final observation closes the chain.
                            WriteObservationRecord(Observation, Observation == LastObservation);
                        }
                    }
                }

                _LastRecord = null;
            }

            // BinaryWriter.Close calls Dispose(true), which finds no pending record and closes the
            // stream.
            base.Close();
        }

        #region NOT THROUGH THESE METHODS

        /// <summary>
        /// writing prohibited
        /// </summary>
        /// <param name="value"></param>
        public override void Write(bool value)
        { throw new PQDIFException("Can't use this method"); }

        /// <summary>
        /// writing prohibited
        /// </summary>
        /// <param name="value"></param>
        public override void Write(byte value)
        { throw new PQDIFException("Can't use this method"); }

        /// <summary>
        /// writing prohibited
        /// </summary>
        /// <param name="value"></param>
        public override void Write(string value)
        { throw new PQDIFException("Can't use this method"); }

        /// <summary>
        /// writing prohibited
        /// </summary>
        /// <param name="buffer"></param>
        /// <param name="index"></param>
        /// <param name="count"></param>
        public override void Write(byte[] buffer, int index, int count)
        { throw new PQDIFException("Can't use this method"); }

        /// <summary>
        /// writing prohibited
        /// </summary>
        /// <param name="ch"></param>
        public override void Write(char ch)
        { throw new PQDIFException("Can't use this method"); }

        /// <summary>
        /// writing prohibited
        /// </summary>
        /// <param name="chars"></param>
        public override void Write(char[] chars)
        { throw new PQDIFException("Can't use this method"); }

        /// <summary>
        /// writing prohibited
        /// </summary>
        /// <param name="chars"></param>
        /// <param name="index"></param>
        /// <param name="count"></param>
        public override void Write(char[] chars, int index, int count)
        { throw new PQDIFException("Can't use this method"); }

        /// <summary>
        /// writing prohibited
        /// </summary>
        /// <param name="value"></param>
        public override void Write(decimal value)
        { throw new PQDIFException("Can't use this method"); }

        /// <summary>
        /// writing prohibited
        /// </summary>
        /// <param name="value"></param>
        public override void Write(double value)
        { throw new PQDIFException("Can't use this method"); }

        /// <summary>
        /// writing prohibited
        /// </summary>
        /// <param name="value"></param>
        public override void Write(float value)
        { throw new PQDIFException("Can't use this method"); }

        /// <summary>
        /// writing prohibited
        /// </summary>
        /// <param name="value"></param>
        public override void Write(long value)
        { throw new PQDIFException("Can't use this method"); }

        /// <summary>
        /// writing prohibited
        /// </summary>
        /// <param name="value"></param>
        public override void Write(sbyte value)
        { throw new PQDIFException("Can't use this method"); }

        /// <summary>
        /// writing prohibited
        /// </summary>
        /// <param name="value"></param>
        public override void Write(short value)
        { throw new PQDIFException("Can't use this method"); }

        /// <summary>
        /// writing prohibited
        /// </summary>
        /// <param name="value"></param>
        public override void Write(uint value)
        { throw new PQDIFException("Can't use this method"); }

        /// <summary>
        /// writing prohibited
        /// </summary>
        /// <param name="value"></param>
        public override void Write(ulong value)
        { throw new PQDIFException("Can't use this method"); }

        /// <summary>
        /// writing prohibited
        /// </summary>
        /// <param name="value"></param>
        public override void Write(ushort value)
        { throw new PQDIFException("Can't use this method"); }
        #endregion

        #endregion
        #region PRIVATE METHODS

        #region WRITES

        /// <summary>
        /// Writes the container record.
        /// </summary>
        /// <param name="Container">The container.</param>
        private void WriteContainerRecord(PQDIFContainerRecord Container)
        {
            // Set after the first container write or by CheckForExistingData when appending, so
            // each writer writes at most one container.
            if (_IsContainerWrite)
            {
                return;
            }
            //initialize container
            PQDifBinaryRecord PQDIFContainer = new PQDifBinaryRecord(false);
            // The container is built with compression turned off whatever _IsCompress says and is
            // placed at offset 0; _NextIndex still counts its size below so the following records
            // come after it.
            PQDIFContainer.ExternalOffset = 0;
            // The header carries the container tag GUID from the tags factory; the other record
            // writers fetch their own tags the same way.
            PQDIFContainer.RecordHeader = new PQDifBinaryRecordHeader(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagContainer));
            int BinaryRecordParameters = CONTAINER_PARAMETERS_COUNT;
            //the CompressionAlgorithmID and CompressionStyleID should not be there if not compress
            if (!_IsCompress)
            {
                // Without compression the style and algorithm elements are left out, giving 16,
                // the number of Add calls made below in that case.
                BinaryRecordParameters -= 2;
            }
            //created a container with the specified number of elements
            //if compress - 18 else - 16
            PQDifBinaryCollection PQDIFContainerCollection = new PQDifBinaryCollection(BinaryRecordParameters);
            // RecordBody starts with the top-level collection; each non-embedded element's data
            // block is appended after it in the same order the element joins the collection.
            PQDIFContainer.RecordBody.Add(PQDIFContainerCollection);

            //adding version
            PQDifBinaryElement VersionElement = CreateVersion(Container.VersionInfo, PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagVersionInfo));
            // The version vector is the first element of the collection and the first data block
            // after it in the body.
            PQDIFContainerCollection.Add(VersionElement);
            PQDIFContainer.RecordBody.Add(VersionElement.Data);

            //adding filename
            StringVector FileName = new StringVector(Container.FileName, true);
            // String fields are written as CHAR1 vectors, each built as StringVector with true as
            // its second argument, like every string in this class.
            PQDifBinaryElement FileNameElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagFileName),
                    RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            FileNameElement.Data = FileName;
            PQDIFContainerCollection.Add(FileNameElement);
            PQDIFContainer.RecordBody.Add(FileNameElement.Data);

            //adding creation date
            DateTimeScalar CreationDate = new DateTimeScalar(Container.Creation);
            // Creation time is stored as a PQDIF timestamp scalar; its data block is appended to
            // RecordBody like the strings.
            PQDifBinaryElement CreatioElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagCreation),
                RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF);
            CreatioElement.Data = CreationDate;
            PQDIFContainerCollection.Add(CreatioElement);
            PQDIFContainer.RecordBody.Add(CreatioElement.Data);

            //adding language
            StringVector Language = new StringVector(Container.Language, true);
            PQDifBinaryElement LanguageElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagLanguage),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            LanguageElement.Data = Language;
            PQDIFContainerCollection.Add(LanguageElement);
            PQDIFContainer.RecordBody.Add(LanguageElement.Data);

            //adding title
            StringVector Title = new StringVector(Container.Title, true);
            PQDifBinaryElement TitleElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagTitle),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            TitleElement.Data = Title;
            PQDIFContainerCollection.Add(TitleElement);
            PQDIFContainer.RecordBody.Add(TitleElement.Data);

            //adding author
            StringVector Author = new StringVector(Container.Author, true);
            PQDifBinaryElement AuthorElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagAuthor),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            AuthorElement.Data = Author;
            PQDIFContainerCollection.Add(AuthorElement);
            PQDIFContainer.RecordBody.Add(AuthorElement.Data);

            //adding owner
            StringVector Owner = new StringVector(Container.Owner, true);
            PQDifBinaryElement OwnerElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagOwner),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            OwnerElement.Data = Owner;
            PQDIFContainerCollection.Add(OwnerElement);
            PQDIFContainer.RecordBody.Add(OwnerElement.Data);

            //adding application
            StringVector Application = new StringVector(Container.Application, true);
            PQDifBinaryElement ApplicationElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagApplication),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            ApplicationElement.Data = Application;
            PQDIFContainerCollection.Add(ApplicationElement);
            PQDIFContainer.RecordBody.Add(ApplicationElement.Data);

            // Compression style and algorithm are uint scalars built with the extra true argument;
            // their data is not appended to RecordBody, matching how AddElement treats embedded
            // elements.
            if (_IsCompress)
            {
                //adding compression style
                NumericScalar<uint> CompressionStyle = new NumericScalar<uint>((uint)CompressionStyleID);
                // The stored number is the CompressionStyleID enum value cast to uint.
                PQDifBinaryElement CompressionStyleElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagCompressionStyleID),
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
                CompressionStyleElement.Data = CompressionStyle;
                PQDIFContainerCollection.Add(CompressionStyleElement);
            }

            //adding compression algorithm
            
            if (_IsCompress)
            {
                // The ID comes from the public property, which InitializeNewWrite set but a caller
                // may have replaced before this first container write.
                NumericScalar<uint> CompressionAlgorithm = new NumericScalar<uint>((uint)CompressionAlgorithmID);
                PQDifBinaryElement CompressionAlgorithmElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagCompressionAlgorithmID),
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
                CompressionAlgorithmElement.Data = CompressionAlgorithm;
                PQDIFContainerCollection.Add(CompressionAlgorithmElement);
            }

            //adding subject
            StringVector Subject = new StringVector(Container.Subject, true);
            // The remaining text fields follow the two compression scalars, each appended to both
            // the collection and the body in the same order.
            PQDifBinaryElement SubjectElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagSubject),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            SubjectElement.Data = Subject;
            PQDIFContainerCollection.Add(SubjectElement);
            PQDIFContainer.RecordBody.Add(SubjectElement.Data);

            //adding Security
            StringVector Security = new StringVector(Container.Security, true);
            PQDifBinaryElement SecurityElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagSecurity),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            SecurityElement.Data = Security;
            PQDIFContainerCollection.Add(SecurityElement);
            PQDIFContainer.RecordBody.Add(SecurityElement.Data);

            //adding Comments
            StringVector Comments = new StringVector(Container.Comments, true);
            PQDifBinaryElement CommentsElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagComments),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            CommentsElement.Data = Comments;
            PQDIFContainerCollection.Add(CommentsElement);
            PQDIFContainer.RecordBody.Add(CommentsElement.Data);

            //adding Keywords
            StringVector Keywords = new StringVector(Container.Keywords, true);
            PQDifBinaryElement KeywordsElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagKeywords),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            KeywordsElement.Data = Keywords;
            PQDIFContainerCollection.Add(KeywordsElement);
            PQDIFContainer.RecordBody.Add(KeywordsElement.Data);

            //adding Copyright
            StringVector Copyright = new StringVector(Container.Copyright, true);
            PQDifBinaryElement CopyrightElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagCopyright),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            CopyrightElement.Data = Copyright;
            PQDIFContainerCollection.Add(CopyrightElement);
            PQDIFContainer.RecordBody.Add(CopyrightElement.Data);

            //adding Notes
            StringVector Notes = new StringVector(Container.Notes, true);
            PQDifBinaryElement NotesElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagNotes),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            NotesElement.Data = Notes;
            PQDIFContainerCollection.Add(NotesElement);
            PQDIFContainer.RecordBody.Add(NotesElement.Data);

            //adding Trademarks
            StringVector Trademarks = new StringVector(Container.Trademarks, true);
            PQDifBinaryElement TrademarksElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagTrademarks),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            TrademarksElement.Data = Trademarks;
            PQDIFContainerCollection.Add(TrademarksElement);
            PQDIFContainer.RecordBody.Add(TrademarksElement.Data);

            //adding LastSavedBy
            StringVector LastSavedBy = new StringVector(Container.LastSavedBy, true);
            PQDifBinaryElement LastSavedByElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagLastSavedBy),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            LastSavedByElement.Data = LastSavedBy;
            PQDIFContainerCollection.Add(LastSavedByElement);
            PQDIFContainer.RecordBody.Add(LastSavedByElement.Data);

            //setting offsets and writing to the stream
            PQDIFContainer.SetOffsets();
            // SetOffsets runs only once the whole tree is built; WriteToBinary then emits header
            // and body at the writer's current position.
            PQDIFContainer.WriteToBinary(this);
            // Advances the running file offset by header plus data; with a header of H bytes and
            // 900 data bytes, _NextIndex goes from 0 to H + 900, where the next record is placed.
            _NextIndex += PQDIFContainer.RecordHeader.DataSize + PQDifUtils.HEADER_SIZE_IN_BYTES;
            // Later flushes return at the top of this method instead of writing another container.
            _IsContainerWrite = true;
        }

        /// <summary>
        /// Writes the data source record.
        /// </summary>
        /// <param name="DataSource">PQDIF data source record.</param>
        private void WriteDataSourceRecord(PQDIFDataSourceRecord DataSource)
        {
            // Consecutive PQDIFRecords that share a data source ID write it once; only the most
            // recent data source is remembered, so IDs A, A, B, A write A, B, A.
            if (_LastDataSourceRecord != null && _LastDataSourceRecord.PQDIFDataSourceRecordID == DataSource.PQDIFDataSourceRecordID)
            {
                return;
            }
            // Running byte count of what precedes the channel-definition tree in the body; it
            // becomes that tree's Offset below.
            int CountOfDSBipes = 0;
            // Data source records follow the writer's compression flag, unlike the container.
            PQDifBinaryRecord PQDIFDataSource = new PQDifBinaryRecord(_IsCompress);
            // Placed at the running offset that the previous record write left in _NextIndex.
            PQDIFDataSource.ExternalOffset = _NextIndex;
            PQDIFDataSource.RecordHeader = new PQDifBinaryRecordHeader(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagRecDataSource));
            // Sized from GetNumberOfParameters; the elements added below are eight always-present
            // ones, seven strings and the channel-definitions collection, plus up to four optional
            // ones, twelve at most.
            PQDifBinaryCollection PQDIFContainerCollection = new PQDifBinaryCollection((int)DataSource.GetNumberOfParameters());
            PQDIFDataSource.RecordBody.Add(PQDIFContainerCollection);
            // The top-level collection sits at the very start of the body.
            PQDIFContainerCollection.Offset = 0;
            //adding DataSourceTypeID
            if (DataSource.DataSourceTypeID.HasValue)
            {
                // Optional GUID items are written only when the nullable has a value; the stored
                // GUID is looked up from the enum value.
                PQDifBinaryElement DSTypeElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagDataSourceTypeID),
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_GUID);
                // DataSourceTypeToGuid maps the enum value to the GUID written to the file.
                DSTypeElement.Data = new GUIDScalar(PQDifUtils.DataSourceTypeToGuid(DataSource.DataSourceTypeID.Value));
                PQDIFContainerCollection.Add(DSTypeElement);
                PQDIFDataSource.RecordBody.Add(DSTypeElement.Data);
                CountOfDSBipes += DSTypeElement.Data.DataSize;
            }

            //adding VendorID
            if (DataSource.VendorID.HasValue)
            {
                PQDifBinaryElement VendorIDElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagVendorID),
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_GUID);
                // A new VendorID table is created and filled by PopulateVendorIDCollections on
                // every data source write, before the lookup.
                VendorID Vendor = new VendorID();
                Vendor.PopulateVendorIDCollections();
                VendorIDElement.Data = new GUIDScalar(Vendor.GetVendorGuid(DataSource.VendorID.Value));
                PQDIFContainerCollection.Add(VendorIDElement);
                PQDIFDataSource.RecordBody.Add(VendorIDElement.Data);
                CountOfDSBipes += VendorIDElement.Data.DataSize;
            }

            //adding Effective
            if (DataSource.Effective != DateTime.MinValue)
            {
                // DateTime.MinValue means no effective date; any other value is written as a
                // timestamp.
                DateTimeScalar EffectiveDate = new DateTimeScalar(DataSource.Effective);
                PQDifBinaryElement EffectiveElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagEffective),
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF);
                EffectiveElement.Data = EffectiveDate;
                PQDIFContainerCollection.Add(EffectiveElement);
                PQDIFDataSource.RecordBody.Add(EffectiveElement.Data);
                CountOfDSBipes += EffectiveElement.Data.DataSize;
            }

            //adding EquipmentID
            if (DataSource.EquipmentID.HasValue)
            {
                PQDifBinaryElement EquipmentIDElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagEquipmentID),
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_GUID);
                // The equipment table is built and populated here, the same way as the vendor
                // table.
                EquipmentID EquipmentID = new EquipmentID();
                EquipmentID.PopulateEquipmentCollection();
                EquipmentIDElement.Data = new GUIDScalar(EquipmentID.GetEquipmentGuid(DataSource.EquipmentID.Value));
                // AddElement adds the element and, when it is not embedded, its data, the same
                // pair of steps written out by hand for the other fields.
                AddElement(PQDIFDataSource, EquipmentIDElement, PQDIFContainerCollection);
                CountOfDSBipes += EquipmentIDElement.Data.DataSize;
            }

            //adding SerialNumberDS
            PQDifBinaryElement SerialNumberDSElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagSerialNumberDS),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            // The seven string fields from here on are written on every call, whatever their
            // content, and each adds its data size to the running count.
            SerialNumberDSElement.Data = new StringVector(DataSource.SerialNumberDS, true);
            PQDIFContainerCollection.Add(SerialNumberDSElement);
            PQDIFDataSource.RecordBody.Add(SerialNumberDSElement.Data);
            CountOfDSBipes += SerialNumberDSElement.Data.DataSize;

            //adding VersionDS
            PQDifBinaryElement VersionDSElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagVersionDS),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            VersionDSElement.Data = new StringVector(DataSource.VersionDS, true);
            PQDIFContainerCollection.Add(VersionDSElement);
            PQDIFDataSource.RecordBody.Add(VersionDSElement.Data);
            CountOfDSBipes += VersionDSElement.Data.DataSize;

            //adding NameDS
            PQDifBinaryElement NameDSElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagNameDS),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            NameDSElement.Data = new StringVector(DataSource.NameDS, true);
            PQDIFContainerCollection.Add(NameDSElement);
            PQDIFDataSource.RecordBody.Add(NameDSElement.Data);
            CountOfDSBipes += NameDSElement.Data.DataSize;

            //adding OwnerDS
            PQDifBinaryElement OwnerDSElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagOwnerDS),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            OwnerDSElement.Data = new StringVector(DataSource.OwnerDS, true);
            PQDIFContainerCollection.Add(OwnerDSElement);
            PQDIFDataSource.RecordBody.Add(OwnerDSElement.Data);
            CountOfDSBipes += OwnerDSElement.Data.DataSize;

            //adding LocationDS
            PQDifBinaryElement LocationDSElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagLocationDS),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            LocationDSElement.Data = new StringVector(DataSource.LocationDS, true);
            PQDIFContainerCollection.Add(LocationDSElement);
            PQDIFDataSource.RecordBody.Add(LocationDSElement.Data);
            CountOfDSBipes += LocationDSElement.Data.DataSize;

            //adding TimeZoneDS
            PQDifBinaryElement TimeZoneDSElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagTimeZoneDS),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            TimeZoneDSElement.Data = new StringVector(DataSource.TimeZoneDS, true);
            PQDIFContainerCollection.Add(TimeZoneDSElement);
            PQDIFDataSource.RecordBody.Add(TimeZoneDSElement.Data);
            CountOfDSBipes += TimeZoneDSElement.Data.DataSize;

            //adding customserfinfo
            PQDifBinaryElement CustomSourceInfoElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagCustomSourceInfo),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            CustomSourceInfoElement.Data = new StringVector(DataSource.CustomSourceInfo, true);
            PQDIFContainerCollection.Add(CustomSourceInfoElement);
            PQDIFDataSource.RecordBody.Add(CustomSourceInfoElement.Data);
            CountOfDSBipes += CustomSourceInfoElement.Data.DataSize;

            //adding one channel definition collection
            PQDifBinaryElement PQDIFChannelCollectionElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagChannelDefns),
                RecordType.Collection, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            // One child slot per channel definition; an empty list still produces the collection
            // element, with no children.
            PQDifBinaryCollection PQDIFChannelCollection = new PQDifBinaryCollection(DataSource.ChannelDefinitions.Count);
            // The running sum takes in this collection's own DataSize here and the top-level
            // collection's DataSize next, before being used as the Offset.
            CountOfDSBipes += PQDIFChannelCollection.DataSize;
            PQDIFChannelCollectionElement.Data = PQDIFChannelCollection;
            PQDIFContainerCollection.Add(PQDIFChannelCollectionElement);
            // The collection object itself is the body entry, added after the string and GUID data
            // blocks so it follows them.
            PQDIFDataSource.RecordBody.Add(PQDIFChannelCollection);

            //adding defenitions
            CountOfDSBipes += PQDIFContainerCollection.DataSize;
            // the next offset define
            PQDIFChannelCollection.Offset = CountOfDSBipes;
            // Each channel definition becomes a nested collection, with its series definitions
            // nested one level deeper; the body receives the collections in the order they are
            // visited.
            foreach (PQDIFOneChannelDefinition OneChannelDefCollection in DataSource.ChannelDefinitions)
            {
                //adding one channel collection
                PQDifBinaryElement PQDIFOneChannelCollectionElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagOneChannelDefn),
                    RecordType.Collection, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
                // Added with true; the child collection's Offset is read from this element's Link
                // only after the Add call, the order kept for every nested collection in this
                // class.
                PQDIFChannelCollection.Add(PQDIFOneChannelCollectionElement, true);
                //creating new collection
                int gobalParameters = ONE_CHANNEL_DEFINITION_PARAMETERS_COUNT;
                //if not exist two parameters
                if (!OneChannelDefCollection.QuantityMeasured.HasValue)
                {
                    // QuantityMeasured is written by FillChannelAttributes only when it has a
                    // value, so its slot is dropped here when it has none.
                    gobalParameters--;
                }
                if (!OneChannelDefCollection.Phase.HasValue)
                {
                    gobalParameters--;
                }
                // Five slots cover QuantityMeasured, ChannelName, Phase, QuantityTypeID and the
                // series-definitions element; e.g. a channel with neither QuantityMeasured nor
                // Phase gets 3.
                PQDifBinaryCollection PQDIFOneChannelCollection = new PQDifBinaryCollection(gobalParameters);
                // The channel's collection starts at the link its element received from the Add
                // above.
                PQDIFOneChannelCollection.Offset = PQDIFOneChannelCollectionElement.Link;
                // The child collection enters the body before the attribute data blocks that
                // FillChannelAttributes appends.
                PQDIFDataSource.RecordBody.Add(PQDIFOneChannelCollection);
                PQDIFOneChannelCollectionElement.Data = PQDIFOneChannelCollection;

                //filing channel attributes
                FillChannelAttributes(PQDIFDataSource, OneChannelDefCollection, PQDIFOneChannelCollection);

                //adding series defenitions element
                PQDifBinaryElement PQDIFSeriesCollectionElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagSeriesDefns),
                    RecordType.Collection, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
                // The series-definitions element is the last entry of the channel collection, so
                // the collection's end offset is complete when read below.
                PQDIFOneChannelCollection.Add(PQDIFSeriesCollectionElement);

                // One slot per series definition of this channel.
                PQDifBinaryCollection PQDIFSeriesDefsCollection = new PQDifBinaryCollection(OneChannelDefCollection.SeriesDefinitions.Count, true);
                PQDIFSeriesCollectionElement.Data = PQDIFSeriesDefsCollection;
                // can't set the offset before calculate the collection size
                PQDIFSeriesDefsCollection.Offset = PQDIFOneChannelCollection.EndOfCollectionOffset;
                // Added to the body ahead of the per-series collections created in the inner loop.
                PQDIFDataSource.RecordBody.Add(PQDIFSeriesDefsCollection);

                // The five optional items below, units, value type, characteristic, storage method
                // and nominal quantity, match ONE_SERIES_DEFINITION_PARAMETERS_COUNT; the
                // collection size comes from GetNumberOfParameters.
                foreach (PQDIFOneSeriesDefinition OneSeriesDefCollection in OneChannelDefCollection.SeriesDefinitions)
                {
                    //adding one series collection
                    PQDifBinaryElement PQDIFOneSeriesCollectionElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagOneSeriesDefn),
                        RecordType.Collection, PhysicalDataType.ID_PHYS_TYPE_CHAR1);

                    //creating new collection
                    PQDifBinaryCollection PQDIFOneSeriesCollection = new PQDifBinaryCollection(OneSeriesDefCollection.GetNumberOfParameters());
                    PQDIFOneSeriesCollectionElement.Data = PQDIFOneSeriesCollection;
                    PQDIFSeriesDefsCollection.Add(PQDIFOneSeriesCollectionElement, true);
                    // As with the channel collection, the series collection's Offset comes from
                    // the element's Link after the Add.
                    PQDIFOneSeriesCollection.Offset = PQDIFOneSeriesCollectionElement.Link;
                    PQDIFDataSource.RecordBody.Add(PQDIFOneSeriesCollection);

                    //adding the parameters
                    if (OneSeriesDefCollection.QuantityUnits.HasValue)
                    {
                        // Units and storage method are embedded uint scalars, so only the
                        // collection receives them; the GUID items below also get their data
                        // appended to the body.
                        PQDifBinaryElement QuantityUnitsIDElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagQuantityUnitsID),
                            RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
                        QuantityUnitsIDElement.Data = new NumericScalar<uint>((uint)OneSeriesDefCollection.QuantityUnits.Value);
                        PQDIFOneSeriesCollection.Add(QuantityUnitsIDElement);
                    }

                    if (OneSeriesDefCollection.ValueTypeID.HasValue)
                    {
                        PQDifBinaryElement ValueTypeIDElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagValueTypeID),
                            RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_GUID);
                        // The value-type table is built and populated for each series before its
                        // GUID lookup.
                        SeriesValueType ValType = new SeriesValueType();
                        ValType.PopulateSeriesValueTypeCollection();
                        ValueTypeIDElement.Data = new GUIDScalar(ValType.GetSeriesValueTypeGuid(OneSeriesDefCollection.ValueTypeID.Value));
                        PQDIFOneSeriesCollection.Add(ValueTypeIDElement);
                        PQDIFDataSource.RecordBody.Add(ValueTypeIDElement.Data);
                    }

                    if (OneSeriesDefCollection.QuantityCharacteristicID.HasValue)
                    {
                        PQDifBinaryElement QuantityCharacteristicIDElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagQuantityCharacteristicID),
                            RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_GUID);
                        // Same per-series table build as the value type, for the characteristic
                        // GUID.
                        QuantityCharacteristicID QuantityChID = new QuantityCharacteristicID();
                        QuantityChID.PopulateQuantityCharacteristicCollection();
                        QuantityCharacteristicIDElement.Data = new GUIDScalar(QuantityChID.GetQuantityCharacteristicGuid(OneSeriesDefCollection.QuantityCharacteristicID.Value));
                        PQDIFOneSeriesCollection.Add(QuantityCharacteristicIDElement);
                        PQDIFDataSource.RecordBody.Add(QuantityCharacteristicIDElement.Data);
                    }

                    if (OneSeriesDefCollection.SeriesMethod.HasValue)
                    {
                        PQDifBinaryElement SeriesMethodElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagStorageMethodID),
                            RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
                        SeriesMethodElement.Data = new NumericScalar<uint>((uint)OneSeriesDefCollection.SeriesMethod.Value);
                        PQDIFOneSeriesCollection.Add(SeriesMethodElement);
                    }

                    // NaN means no nominal quantity; any other value, including 0, is written as
                    // an embedded double.
                    if (!double.IsNaN(OneSeriesDefCollection.SeriesNominalQuantity))
                    {
                        PQDifBinaryElement NominalQuantityElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagSeriesNominalQuantity),
                            RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_REAL8, true);
                        NominalQuantityElement.Data = new NumericScalar<double>(OneSeriesDefCollection.SeriesNominalQuantity);
                        PQDIFOneSeriesCollection.Add(NominalQuantityElement);
                    }
                }//foreach
            }//foreach

            //setting offsets and writing to the stream
            PQDIFDataSource.SetOffsets();
            // The whole data source, with all channel and series definitions, goes out as one
            // record.
            PQDIFDataSource.WriteToBinary(this);
            // _NextIndex moves past this record so the monitor or observation written next gets
            // the correct ExternalOffset.
            _NextIndex += PQDIFDataSource.RecordHeader.DataSize + PQDifUtils.HEADER_SIZE_IN_BYTES;
            // Remembered for the duplicate check at the top of the next call.
            _LastDataSourceRecord = DataSource;
        }

        /// <summary>
        /// Writes the monitor record.
        /// </summary>
        /// <param name="Monitor">PQDIF Monitor.</param>
        private void WriteMonitorRecord(PQDIFMonitorRecord Monitor)
        {
            // Skips a monitor whose ID equals the last one written, so a monitor repeated across
            // consecutive PQDIFRecords is written once.
            if (_LastMonitorRecord != null && _LastMonitorRecord.PQDIFMonitorRecordID == Monitor.PQDIFMonitorRecordID)
            {
                return;
            }

            if (Monitor == null)
            {
                return;
            }

            // Monitor records follow the writer's compression flag and sit at the current running
            // offset.
            PQDifBinaryRecord PQDIFMonitorRecordBinary = new PQDifBinaryRecord(_IsCompress);
            PQDIFMonitorRecordBinary.ExternalOffset = _NextIndex;
            PQDIFMonitorRecordBinary.RecordHeader = new PQDifBinaryRecordHeader(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagRecMonitorSettings));

            //creating collection to hold the data
            PQDifBinaryCollection PQDIFMonitorCollection = new PQDifBinaryCollection(Monitor.GetNumberOfParameters());
            // Sized by GetNumberOfParameters over seven possible items: effective, installed and
            // removed times, use-calibration and use-transducer flags, nominal frequency and the
            // channel-settings array, which is always present.
            PQDIFMonitorRecordBinary.RecordBody.Add(PQDIFMonitorCollection);

            // A PQZDateTime equal to MinValue marks an absent time; present ones are converted
            // through their tick count into a DateTime timestamp.
            if (Monitor.Effective != TelroLor.PQZDateTime.MinValue)
            {
                // TicksDateTimeFormat supplies the DateTime tick count for the conversion.
                DateTimeScalar TimeEffectiveDate = new DateTimeScalar(new DateTime(Monitor.Effective.TicksDateTimeFormat));
                PQDifBinaryElement TimeEffectiveDateElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagEffective),
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF);
                TimeEffectiveDateElement.Data = TimeEffectiveDate;
                PQDIFMonitorCollection.Add(TimeEffectiveDateElement);
                PQDIFMonitorRecordBinary.RecordBody.Add(TimeEffectiveDateElement.Data);
            }

            // Installed and removed times follow the same MinValue test and tick conversion as the
            // effective time.
            if (Monitor.TimeInstalled != TelroLor.PQZDateTime.MinValue)
            {
                DateTimeScalar TimeInstalledDate = new DateTimeScalar(new DateTime(Monitor.TimeInstalled.TicksDateTimeFormat));
                PQDifBinaryElement TimeInstalledDateElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagTimeInstalled),
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF);
                TimeInstalledDateElement.Data = TimeInstalledDate;
                PQDIFMonitorCollection.Add(TimeInstalledDateElement);
                PQDIFMonitorRecordBinary.RecordBody.Add(TimeInstalledDateElement.Data);
            }

            if (Monitor.TimeRemoved != TelroLor.PQZDateTime.MinValue)
            {
                DateTimeScalar TimeRemovedDate = new DateTimeScalar(new DateTime(Monitor.TimeRemoved.TicksDateTimeFormat));
                PQDifBinaryElement TimeRemovedDateElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagTimeRemoved),
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF);
                TimeRemovedDateElement.Data = TimeRemovedDate;
                PQDIFMonitorCollection.Add(TimeRemovedDateElement);
                PQDIFMonitorRecordBinary.RecordBody.Add(TimeRemovedDateElement.Data);
            }

            if (Monitor.UseCalibration.HasValue)
            {
                PQDifBinaryElement ElementUseCalibration = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagUseCalibration),
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_BOOLEAN4, true);

                // Booleans are stored as 0 or 1 in an Int64 scalar, with the element typed
                // BOOLEAN4 and embedded; true gives 1, false gives 0.
                int SCALARUse = 0;
                if (Monitor.UseCalibration.Value)
                {
                    SCALARUse = 1;
                }
                ElementUseCalibration.Data = new NumericScalar<Int64>(SCALARUse);
                PQDIFMonitorCollection.Add(ElementUseCalibration);
            }

            if (Monitor.UseTransducer.HasValue)
            {
                PQDifBinaryElement ElementUseTransducer = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagUseTransducer),
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_BOOLEAN4, true);

                // Same 0 or 1 encoding as the calibration flag.
                int SCALARUse = 0;
                if (Monitor.UseTransducer.Value)
                {
                    SCALARUse = 1;
                }
                ElementUseTransducer.Data = new NumericScalar<Int64>(SCALARUse);
                PQDIFMonitorCollection.Add(ElementUseTransducer);
            }

            // NaN means no nominal frequency; any other value is written as an embedded double.
            if (!double.IsNaN(Monitor.NominalFrequency))
            {
                PQDifBinaryElement ElementNominalFrequency = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagNominalFrequency),
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_REAL8, true);
                ElementNominalFrequency.Data = new NumericScalar<double>(Monitor.NominalFrequency);
                PQDIFMonitorCollection.Add(ElementNominalFrequency);
            }

            // add ChannelSettingsCollection
            PQDifBinaryElement PQDIFChannelSettingsCollectionElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagChannelSettingsArray), PQDif.Common.RecordType.Collection, PQDif.Common.ID.PhysicalDataType.ID_N_A);
            // One slot per channel setting; the array element itself is written even when there
            // are no settings.
            PQDifBinaryCollection PQDIFChannelSettingsCollection = new PQDifBinaryCollection(Monitor.ChannelSettingsCollection.Count);
            PQDIFChannelSettingsCollectionElement.Data = PQDIFChannelSettingsCollection;
            // AddElement appends the array collection to the body as its data, since the element
            // is not embedded.
            AddElement(PQDIFMonitorRecordBinary, PQDIFChannelSettingsCollectionElement, PQDIFMonitorCollection);
            // Read after the array element, the last item of the monitor collection, is added; the
            // settings array starts where the monitor collection ends.
            PQDIFChannelSettingsCollection.Offset = PQDIFMonitorCollection.EndOfCollectionOffset;

            // Position counter used as each setting's ChannelDefnIdx: the first setting is tied to
            // channel definition 0, the second to 1, and so on, so settings must follow the data
            // source's channel-definition order.
            uint ChannelDef = 0;
            foreach (PQDIFOneChannelSetting ChannelSettigs in Monitor.ChannelSettingsCollection)
            {
                // add ChannelSettings
                PQDifBinaryElement PQDIFOneChannelSettingsCollectionElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagOneChannelSetting), PQDif.Common.RecordType.Collection, PQDif.Common.ID.PhysicalDataType.ID_N_A);
                // Three slots: ChannelDefnIdx always, plus TriggerLow and TriggerHigh when not
                // NaN; e.g. only TriggerHigh set gives 2.
                int CountParam = ONE_CHANNEL_SETTING_PARAMETERS_COUNT;
                if (Double.IsNaN(ChannelSettigs.TriggerHigh))
                {
                    CountParam--;
                }
                if (Double.IsNaN(ChannelSettigs.TriggerLow))
                {
                    CountParam--;
                }
                PQDifBinaryCollection PQDIFOneChannelSettingsCollection = new PQDifBinaryCollection(CountParam);
                PQDIFOneChannelSettingsCollectionElement.Data = PQDIFOneChannelSettingsCollection;
                // Embedded-collection add so the element gets a Link, which becomes the child's
                // Offset on the next line.
                AddElement(PQDIFMonitorRecordBinary, PQDIFOneChannelSettingsCollectionElement, PQDIFChannelSettingsCollection, true);
                PQDIFOneChannelSettingsCollection.Offset = PQDIFOneChannelSettingsCollectionElement.Link;

                // add ChannelDefnIdx
                PQDifBinaryElement ElementChannelDefnIdx = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagChannelDefnIdx),
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
                // The index comes from the setting's position in the collection, not from the
                // setting object.
                ElementChannelDefnIdx.Data = new NumericScalar<uint>(ChannelDef);
                AddElement(PQDIFMonitorRecordBinary, ElementChannelDefnIdx, PQDIFOneChannelSettingsCollection);

                // Each trigger level is written only when not NaN, low before high, as embedded
                // doubles.
                if (!double.IsNaN(ChannelSettigs.TriggerLow))
                {
                    // add TriggerLow
                    PQDifBinaryElement ElementTriggerLow = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagTriggerLow),
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_REAL8, true);
                    ElementTriggerLow.Data = new NumericScalar<double>(ChannelSettigs.TriggerLow);
                    AddElement(PQDIFMonitorRecordBinary, ElementTriggerLow, PQDIFOneChannelSettingsCollection);
                }

                if (!double.IsNaN(ChannelSettigs.TriggerHigh))
                {
                    // add TriggerHigh
                    PQDifBinaryElement ElementTriggerHigh = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagTriggerHigh),
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_REAL8, true);
                    ElementTriggerHigh.Data = new NumericScalar<double>(ChannelSettigs.TriggerHigh);
                    AddElement(PQDIFMonitorRecordBinary, ElementTriggerHigh, PQDIFOneChannelSettingsCollection);
                }

                // Incremented for every setting, including those without triggers, so indexes stay
                // aligned with positions.
                ChannelDef++;
            }

            // Offsets are fixed only after every channel setting has been added.
            PQDIFMonitorRecordBinary.SetOffsets();
            // write the record into stream 
            PQDIFMonitorRecordBinary.WriteToBinary(this);
            //calculate the next record offset
            _NextIndex += PQDIFMonitorRecordBinary.RecordHeader.DataSize + PQDifUtils.HEADER_SIZE_IN_BYTES;

            // Remembered for the duplicate check at the top of the next call.
            _LastMonitorRecord = Monitor;
        }//WriteMonitorRecord

        /// <summary>
        /// Writes the observation record.
        /// </summary>
        /// <param name="Observation">PQDIF observation records.</param>
        /// <param name="IsLast">Is last observation record.</param>
        private void WriteObservationRecord(PQDIFObservationRecord Observation, bool IsLast)
        {
            // Any failure is rethrown as one Exception with a fixed message and the original
            // exception as InnerException.
            try
            {
                // create observation by data in PQDIFObservationRecord
                PQDifBinaryRecord PQDIFObservationRecord = new PQDifBinaryRecord(_IsCompress, IsLast);
                PQDIFObservationRecord.ExternalOffset = _NextIndex;
                PQDIFObservationRecord.RecordHeader = new PQDifBinaryRecordHeader(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagRecObservation));

                //creating collection to hold the data
                PQDifBinaryCollection PQDIFObservationCollection = new PQDifBinaryCollection(Observation.GetNumberOfParameters());
                // Sized by GetNumberOfParameters over ten possible items: name, creation, start
                // and trigger times, trigger method, disturbance category, the two serials,
                // channel-trigger indexes and the channel-instances collection, which is always
                // present.
                PQDIFObservationRecord.RecordBody.Add(PQDIFObservationCollection);
                // The top-level collection starts the body, as in the data source record.
                PQDIFObservationCollection.Offset = 0;
                // adding ObservationName
                if (!String.IsNullOrEmpty(Observation.ObservationName))
                {
                    // A null or empty observation name is left out.
                    PQDifBinaryElement ElementObservationName = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagObservationName),
                        RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
                    ElementObservationName.Data = new StringVector(Observation.ObservationName, true);

                    AddElement(PQDIFObservationRecord, ElementObservationName, PQDIFObservationCollection);
                }

                // adding TimeCreate
                if (Observation.TimeCreate != TelroLor.PQZDateTime.MinValue)
                {
                    PQDifBinaryElement ElementTimeCreate = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagTimeCreate),
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF);
                    // Converted from the PQZDateTime tick count into a DateTime before being
                    // stored as a timestamp.
                    DateTime tmpTimeCreate = new DateTime(Observation.TimeCreate.TicksDateTimeFormat);
                    ElementTimeCreate.Data = new DateTimeScalar(tmpTimeCreate);

                    AddElement(PQDIFObservationRecord, ElementTimeCreate, PQDIFObservationCollection);
                }

                // adding TimeStart
                if (Observation.TimeStart != TelroLor.PQZDateTime.MinValue)
                {
                    PQDifBinaryElement ElementTimeStart = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagTimeStart),
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF);
                    DateTime tmpTimeStart = new DateTime(Observation.TimeStart.TicksDateTimeFormat);
                    ElementTimeStart.Data = new DateTimeScalar(tmpTimeStart);

                    AddElement(PQDIFObservationRecord, ElementTimeStart, PQDIFObservationCollection);
                }

                //adding TriggerMethod
                if (Observation.TriggerMethod.HasValue)
                {
                    PQDifBinaryElement ElementTriggerMethodID = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagTriggerMethodID),
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
                    // The trigger method enum is stored as its uint value in an embedded scalar.
                    ElementTriggerMethodID.Data = new NumericScalar<UInt32>((UInt32)Observation.TriggerMethod.Value);
                    AddElement(PQDIFObservationRecord, ElementTriggerMethodID, PQDIFObservationCollection);
                }

                if (Observation.TimeTriggered != TelroLor.PQZDateTime.MinValue)
                {
                    // add TimeTriggered
                    PQDifBinaryElement ElementTimeTriggered = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagTimeTriggered),
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF);
                    DateTime tmpTimeTriggered = new DateTime(Observation.TimeTriggered.TicksDateTimeFormat);
                    ElementTimeTriggered.Data = new DateTimeScalar(tmpTimeTriggered);
                    AddElement(PQDIFObservationRecord, ElementTimeTriggered, PQDIFObservationCollection);
                }

                //adding DisturbanceCategory
                if (Observation.DisturbanceCategoryID.HasValue)
                {
                    PQDifBinaryElement ElementDisturbanceCategoryID = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagDisturbanceCategoryID),
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_GUID);

                    // The disturbance category table is built and populated per observation before
                    // the GUID lookup.
                    DisturbanceCategoryID DC_ID = new DisturbanceCategoryID();
                    DC_ID.PopulateDisturbanceCategoryCollection();
                    ElementDisturbanceCategoryID.Data = new GUIDScalar(DC_ID.GetDisturbanceCategoryGuid(Observation.DisturbanceCategoryID.Value));
                    AddElement(PQDIFObservationRecord, ElementDisturbanceCategoryID, PQDIFObservationCollection);
                }

                //adding ObservationSerial
                if (Observation.ObservationSerial.HasValue)
                {
                    PQDifBinaryElement ElementObservationSerial = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagObservationSerial),
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
                    // Serial numbers are embedded uint scalars written only when set.
                    ElementObservationSerial.Data = new NumericScalar<UInt32>(Observation.ObservationSerial.Value);
                    AddElement(PQDIFObservationRecord, ElementObservationSerial, PQDIFObservationCollection);
                }

                // adding ObservationAggregationSerial
                if (Observation.ObservationAggregationSerial.HasValue)
                {
                    PQDifBinaryElement ElementObservationAggregationSerial = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagObservationAggregationSerial),
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
                    ElementObservationAggregationSerial.Data = new NumericScalar<UInt32>(Observation.ObservationAggregationSerial.Value);
                    AddElement(PQDIFObservationRecord, ElementObservationAggregationSerial, PQDIFObservationCollection);
                }

                // adding ChannelTriggerIdx
                if (Observation.ChannelTriggerIdx.Count > 0)
                {
                    // Written only when at least one trigger index exists; the list becomes a uint
                    // vector.
                    PQDifBinaryElement ElementChannelTriggerIdx = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagChannelTriggerIdx),
                        RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4);
                    ElementChannelTriggerIdx.Data = new UIntVector(Observation.ChannelTriggerIdx);
                    AddElement(PQDIFObservationRecord, ElementChannelTriggerIdx, PQDIFObservationCollection);
                }

                // adding ChannelInstancesCollection
                PQDifBinaryElement PQDIFChannelInstancesCollectionElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagChannelInstances),
                    PQDif.Common.RecordType.Collection, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
                // Sized by total instances, where each group entry counts separately; see
                // CalculateTotalChannelInstances.
                PQDifBinaryCollection PQDIFChannelsCollection = new PQDifBinaryCollection(CalculateTotalChannelInstances(Observation.ChannelInstancesCollection), true);
                PQDIFChannelInstancesCollectionElement.Data = PQDIFChannelsCollection;
                AddElement(PQDIFObservationRecord, PQDIFChannelInstancesCollectionElement, PQDIFObservationCollection);
                // Read after the channel-instances element, the last item of the observation
                // collection, is added.
                PQDIFChannelsCollection.Offset = PQDIFObservationCollection.EndOfCollectionOffset;

                //adding OneChannelInstanse
                foreach (PQDIFOneChannelInstance OneChannelInstanceCollection in Observation.ChannelInstancesCollection)
                {
                    // if channel is not group type
                    if (!OneChannelInstanceCollection.IsGroupParameter)
                    {
                        // GroupCode is null
                        int? GroupCode = null;
                        // -1 means no group, and the instance is written without ChannelGroupID;
                        // any other value is written as its group ID.
                        if (OneChannelInstanceCollection.ChannelGroupID != -1)
                        {
                            GroupCode = OneChannelInstanceCollection.ChannelGroupID;
                        }
                        // add one instance of channel
                        AddOneChannelInstanse(PQDIFObservationRecord, PQDIFChannelsCollection, (int)OneChannelInstanceCollection.ChannelDefnIdx,
                            OneChannelInstanceCollection.ElmementSeriesInstaces, GroupCode);
                    }
                    // if channel consists from many others (for group harmonics)
                    else
                    {
                        // all other channels that consists this type of channel
                        foreach (KeyValuePair<int, PQDIFSeriesInstaces> CollectionGroupData in OneChannelInstanceCollection.GroupDataCollection)
                        {
                            // A group parameter writes one channel instance per entry of
                            // GroupDataCollection, each with the group's ChannelDefnIdx, that
                            // entry's series and the dictionary key as its group ID.
                            AddOneChannelInstanse(PQDIFObservationRecord, PQDIFChannelsCollection, (int)OneChannelInstanceCollection.ChannelDefnIdx,
                                CollectionGroupData.Value, CollectionGroupData.Key);
                        }
                    }
                }//foreach OneChannelInstanseCollection

                // Offsets and the header's link are computed here, before the last-record override
                // below.
                PQDIFObservationRecord.SetOffsets();
                if (IsLast)
                {
                    // The zero link is set after SetOffsets and before WriteToBinary, so the
                    // record written ends the chain.
                    PQDIFObservationRecord.RecordHeader.LinkToNexRecord = 0;
                }
                PQDIFObservationRecord.WriteToBinary(this);
                // Advances the running offset past this observation for the next record.
                _NextIndex += PQDIFObservationRecord.RecordHeader.DataSize + PQDifUtils.HEADER_SIZE_IN_BYTES;
                //We provide sufficient information during record creation (IsLast parameter).
                if (IsLast)
                {
                    // When appending, relinks the old last record to the first record of this
                    // session; for a writer that never found existing data it does nothing.
                    UpdateLastRecord();
                }
            }
            catch (Exception ex)
            {
                // The message is fixed; the cause stays available as the inner exception.
                throw new Exception("Fail to write PQDIF observation data!", ex);
            }
        }

        //calculate how much channels we do have.
        private int CalculateTotalChannelInstances(PQDIFChannelInstances ChannelInstancesCollection)
        {
            // Counts the channel-instance slots AddOneChannelInstanse will fill: 1 for a plain
            // instance and one per group entry; e.g. two plain instances and a group of 3 give 5.
            int totalChannels = 0;
            // for all OneChannelInstanceCollections in collection
            foreach (PQDIFOneChannelInstance OneChannelInstanceCollection in ChannelInstancesCollection)
            {
                // if channel has groups
                if (OneChannelInstanceCollection.IsGroupParameter)
                {
                    // all other channels that consists this type of channel
                    totalChannels += OneChannelInstanceCollection.GroupDataCollection.Count;
                }
                else
                {
                    totalChannels++;
                }
            }//foreach OneChannelInstanseCollection
            // 0 for an empty collection, which still yields an empty channel-instances element.
            return totalChannels;
        }
        #endregion

        #region HELPERS
        /// <summary>
        /// Find PQDIF container offset in stream.
        /// </summary>
        /// <param name="stream">PQDIF file as stream.</param>
        /// <param name="recordSize">Return variable with container size.</param>
        /// <returns>Return an offset container.</returns>
        private int FindLastRecordOffset(Stream stream, out int recordSize)
        {
            #region ERRORS

            // A null stream is rejected before any state is touched.
            if (stream == null)
            { throw new ArgumentNullException("stream"); }

            #endregion

            // Holds one record header; the next-record link and data size are read from fixed
            // offsets within it.
            byte[] buffer = new byte[PQDifUtils.HEADER_SIZE_IN_BYTES];
            int offset = 0;
            // -1 remains when the stream is empty or unreadable, or when a failure occurs before
            // the last record is reached.
            recordSize = -1;
            // save stream position
            long savStreamPos = stream.Position;
            try
            {
                // The walk starts with the first record, at position 0.
                stream.Position = 0;
                // Loops once per record in the chain until a record's link does not point inside
                // the stream.
                while (stream.CanRead && stream.Length > 0)
                {
                    //read the record file header
                    stream.Read(buffer, 0, PQDifUtils.HEADER_SIZE_IN_BYTES);
                    // The read moves the position forward; stepping back keeps it at the start of
                    // the current record.
                    stream.Position -= PQDifUtils.HEADER_SIZE_IN_BYTES;

                    // The 32-bit link to the next record, read at PQDifUtils.NEXT_RECORD_OFFSET
                    // within the header.
                    int nextRecordOffset = BitConverter.ToInt32(buffer, PQDifUtils.NEXT_RECORD_OFFSET);
                    //last record
                    if (0 >= nextRecordOffset || nextRecordOffset >= int.MaxValue || nextRecordOffset >= stream.Length)
                    {
                        // A link that is zero, negative or at or past the stream length marks the
                        // last record; its size is its data size plus the header, e.g. a data size
                        // of 500 gives 500 plus HEADER_SIZE_IN_BYTES.
                        recordSize = BitConverter.ToInt32(buffer, PQDifUtils.DATA_SIZE_OFFSET) + PQDifUtils.HEADER_SIZE_IN_BYTES;
                        break;
                    }
                    else
                    {
                        // offset holds the start of the record being examined, so after the break
                        // it is the last record's start.
                        offset = nextRecordOffset;
                    }
                    //move to record type offset
                    stream.Position = offset;
                }
            }
            catch (Exception ex)
            {
                // Errors are traced and swallowed; the offset reached so far is returned, and
                // recordSize may still be -1.
                System.Diagnostics.Trace.WriteLine(ex);
            }
            finally
            {
                try
                {
                    // The caller's stream position is restored whatever happened during the walk.
                    stream.Position = savStreamPos;
                }
                catch (Exception ex)
                {
                    Trace.TraceError("PQDifWriter.FindLastRecordOffset {0}", ex);
                }
            }

            // 0 means the first record is the last one or the stream is empty.
            return offset;
        }

        /// <summary>
        /// Fills the channel attributes.
        /// </summary>
        /// <param name="DataSourceRecord">PQDIF data source record.</param>
        /// <param name="OneChannelDefCollection">Collection with one channel.</param>
        /// <param name="OneChannelDataCollection">Collection with one channel data.</param>
        private void FillChannelAttributes(PQDifBinaryRecord DataSourceRecord, PQDIFOneChannelDefinition OneChannelDefCollection,
            PQDifBinaryCollection OneChannelDataCollection)
        {

            // Adds up to four attributes to the channel collection in this order:
            // QuantityMeasured, ChannelName, Phase, QuantityTypeID; the caller adds the
            // series-definitions element after them.
            if (OneChannelDefCollection.QuantityMeasured.HasValue)
            {
                PQDifBinaryElement ElementQuantityCharacteristicID = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagQuantityMeasuredID),
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
                // Embedded uint, so no body data is appended for it.
                ElementQuantityCharacteristicID.Data = new NumericScalar<UInt32>((uint)OneChannelDefCollection.QuantityMeasured.Value);
                OneChannelDataCollection.Add(ElementQuantityCharacteristicID);
            }

            PQDifBinaryElement ElementChannelName = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagChannelName),
                RecordType.Vector, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            ElementChannelName.Data = new StringVector(OneChannelDefCollection.ChannelName, true);
            OneChannelDataCollection.Add(ElementChannelName);
            // The name's string data goes into the data source body.
            DataSourceRecord.RecordBody.Add(ElementChannelName.Data);

            if (OneChannelDefCollection.Phase.HasValue)
            {
                PQDifBinaryElement ElementPhaseID = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagPhaseID),
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
                // Phase is stored as its uint enum value, embedded like QuantityMeasured.
                ElementPhaseID.Data = new NumericScalar<UInt32>((uint)OneChannelDefCollection.Phase.Value);
                OneChannelDataCollection.Add(ElementPhaseID);
            }

            PQDifBinaryElement ElementQuantityTypeID = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagQuantityTypeID),
                RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_GUID);
            QuantityTypeID QuantityTypeID = new QuantityTypeID();
            QuantityTypeID.PopulateQuantityTypeCollection();
            // QuantityTypeID must have a value: reading Value on an empty nullable throws
            // InvalidOperationException.
            ElementQuantityTypeID.Data = new GUIDScalar(QuantityTypeID.GetQuantityTypeGuid(OneChannelDefCollection.QuantityTypeID.Value));
            OneChannelDataCollection.Add(ElementQuantityTypeID);
            // The GUID data block is appended to the body, as with other GUID elements.
            DataSourceRecord.RecordBody.Add(ElementQuantityTypeID.Data);
        }

        /// <summary>
        /// Adds the one channel instanse.
        /// </summary>
        /// <param name="pqdifObservationRecord">The observation.</param>
        /// <param name="channelInstancesCollection">The channel.</param>
        /// <param name="defIndex">Index of parameter in defenition collection.</param>
        /// <param name="seriesInstaces">Series instances.</param>
        /// <param name="GroupCode">The group ID.</param>
        private void AddOneChannelInstanse(PQDifBinaryRecord pqdifObservationRecord, PQDifBinaryCollection channelInstancesCollection,
            int defIndex, PQDIFSeriesInstaces seriesInstaces, int? GroupCode)
        {
            //  adding OneChannelInstanse collection element
            PQDifBinaryElement PQDIFChannelInstanseCollectionElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagOneChannelInst),
                PQDif.Common.RecordType.Collection, PhysicalDataType.ID_PHYS_TYPE_CHAR1);
            // Two slots for ChannelDefnIdx and the series-instances element, plus one for
            // ChannelGroupID when a group is given; e.g. group 4 gives 3.
            int NumberOfParam = 2;

            if (GroupCode.HasValue)
            {
                NumberOfParam++;
            }

            PQDifBinaryCollection PQDIFChannelInstanseCollection = new PQDifBinaryCollection(NumberOfParam);

            PQDIFChannelInstanseCollectionElement.Data = PQDIFChannelInstanseCollection;
            // Added to the channel-instances collection as an embedded-collection child, so its
            // Link gives this instance's Offset.
            AddElement(pqdifObservationRecord, PQDIFChannelInstanseCollectionElement, channelInstancesCollection, true);
            PQDIFChannelInstanseCollection.Offset = PQDIFChannelInstanseCollectionElement.Link;

            // adding ChannelGroupID
            if (GroupCode.HasValue)
            {
                PQDifBinaryElement ChannelGroupID = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagChannelGroupID),
                    RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_INTEGER2, true);
                // The group ID is narrowed to Int16; outside -32768 to 32767 the unchecked cast
                // wraps, e.g. 40000 becomes -25536.
                ChannelGroupID.Data = new NumericScalar<Int16>((Int16)GroupCode.Value);
                AddElement(pqdifObservationRecord, ChannelGroupID, PQDIFChannelInstanseCollection);
            }

            // adding ChannelDefnIdx
            PQDifBinaryElement PQDIFChannelDefnIdx = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagChannelDefnIdx),
                RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
            // defIndex, the position of the channel definition in the data source, is stored as
            // uint.
            PQDIFChannelDefnIdx.Data = new NumericScalar<UInt32>((UInt32)defIndex);
            AddElement(pqdifObservationRecord, PQDIFChannelDefnIdx, PQDIFChannelInstanseCollection);

            //adding series collections
            PQDifBinaryElement PQDIFSeriesCollectionElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagSeriesInstances),
                PQDif.Common.RecordType.Collection, PhysicalDataType.ID_N_A);
            // One slot per series instance of this channel.
            PQDifBinaryCollection PQDIFSeriesInstanseCollection = new PQDifBinaryCollection(seriesInstaces.Count, true);
            PQDIFSeriesCollectionElement.Data = PQDIFSeriesInstanseCollection;
            AddElement(pqdifObservationRecord, PQDIFSeriesCollectionElement, PQDIFChannelInstanseCollection);
            // Read after the series-instances element, the last item of this instance, is added.
            PQDIFSeriesInstanseCollection.Offset = PQDIFChannelInstanseCollection.EndOfCollectionOffset;

            // One nested collection per series instance, sized by NumberOfValidParameters over the
            // up to six items added below.
            for (int indexOfCollections = 0; indexOfCollections < seriesInstaces.Count; indexOfCollections++)
            {
                PQDifBinaryElement PQDIFOneSeriesInstanseCollectionElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagOneSeriesInstance),
                    PQDif.Common.RecordType.Collection, PhysicalDataType.ID_N_A);
                PQDifBinaryCollection PQDIFOneSeriesInstanseCollection = new PQDifBinaryCollection(seriesInstaces[indexOfCollections].NumberOfValidParameters());
                PQDIFOneSeriesInstanseCollectionElement.Data = PQDIFOneSeriesInstanseCollection;
                AddElement(pqdifObservationRecord, PQDIFOneSeriesInstanseCollectionElement, PQDIFSeriesInstanseCollection, true);
                PQDIFOneSeriesInstanseCollection.Offset = PQDIFOneSeriesInstanseCollectionElement.Link;

                // An empty values list writes no SeriesValues element at all.
                if (seriesInstaces[indexOfCollections].SeriesValues.Count > 0)
                {
                    PhysicalDataType PBType = seriesInstaces[indexOfCollections].SeriesValuesType;
                    PQDifBinaryElement ElementSeriesValues = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagSeriesValues),
                        RecordType.Vector, PBType);

                    PhysicalDataType PBTYPE = seriesInstaces[indexOfCollections].SeriesValuesType;
                    // The vector type follows SeriesValuesType: REAL8 to double, REAL4 to float,
                    // INTEGER2 to short, INTEGER4 to int, each converted from the object list by
                    // PQDifUtils.
                    switch (PBTYPE)
                    {
                        case PhysicalDataType.ID_PHYS_TYPE_REAL8:
                            DoubleVector DoubleVector = new DoubleVector(PQDifUtils.ObjectListToDouble(seriesInstaces[indexOfCollections].SeriesValues));
                            ElementSeriesValues.Data = DoubleVector;
                            break;
                        case PhysicalDataType.ID_PHYS_TYPE_REAL4:
                            FloatVector FloatVector = new FloatVector(PQDifUtils.ObjectListToFloat(seriesInstaces[indexOfCollections].SeriesValues));
                            ElementSeriesValues.Data = FloatVector;
                            break;
                        case PhysicalDataType.ID_PHYS_TYPE_INTEGER2:
                            ShortVector ShortVector = new ShortVector(PQDifUtils.ObjectListToShort(seriesInstaces[indexOfCollections].SeriesValues));
                            ElementSeriesValues.Data = ShortVector;
                            break;
                        case PhysicalDataType.ID_PHYS_TYPE_INTEGER4:
                            IntVector IntVector = new IntVector(PQDifUtils.ObjectListToInt(seriesInstaces[indexOfCollections].SeriesValues));
                            ElementSeriesValues.Data = IntVector;
                            break;
                        default:
                            // Any other declared type writes an empty IntVector while the element
                            // keeps the declared type.
                            ElementSeriesValues.Data = new IntVector();
                            break;
                    }

                    AddElement(pqdifObservationRecord, ElementSeriesValues, PQDIFOneSeriesInstanseCollection);
                }

                // NaN marks an absent base quantity, scale or offset; each present value is
                // written as an embedded double.
                if (!double.IsNaN(seriesInstaces[indexOfCollections].SeriesBaseQuantity))
                {
                    PQDifBinaryElement SeriesBaseQuantityElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagSeriesBaseQuantity),
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_REAL8, true);
                    SeriesBaseQuantityElement.Data = new NumericScalar<double>(seriesInstaces[indexOfCollections].SeriesBaseQuantity);
                    AddElement(pqdifObservationRecord, SeriesBaseQuantityElement, PQDIFOneSeriesInstanseCollection);
                }

                if (!double.IsNaN(seriesInstaces[indexOfCollections].SeriesScale))
                {
                    PQDifBinaryElement SeriesScaleElement = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagSeriesScale),
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_REAL8, true);
                    SeriesScaleElement.Data = new NumericScalar<double>(seriesInstaces[indexOfCollections].SeriesScale);
                    AddElement(pqdifObservationRecord, SeriesScaleElement, PQDIFOneSeriesInstanseCollection);
                }

                if (!double.IsNaN(seriesInstaces[indexOfCollections].SeriesOffset))
                {
                    PQDifBinaryElement ElementTriggerLow = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagSeriesOffset),
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_REAL8, true);
                    ElementTriggerLow.Data = new NumericScalar<double>(seriesInstaces[indexOfCollections].SeriesOffset);
                    AddElement(pqdifObservationRecord, ElementTriggerLow, PQDIFOneSeriesInstanseCollection);
                }

                // Share indexes are written only when set, as embedded uint scalars.
                if (seriesInstaces[indexOfCollections].SeriesShareChannelIdx.HasValue)
                {
                    PQDifBinaryElement ElementSeriesShareChannelIdx = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagSeriesShareChannelIdx),
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
                    ElementSeriesShareChannelIdx.Data = new NumericScalar<UInt32>(seriesInstaces[indexOfCollections].SeriesShareChannelIdx.Value);
                    AddElement(pqdifObservationRecord, ElementSeriesShareChannelIdx, PQDIFOneSeriesInstanseCollection);
                }

                if (seriesInstaces[indexOfCollections].SeriesShareSeriesIdx.HasValue)
                {
                    PQDifBinaryElement ElementSeriesShareSeriesIdx = new PQDifBinaryElement(PQDifUtils.TagsFactory.GetPQDIFGuid(PQDIFTag.tagSeriesShareSeriesIdx),
                        RecordType.Scalar, PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4, true);
                    ElementSeriesShareSeriesIdx.Data = new NumericScalar<UInt32>(seriesInstaces[indexOfCollections].SeriesShareSeriesIdx.Value);
                    AddElement(pqdifObservationRecord, ElementSeriesShareSeriesIdx, PQDIFOneSeriesInstanseCollection);
                }
            }  //foreach
        }//AddOneChannelInstanse

        /// <summary>
        /// Adds the element.
        /// </summary>
        /// <param name="record">PQDIF record.</param>
        /// <param name="element">PQDIF binary element.</param>
        /// <param name="pqdifCol">PQDIF binary collection.</param>
        /// <param name="isCollectionEmbedded">Is collection embedded.</param>
        private void AddElement(PQDifBinaryRecord @record, PQDifBinaryElement element, PQDifBinaryCollection pqdifCol, bool isCollectionEmbedded)
        {
            // isCollectionEmbedded is passed to the collection's Add; the element's own IsEmbedded
            // then decides whether its data also goes into the record body.
            pqdifCol.Add(element, isCollectionEmbedded);
            if (!element.IsEmbedded)
            {
                // Body entries are appended in call order, so the order of AddElement calls sets
                // the order of data blocks.
                @record.RecordBody.Add(element.Data);
            }
        }

        /// <summary>
        /// Adds the element.
        /// </summary>
        /// <param name="record">PQDIF record.</param>
        /// <param name="element">PQDIF binary element.</param>
        /// <param name="pqdifCol">PQDIF binary collection.</param>
        private void AddElement(PQDifBinaryRecord @record, PQDifBinaryElement element, PQDifBinaryCollection pqdifCol)
        {
            // Used for plain children; nested collections that need a Link pass true through the
            // four-argument overload.
            AddElement(@record, element, pqdifCol, false);
        }

        /// <summary>
        /// Rewrite the offset to next record in the last existing record.
        /// </summary>
        private void UpdateLastRecord()
        {
            // Both values are -1 unless CheckForExistingData found a previous record, so a file
            // started by this writer is never patched.
            if (_LastRecordOffset > 0 && _LastRecordSize > 0)
            {
                // Saved so the writer returns to the end of the new data after patching the
                // earlier record.
                long SavedPosition = BaseStream.Position;
                // Seeks to the next-record link inside the old last record's header,
                // NEXT_RECORD_OFFSET bytes past its start.
                Seek(_LastRecordOffset + NEXT_RECORD_OFFSET, SeekOrigin.Begin);
                // The link is set to the end of the old last record, which is where the first
                // record of this session starts. For example, a record at 1000 with size 500 gets
                // a link of 1500. Write(int) is not overridden here, so it is allowed. The stream
                // position is then restored.
                Write(_LastRecordOffset + _LastRecordSize);//link to new record
                // Restoring the position keeps any later write from landing inside the old record.
                BaseStream.Position = SavedPosition;
            }
        }

        /// <summary>
        /// Finds the last observation of a record.
        /// </summary>
        /// <param name="Record">PQDIF Record</param>
        /// <returns>The last observation, or null if there is none.</returns>
        private static PQDIFObservationRecord FindLastObservation(PQDIFRecord Record)
        {
            // Scans all data sources in order and keeps the last observation seen, the final one
            // the write loops will reach; null when there are none.
            PQDIFObservationRecord LastObservation = null;
            foreach (PQDIFDataSourceRecord DataSource in Record.DataSourceRecords)
            {
                foreach (IInnerDataSourceDataAndInfo CommonData in DataSource.InnerDataSourceDataAndInfo)
                {
                    PQDIFObservationRecord Observation = CommonData as PQDIFObservationRecord;
                    if (Observation != null)
                    {
                        LastObservation = Observation;
                    }
                }
            }
            return LastObservation;
        }

        /// <summary>
        /// Creates the version info.
        /// </summary>
        /// <param name="ver">The version.</param>
        /// <param name="GuidTag">The GUID tag.</param>
        /// <returns>Returns a new version of PQDif file.</returns>
        private static PQDifBinaryElement CreateVersion(Version ver, Guid GuidTag)
        {
            //first element data collection
            Vector VersionCollection = new Vector();
            IList<IPQDIFData> PQDIFVersion = new List<IPQDIFData>();
            if (ver == null)
            {
                // A null version is written as 0.0.0.0.
                ver = new Version(0, 0, 0, 0);
            }

            PQDIFVersion.Add(new NumericScalar<int>(ver.Major));//Major version
            PQDIFVersion.Add(new NumericScalar<int>(ver.Minor));//minor version
            // A Version built with only major and minor has Build and Revision of -1, and these
            // are passed on unchanged.
            PQDIFVersion.Add(new NumericScalar<int>(ver.Build));//build
            PQDIFVersion.Add(new NumericScalar<int>(ver.Revision));
            // The four scalars form one vector element, typed UNS_INTEGER4, holding major, minor,
            // build and revision in that order.
            VersionCollection.Elements = PQDIFVersion;

            // creating element
            PQDifBinaryElement PQDIFContainer = new PQDifBinaryElement(GuidTag, RecordType.Vector,
                PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4)
            {
                Data = VersionCollection
            };

            return PQDIFContainer;
        }

        /// <summary>
        /// Initialize the writer.
        /// </summary>
        /// <param name="ToCompress">The to compress.</param>
        private void InitializeNewWrite(bool ToCompress)
        {
            // Called only from the constructor, so compression is fixed for the writer's lifetime.
            _IsCompress = ToCompress;
            // Cleared so the first flush writes the container unless CheckForExistingData sets it.
            _IsContainerWrite = false;
            if (_IsCompress)
            {
                // Compressed output defaults to zlib at record level; these properties are public,
                // so a caller may change them before the first flush, and the container reads them
                // only when compressing.
                CompressionAlgorithmID = PQDif.Common.ID.CompressionAlgorihtmID.ID_COMP_ALG_ZLIB;
                CompressionStyleID = PQDif.Common.ID.CompressionStyleID.ID_COMP_STYLE_RECORDLEVEL;
            }
            else
            {
                // Uncompressed output records none for both; the container leaves both elements
                // out in that case.
                CompressionAlgorithmID = PQDif.Common.ID.CompressionAlgorihtmID.ID_COMP_ALG_NONE;
                CompressionStyleID = PQDif.Common.ID.CompressionStyleID.ID_COMP_STYLE_NONE;
            }
        }
        #endregion
        #endregion
    }
}
