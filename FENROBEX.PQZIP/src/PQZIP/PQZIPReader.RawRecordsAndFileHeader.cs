/*
 * Decodes a PQZIP binary stream into a file header, info records, data records and event records.
 * ReadFileHeader has to run first, because it checks the two magic bytes and sets _Endian, which
 * every multi-byte reader here consults. ReadNextRawRecord then reads one type byte and one uint
 * size per record. Info records update _LastInfoRecord, _Compression and _infoRecordCounter, and
 * every following data record is decompressed and decoded against them. ProcessRawDataRecord
 * drives the loop: it drops records with bad times or drift, can split data records and hold the
 * last piece in _LastRawDataRecord for joining, and fills _RecordBuffer and the per-info-record
 * sets that raise _doFlush.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using FENROBEX.Compression;
using FENROBEX.Compression.LZO;
using FENROBEX.Compression.Zlib;
using FENROBEX.Data;
using FENROBEX.Data.BinaryAPI;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.PQZIP.Exceptions;
using FENROBEX.PQZIP.Records;
using FENROBEX.PQZIP.Records.EventRecords;
using FENROBEX.PQZIP.SignalDescriptors;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Enums;
using static FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations;
using FENROBEX.Server.Common.Node.PQZIP;
using TelroLor;
/// <summary>
/// Provides a reader for the FENROBEX PQZIP file format.
/// </summary>
namespace FENROBEX.PQZIP
{
    public partial class PQZIPReader : FENROBEX.Data.BinaryAPI.BinaryReaderAPI
    {
        /// <summary>
        /// Reads unsigned long
        /// </summary>
        /// <returns></returns>
        ulong ReadPQZIPulong()
        {
            // Reads eight bytes and decodes them as an unsigned 64-bit value. BitConverter decodes
            // in host byte order, so a big-endian file's bytes are reversed first. For example,
            // the file bytes 00 00 00 00 00 00 01 00 become 256 on a little-endian host.
            try
            {
                byte[] data = new byte[8];
                data = this.ReadBytes(8);
                if (this._Endian == Endian.Big)
                {
                    Array.Reverse(data);
                }
                return BitConverter.ToUInt64(data, 0);
            }
            catch (EndOfStreamException e)
            {
                // A short read is reported as InvalidPQZIPFormatException, so a truncated file
                // shows up as a format error, in the same way as in every other primitive reader
                // here.
                throw new InvalidPQZIPFormatException("End of stream", e);
            }
        }
        /// <summary>
        /// Reads signed long
        /// </summary>
        /// <returns></returns>
        long ReadPQZIPlong()
        {
            // Uses the same layout and byte-order handling as ReadPQZIPulong, but decodes a signed
            // two's-complement value, so eight 0xFF bytes give -1 in either byte order.
            try
            {
                byte[] data = new byte[8];
                data = this.ReadBytes(8);
                if (this._Endian == Endian.Big)
                {

                    Array.Reverse(data);
                }
                return BitConverter.ToInt64(data, 0);

            }
            catch (EndOfStreamException e)
            {
                throw new InvalidPQZIPFormatException("End of stream", e);
            }
        }
        /// <summary>
        /// Reads a floating point value
        /// </summary>
        /// <returns></returns>
        float ReadPQZIPfloat()
        {
            // Reads four bytes as an IEEE 754 single-precision value, reversing them first when
            // the file is big-endian.
            try
            {
                byte[] data = new byte[4];
                data = this.ReadBytes(4);
                if (this._Endian == Endian.Big)
                {
                    Array.Reverse(data);
                }
                return BitConverter.ToSingle(data, 0);
            }
            catch (EndOfStreamException e)
            {
                throw new InvalidPQZIPFormatException("End of stream", e);
            }
        }
        /// <summary>
        /// Reads a floating point value
        /// </summary>
        /// <returns></returns>
        double ReadPQZIPdouble()
        {
            // Eight-byte IEEE 754 double counterpart of ReadPQZIPfloat, with the same byte-order
            // handling.
            try
            {
                byte[] data = new byte[8];
                data = this.ReadBytes(8);
                if (this._Endian == Endian.Big)
                {
                    Array.Reverse(data);
                }
                return BitConverter.ToDouble(data, 0);
            }
            catch (EndOfStreamException e)
            {
                throw new InvalidPQZIPFormatException("End of stream", e);
            }
        }
        /// <summary>
        /// Reads a PQZIP string which comprises the string length followed by UFT8 decoded bytes.
        /// </summary>
        /// <returns></returns>
        string ReadPQZIPString()
        {
            // The length prefix is a ushort read in file byte order, so a string holds at most
            // 65535 UTF-8 bytes, which can be fewer characters when multi-byte sequences occur.
            try
            {
                ushort Length = this.ReadPQZIPushort();
                byte[] data = this.ReadBytes(Length);
                // If fewer bytes came back than the prefix asked for, the string is treated as
                // truncated and rejected rather than decoded partially.
                if (Length > data.Length)
                {
                    throw new InvalidPQZIPFormatException("String Size is larger than the actual buffer size");
                }
                return System.Text.UTF8Encoding.UTF8.GetString(data, 0, Length);
            }
            catch (EndOfStreamException e)
            {
                throw new InvalidPQZIPFormatException("End of stream", e);
            }
        }

        /// <summary>
        /// Reads a PQZIP date time struct. If the stored value is -1 then it returns MinValue.
        /// </summary>
        /// <returns></returns>
        DateTime ReadPQZIPFILETIMEtoDateTime()
        {
            // Decodes an eight-byte FILETIME count of 100-nanosecond intervals as a UTC DateTime,
            // after the same byte-order reversal as the other readers.
            try
            {
                byte[] data = new byte[8];
                data = this.ReadBytes(8);
                if (this._Endian == Endian.Big)
                {
                    Array.Reverse(data);

                }
                Int64 rtc = BitConverter.ToInt64(data, 0);

                // -1 marks an unset time. Returning DateTime.MinValue means its Ticks are 0, and 0
                // is what ReadFileHeader and ReadDataRecord store for such a field.
                if (rtc == -1)
                {
                    return DateTime.MinValue;
                }
                return DateTime.FromFileTimeUtc(rtc);
            }
            catch (EndOfStreamException e)
            {
                throw new InvalidPQZIPFormatException("End of stream", e);
            }
        }
        /// <summary>
        /// Reads an eight-byte signed tick count as a duration. It uses the same byte-order
        /// handling but has no FILETIME epoch and no -1 check, so -1 becomes a span of minus one
        /// tick.
        /// </summary>
        TimeSpan ReadPQZIPFILETIMEtoTimeSpan()
        {
            try
            {
                byte[] data = new byte[8];
                data = this.ReadBytes(8);
                if (this._Endian == Endian.Big)
                {
                    Array.Reverse(data);
                }
                return TimeSpan.FromTicks(BitConverter.ToInt64(data, 0));
            }
            catch (EndOfStreamException e)
            {
                throw new InvalidPQZIPFormatException("End of stream", e);
            }
        }
        /// <summary>
        /// Reads Size bytes as an opaque block. Callers use it both to fetch a record payload and
        /// to skip descriptor or record bytes they do not parse.
        /// </summary>
        byte[] ReadPQZIPRAWdata(uint Size)
        {
            try
            {
                // ReadBytes takes an int, and casting a uint above int.MaxValue would give a
                // negative count, so such sizes are rejected as a format error before the cast.
                if (Size > int.MaxValue)
                {
                    throw new InvalidPQZIPFormatException("Record size exceeds the supported range, size: " + Size.ToString());
                }
                return this.ReadBytes((int)Size);
            }
            catch (EndOfStreamException e)
            {
                throw new InvalidPQZIPFormatException("End of stream", e);
            }
        }

        /// <summary>
        /// <para>Parses a data record and stores it in the buffer if one full record is read.</para>
        /// <para>
        /// <remarks>Note data records are fragmented with the AllowFragmentation flag and then stored in the buffer.</remarks>
        /// </para>
        /// </summary>
        private void ProcessRawDataRecord()
        {
            // Reads records until a pass sets returnRecord or the stream ends. returnRecord is
            // only set when no data piece is held in _LastRawDataRecord. The stream must be open
            // because every read goes through ReadNextRawRecord.
            if (this._IsStreamReaderOpen == false)
            {
                throw new InvalidOperationException("Stream is not open.");
            }

            int addedRecordCount = 0;
            try
            {
                Record rec = null;
                bool returnRecord = false;
                while ((returnRecord == false) && (this.IsEof == false))
                {
                    // _RecordCount counts read attempts, including ones that fail or whose record
                    // is discarded below.
                    this._RecordCount++;
                    rec = null;

                    // Any failure sets _HasErrors. When _DisableFormatException is set, most
                    // failures are swallowed, rec stays null and the loop moves on. An unknown
                    // record type is always rethrown, whatever that flag says.
                    try
                    {
                        rec = ReadNextRawRecord();
                    }
                    catch (EndOfStreamException fe)
                    {
                        this._HasErrors = true;
                        if (this._DisableFormatException == false)
                        {
                            throw new InvalidPQZIPFormatException("Format Exception", fe);
                        }
                    }
                    catch (InvalidPQZIPFormatException fe)
                    {
                        this._HasErrors = true;
                        if (this._DisableFormatException == false)
                        {
                            throw new InvalidPQZIPFormatException("Format Exception", fe);
                        }
                    }
                    catch (PQZIPStreamReaderException.RecordNotSupportedException fe)
                    {
                        this._HasErrors = true;
                        throw new InvalidPQZIPFormatException("Format Exception", fe);
                    }
                    catch (PQZIPStreamReaderException.FaultyRecordException fe)
                    {
                        this._HasErrors = true;
                        if (this._DisableFormatException == false)
                        {
                            throw new InvalidPQZIPFormatException("Format Exception", fe);
                        }
                    }
                    catch (NotSupportedException e)
                    {
                        this._HasErrors = true;
                        if (this._DisableFormatException == false)
                        {
                            throw new InvalidPQZIPFormatException("Format Exception", e);
                        }
                    }
                    catch (Exception fe)
                    {
                        this._HasErrors = true;
                        if (this._DisableFormatException == false)
                        {
                            throw new InvalidPQZIPFormatException("Format Exception", fe);
                        }
                    }
                    // A null rec comes from a swallowed error or from a record kind that
                    // ReadNextRawRecord does not turn into an object; nothing is queued for it.
                    if (rec != null)
                    {
                        if (rec is FENROBEX.PQZIP.Records.DataRecord)
                        {
                            DataRecord CurrentDataRecord = (DataRecord)rec;

                            if (CurrentDataRecord.StartTime > CurrentDataRecord.EndTime)
                            {
                                this._HasErrors = true;
                                //There is a faulty start/end time.
                                //Discard last data record as it could be the faulty one.
                                if (this._LastRawDataRecord != null)
                                {
                                    addedRecordCount++;
                                    this._LastRawDataRecord = null;
                                }
                                continue;
                            }

                        
                            // The division is done in double. A zero duration with positive drift
                            // gives infinity and the record is dropped. Zero drift over zero
                            // duration gives NaN, which fails the comparison, so that record is
                            // kept.
                            if ((CurrentDataRecord.OffsetDriftTicks / (double)CurrentDataRecord.DurationTicks) > MAX_DATARECORD_TIMEDRIFT_RATIO)
                            {
                                //We have a faulty record where time has drifted by more than the allowed ratio of its duration
                                //We need to discard the record
                                if (this._LastRawDataRecord != null)
                                {
                                    addedRecordCount++;
                                    this._LastRawDataRecord = null;
                                }
                                continue;
                            }

                            // Runs on the whole record before any fragmentation. It can throw for
                            // a missing frequency signal or an out-of-range average frequency, and
                            // such a throw ends the pass through the outer handler.
                            this.AdjustTimeDriftInFreqSignal(CurrentDataRecord);
                            // Only version 3 info records carry the NetworkNominal byte (see
                            // ReadInfoRecord), so for other versions Nominal keeps the value the
                            // record already had.
                            if (CurrentDataRecord.InfoRecord.InfoRecordVersion == 3)
                            {
                                CurrentDataRecord.Nominal = CurrentDataRecord.InfoRecord.NetworkNominal;
                            }

                            // With fragmentation on, FragmentDataBlockByMinutes splits the record
                            // into a list of pieces. The piece held from the previous pass is then
                            // merged with or released ahead of these pieces, and the new last
                            // piece may be held for the next record.
                            if (_AllowFragmantation == true)
                            {
                                //fragment record
                                var FragmentedRecords = this.FragmentDataBlockByMinutes(CurrentDataRecord);

                                //Add the last raw data to start
                                if (this._LastRawDataRecord != null)
                                {
                                    // Joining is only considered when the held piece and the new
                                    // record have equal InfoRecords; otherwise the held piece is
                                    // queued unchanged.
                                    if (CurrentDataRecord.InfoRecord.Equals(this._LastRawDataRecord.InfoRecord))
                                    {
                                        //check overlap

                                        DataRecord first = FragmentedRecords[0];
                                        // There are three cases, chosen by the gap between the
                                        // held piece's end and the first new piece's start. An
                                        // overlap releases the held piece ahead of the new pieces.
                                        // A gap under MAX_RECORD_TIME_GAP within the same minute
                                        // joins the two. A larger gap releases the held piece. A
                                        // small gap that crosses into another minute leaves the
                                        // held piece where it is.
                                        if (first.StartTimeTicks < this._LastRawDataRecord.EndTimeTicks)
                                        {
                                            //overlap, just add lastrawdata to fragments
                                            FragmentedRecords.Insert(0, this._LastRawDataRecord);
                                            this._LastRawDataRecord = null;
                                        }
                                        else if (((first.StartTimeTicks - this._LastRawDataRecord.EndTimeTicks) < MAX_RECORD_TIME_GAP))
                                        {
                                            //alow up to 0.03s time discontinuty and concatenate records. Do not force fragmentation in this case.
                                            if (first.StartTime.Minute == this._LastRawDataRecord.EndTime.Minute)
                                            {
                                                // Join returns the combined record, which replaces
                                                // the held piece. Removing the first piece from the
                                                // list stops it from also being queued on its own.
                                                this._LastRawDataRecord = this._LastRawDataRecord.Join(first);
                                                FragmentedRecords.RemoveAt(0);
                                            }

                                        }

                                        else
                                        {
                                            FragmentedRecords.Insert(0, this._LastRawDataRecord);
                                            this._LastRawDataRecord = null;
                                        }

                                        //Check if the new stack is of different minute, if so then insert that last record.
                                        if (this._LastRawDataRecord != null)
                                        {
                                            // A join can push the held piece's end into a later
                                            // minute, for example a held piece inside minute 5
                                            // joined with a piece ending in minute 6. Such a piece
                                            // is queued in front instead of being held further.
                                            if (Math.Abs(this._LastRawDataRecord.EndTime.Minute - this._LastRawDataRecord.StartTime.Minute) > 0)
                                            {
                                                FragmentedRecords.Insert(0, this._LastRawDataRecord);
                                                this._LastRawDataRecord = null;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //not equal inforecord, so release this last record.
                                        this._RecordBuffer.Add(this._LastRawDataRecord);
                                        // The released piece is filed under its InfoRecordID like
                                        // every queued data record, and _doFlush is raised once
                                        // that set passes 100 entries.
                                        this._infroRecordToDataRecord[this._LastRawDataRecord.InfoRecordID].Add(this._LastRawDataRecord);
                                        if (this._infroRecordToDataRecord[this._LastRawDataRecord.InfoRecordID].Count > 100)
                                        {
                                            this._doFlush = true;
                                        }
                                        this._LastRawDataRecord = null; ;
                                    }
                                }
                                // An empty list means the only new piece was joined into the held
                                // one. Moving the held piece into the list lets the block below
                                // decide again whether to keep holding it.
                                if (FragmentedRecords.Count == 0)
                                {
                                    FragmentedRecords.Insert(0, this._LastRawDataRecord);
                                    this._LastRawDataRecord = null;
                                }

                                //keep last block
                                var lastBlock = FragmentedRecords[FragmentedRecords.Count - 1];
                                // The last piece is held back only when nothing else is held, the
                                // stream goes on, and the piece starts and ends in the same
                                // minute, so that the next record can extend it. A piece that
                                // crosses a minute is queued at once.
                                if ((this._LastRawDataRecord == null) && (this.IsEof == false))
                                {
                                    if ((lastBlock.EndTime.Minute == lastBlock.StartTime.Minute))
                                    {
                                        this._LastRawDataRecord = lastBlock;
                                        lastBlock = null;
                                        FragmentedRecords.RemoveAt(FragmentedRecords.Count - 1);
                                    }
                                }
                                else if ((this.IsEof == true) && (FragmentedRecords.Count > 2) && (lastBlock.NumberOfCycles <= 100))
                                {
                                    //on end of file we should not have left overs but if that there is a rest we just add that to previous fragment
                                    this._LastRawDataRecord = null;

                                    // At the end of the stream, with more than two pieces and a
                                    // tail of at most 100 cycles, the tail is joined onto the
                                    // previous piece instead of being queued alone. For example,
                                    // pieces of 3000, 3000 and 40 cycles leave two pieces, and the
                                    // second one is extended by the tail.
                                    FragmentedRecords.RemoveAt(FragmentedRecords.Count - 1);
                                    FragmentedRecords[FragmentedRecords.Count - 1] = FragmentedRecords[FragmentedRecords.Count - 1].Join(lastBlock);
                                }
                                // Each queued piece is also filed in the HashSet for its
                                // InfoRecordID, so the same record object added twice counts once.
                                // Once any set passes 100 entries, _doFlush is raised.
                                for (int i = 0; i < FragmentedRecords.Count; i++)
                                {
                                    this._RecordBuffer.Add(FragmentedRecords[i]);
                                    this._infroRecordToDataRecord[FragmentedRecords[i].InfoRecordID].Add(FragmentedRecords[i]);
                                    addedRecordCount++;
                                    if (this._infroRecordToDataRecord[FragmentedRecords[i].InfoRecordID].Count > 100)
                                    {
                                        this._doFlush = true;
                                    }
                                }
                                // While a piece is held, the loop keeps reading so that the piece
                                // can be joined or released by a later record.
                                if (this._LastRawDataRecord != null)
                                {
                                    returnRecord = false;
                                }
                                else
                                {
                                    returnRecord = true;
                                }
                            } //if fragment
                            else
                            {
                                // returnRecord is not set here, so without fragmentation the loop
                                // keeps reading and queuing data records until another record kind
                                // or the end of the stream stops it.
                                this._RecordBuffer.Add(rec);
                                this._infroRecordToDataRecord[CurrentDataRecord.InfoRecordID].Add(CurrentDataRecord);
                                if (this._infroRecordToDataRecord[CurrentDataRecord.InfoRecordID].Count > 100)
                                {
                                    this._doFlush = true;
                                }
                            }
                        }
                        else if(rec is FlickerTempEventRecord)
                        {
                            // A flicker event record acts as a container: its inner records are
                            // queued one by one, and the container itself is not queued.
                            foreach (var item in ((FlickerTempEventRecord)rec).Records)
                            {
                                this._RecordBuffer.Add(item);
                            }				

                            if (this._LastRawDataRecord != null)
                            {
                                returnRecord = false;
                            }
                            else
                            {
                                returnRecord = true;
                            }
                        }
                        else
                        {
                            // In header-only mode, ReadNextRawRecord returns only info records or
                            // null, and the first info record ends the loop immediately.
                            if (rec is InfoRecord && this._ReadHeaderAndInfoRecordsOnly == true)
                            {
                                _RecordBuffer.Add(rec);
                                break;
                            }
                            // Event and other non-data records are queued directly. As with data
                            // pieces, the loop only stops here when no data piece is held.
                            this._RecordBuffer.Add(rec);
                            if (this._LastRawDataRecord != null)
                            {
                                returnRecord = false;
                            }
                            else
                            {
                                returnRecord = true;
                            }
                        }
                    }
                } //while

                // At the end of the stream nothing more can be joined, so a piece that is still
                // held is queued and filed like the others.
                if (this.IsEof == true)
                {
                    if (this._LastRawDataRecord != null)
                    {
                        this._RecordBuffer.Add(this._LastRawDataRecord);
                        this._infroRecordToDataRecord[this._LastRawDataRecord.InfoRecordID].Add(this._LastRawDataRecord);
                        if (this._infroRecordToDataRecord[this._LastRawDataRecord.InfoRecordID].Count > 100)
                        {
                            this._doFlush = true;
                        }
                        this._LastRawDataRecord = null;
                    }
                }

            }
            catch (PQZIPStreamReaderException.FaultyRecordException e)
            {
                // Reader-specific exceptions and I/O exceptions are rethrown with their stack
                // trace intact. Any other exception reaching this level is wrapped once more as
                // InvalidPQZIPFormatException below.
                throw;
            }
            catch (PQZIPStreamReaderException e)
            {
                throw;
            }
            catch (IOException)
            {
                throw;
            }
            
            catch (Exception r)
            {
                throw new InvalidPQZIPFormatException("Format Exception", r);
            }
        }

        /// <summary>
        /// <para>Adjusts the duration of the frequency signal to the duration of the data record and adds a warning event if they differ significantly.</para>
        /// <para>Also checks that the average frequency of the record is within the allowed range.</para>
        /// </summary>
        private void AdjustTimeDriftInFreqSignal(DataRecord Record)
        {
            if (Record == null)
            {
                throw new ArgumentNullException("Record");
            }

            // A record that has neither a Frequency signal nor a DSPTimer signal is rejected
            // before any signal lookup.
            if (Record.ContainsSignal(BinaryParameter.Frequency) == false && Record.ContainsSignal(BinaryParameter.DSPTimer) == false)
            {
                throw new PQZIPStreamReaderException.MissingImportantSignalException(SignalParameterCodes.ParameterCode.Frequency);
            }
            BinaryFrequencySignal freqSignal = null;

            if (Record.TryGetSignal<BinaryFrequencySignal>(BinaryParameter.Frequency, out freqSignal) == false)
            {
                throw new PQZIPStreamReaderException.MissingImportantSignalException(SignalParameterCodes.ParameterCode.Frequency);
            }
            // Signals with 64-bit values are returned early, so they also skip the warning and the
            // average-frequency check below.
            if (freqSignal.IsValues64Bit == true)
            {
                //nothing to adjust
                return;
            }

            // ratio compares the record's own duration with the time the frequency signal covers.
            // For example, a 10 s record whose signal covers 7 s gives a ratio of 1.43, which is
            // 0.43 away from 1, more than 0.4, so the warning is raised.
            double recordDurationInSeconds = new TimeSpan(Record.DurationTicks).TotalSeconds;
            double ratio = recordDurationInSeconds / freqSignal.DurationInSeconds();
            if (Math.Abs(1 - ratio) > 0.4)
            {
                
                

                // The warning carries both durations as strings in a list value under
                // Warning_Incomplete_Record. It goes into _records as a separate events record
                // stamped with the record's start time, not into _RecordBuffer.
                ConfigurationParameterAndValueContainer configValues1 = new ConfigurationParameterAndValueContainer();

                ListValuesContainer<string> ListValue = new ListValuesContainer<string>();
                ListValue.Add(recordDurationInSeconds.ToString());
                ListValue.Add(freqSignal.DurationInSeconds().ToString());

                FENROBEXValue<ListValuesContainer<string>> baseValue = new FENROBEXValue<ListValuesContainer<string>>(ListValue, FENROBEXType.List);
                configValues1.Add(StandardConfigurationEnum.Warning_Incomplete_Record, baseValue);


                SystemEvent SEWarn = new SystemEvent(System.Guid.Empty,
                    EventClass.PQZIP_Data_Record_May_Be_Faulty,
                    new PQZDateTime(Record.StartTime),
                    configValues1);

                var eventRec = new EventsRecord(null, FENROBEX.Data.Common.PQZStatus.OK);
                eventRec.AddEvent(SEWarn);

                this._records.AddRecord(eventRec);
                
            }
            // The signal is stretched to the record duration whether or not the warning fired.
            freqSignal.AdjustDuration(recordDurationInSeconds, true);
            //Now we must check the average frequency is within the allowed range
            double Tc = Record.DurationTicks / (double)Record.NumberOfCycles;
            // Tc is the mean cycle length in 100 ns ticks, and 10,000,000 ticks make one second,
            // so F is the mean frequency in Hz. For example, 100,000,000 ticks over 500 cycles
            // gives Tc = 200,000 and F = 50.
            double F = 10000000 / Tc;

            // A mean frequency outside the limits rejects the whole record. A cycle count of zero
            // makes Tc infinite and F zero.
            if ((F < MINIMUM_AVARAGE_FREQUENCY) || (F > MAXIMUM_AVARAGE_FREQUENCY))
            {
                throw new PQZIPStreamReaderException.InvalidFrequencySignalException();
            }
        }
        /// <summary>
        /// Reads the next record in the file. This record can be a data record, event record etc. 
        /// </summary>
        /// <returns></returns>
        Record ReadNextRawRecord()
        {
            // ProcessRawDataRecord only calls this while IsEof is false; a call past the end
            // raises EndOfStreamException.
            if (this.IsEof == true)
            {
                throw new EndOfStreamException("End of stream reached");
            }

            bool bDoIteration = true;
            
            Record rec = null;

            // The loop exists only to step over info records: they update reader state and another
            // record is read. Outside header-only mode, the return value is therefore never an
            // info record.
            while (bDoIteration == true)
            {
                //carry out stream process
                int b = this.ReadPQZIPbyte();
                // The type byte is validated before the size is read, so an unknown type leaves
                // the stream positioned just after that byte.
                if (!Enum.IsDefined(typeof(PQZIPRecordType), b))
                {
                    throw new PQZIPStreamReaderException.RecordNotSupportedException(b);
                }
                uint nSize;

                PQZIPRecordType ParsedRecordType = (PQZIPRecordType)Enum.Parse(typeof(PQZIPRecordType), b.ToString());
                // _RecordTypes logs every record type seen, including info records and records
                // that are skipped.
                this._RecordTypes.Add(ParsedRecordType);
                nSize = this.ReadPQZIPuint();

                // Header-only mode parses info records and skips every other payload by its size,
                // returning null for it. Each call reads exactly one record.
                if (this._ReadHeaderAndInfoRecordsOnly == true)
                {
                    if (b == (int)PQZIPRecordType.Info)
                    {
                        rec = this.ReadInfoRecord(nSize);
                        bDoIteration = false;
                    }
                    else
                    {
                        this.ReadPQZIPRAWdata(nSize);
                        bDoIteration = false;
                    }
                }
                else
                {
                    switch ((PQZIPRecordType)b)
                    {
                        case PQZIPRecordType.Info:
                            InfoRecord newRec = this.ReadInfoRecord(nSize);

                            // A new ID and an empty data-record set are created only when the info
                            // record differs from the last one, so repeated equal info records
                            // keep feeding the same ID. ReadDataRecord stamps each data record
                            // with _infoRecordCounter. _doFlush is raised when
                            // GetTotalNumberOfRecords exceeds 100.
                            if ((this.LastInfoRecord == null) || ((this.LastInfoRecord.Equals(newRec) == false)))
                            {
                                this._infoRecordCounter++;
                                this._infroRecordToDataRecord.Add(this._infoRecordCounter, new HashSet<DataRecord>());
                                this._LastInfoRecord = newRec;
                                if (this.GetTotalNumberOfRecords() > 100)
                                {
                                    this._doFlush = true;
                                }
                            }
                            bDoIteration = true;
                            // _IsInfoRecordReturned is reset for every info record, whether or not
                            // it changed.
                            this._IsInfoRecordReturned = false;
                            break;
                        case PQZIPRecordType.Data:
                            rec = this.ReadDataRecord(nSize);
                            bDoIteration = false;
                            break;
                        case PQZIPRecordType.Data2:
                            rec = this.ReadData2Record(nSize);
                            bDoIteration = false;
                            break;
                        case PQZIPRecordType.Event:

                            rec = ReadEventRecord(nSize);
                            bDoIteration = false;
                            break;

                        // Debug records are refused outright, after their type and size have been
                        // read.
                        case PQZIPRecordType.Debug:
                            bDoIteration = false;
                            throw new PQZIPStreamReaderException.RecordNotSupportedException(b);
                        // These kinds yield null, which ProcessRawDataRecord skips without queuing
                        // anything.
                        case PQZIPRecordType.Note:
                        case PQZIPRecordType.Energy:
                        case PQZIPRecordType.EOF:
                        default:
                            bDoIteration = false;
                            break;
                    }
                }
            }
            return rec;
        }
     
        /// <summary>
        /// Reads a file header record.
        /// </summary>
        void ReadFileHeader()
        {
            //read first two bytes. must be 0x9724
            byte b = this.ReadPQZIPbyte();
            byte b2 = this.ReadPQZIPbyte();

            //byte 3 is capability, byte 4 is fileformat version

            byte capablityByte = this.ReadPQZIPbyte();
            // _FileVersion is read here but checked only after the magic bytes, and versions above
            // 3 are rejected.
            this._FileVersion = this.ReadPQZIPbyte();

            // Bit 0 of the capability byte selects the byte order: set means little-endian, clear
            // means big-endian. The magic bytes are then checked in the matching order: 0x97 then
            // 0x24 for big-endian, and swapped for little-endian.
            if ((capablityByte & (byte)1) > 0)
            {
                this._Endian = Endian.Little;
            }
            else
            {
                this._Endian = Endian.Big;
            }

            string err = "File type is not 0x9724";
            if (this._Endian == Endian.Big)
            {
                if ((b != 0x97) || (b2 != 0x24))
                {
                    throw new InvalidPQZIPFormatException(err);
                }
            }
            if (this._Endian == Endian.Little)
            {
                if ((b != 0x24) || (b2 != 0x97))
                {
                    throw new InvalidPQZIPFormatException(err);
                }
            }

            // The header's FileType is filled from the constant PQZIP_UNIQUE_ID, not from the two
            // bytes just read.
            ushort fileType = (ushort)PQZIP_UNIQUE_ID;

            if (this._FileVersion > 3)
            {
                err = "File is of higher version than parser. Version: " + this._FileVersion.ToString();
                throw new InvalidPQZIPFormatException(err);
            }
            // Every multi-byte field from here on depends on the _Endian set above. The uint
            // sequence numbers are cast to int, so values above int.MaxValue come out negative.
            this._SessionSequence = (int)this.ReadPQZIPuint();

            this._FileSequence = (int)this.ReadPQZIPuint();

            // Times are kept as ticks; an unset time, stored as -1 in the file, becomes 0 ticks
            // via DateTime.MinValue.
            this._RTCStart = ReadPQZIPFILETIMEtoDateTime().Ticks;
            this._RTCStartOffset = ReadPQZIPlong();
            int rR = this.ReadPQZIPbyte();
            if (!Enum.IsDefined(typeof(PQZIPFileCloseReason), rR))
            {
                err = "Close reason unknown, number: " + rR.ToString();
            }
            // The close reason byte is cast and stored as its raw number even when it is not a
            // defined PQZIPFileCloseReason.
            this._CloseReason = (PQZIPFileCloseReason)rR;
            this._RTCEnd = ReadPQZIPFILETIMEtoDateTime().Ticks;
            this._RTCEndOffset = ReadPQZIPlong();
            string closeString = this.ReadPQZIPString();

            // The parsed fields are kept both in the reader's own fields and in _Header.
            _Header = new FileHeaderRecord()
            {
                FileType = fileType,
                FileFormatVersion = this._FileVersion,
                SessionSequence = this._SessionSequence,
                FileSequence = this._FileSequence,
                RTCStart = this._RTCStart,
                RTCStartOffset = this._RTCStartOffset,//RTC_OFFSET
                ReasonForClosingFile = (byte)this._CloseReason,
                RTCEnd = this._RTCEnd,
                RTCEndOffset = this._RTCEndOffset,
                ClosingString = closeString
            };
        }
        /// <summary>
        /// Reads an info record.
        /// </summary>
        /// <param name="Length">Record length.</param>
        /// <returns>Info record.</returns>
        private InfoRecord ReadInfoRecord(uint Length)
        {
            // Reads the fixed fields and then one descriptor per signal. _Compression and
            // _MaximimBlockLengthInSeconds are stored on the reader rather than on the record, and
            // they apply to every data record that follows until the next info record.
            InfoRecord infoRec = new InfoRecord();

            byte verByte = this.ReadPQZIPbyte();
            infoRec.InfoRecordVersion = verByte;
            int compression = this.ReadPQZIPbyte();
            if (!Enum.IsDefined(typeof(CompressionType), compression))
            {
                throw new InvalidPQZIPFormatException("Unknown Compression type number: " + compression.ToString());
            }
            this._Compression = (CompressionType)compression;
            this._MaximimBlockLengthInSeconds = this.ReadPQZIPushort();
            infoRec.Technology = this.ReadPQZIPushort();
            // This ushort is read and discarded so that the following fields line up.
            this.ReadPQZIPushort();

            // Eight length-prefixed UTF-8 strings in a fixed order; see ReadPQZIPString for the
            // prefix rules.
            infoRec.SiteName = this.ReadPQZIPString();
            infoRec.ConnectionPoint = this.ReadPQZIPString();
            infoRec.AnalyzerProductName = this.ReadPQZIPString();
            infoRec.AnalyzerHWVersion = this.ReadPQZIPString();
            infoRec.AnalyzerSWVersion = this.ReadPQZIPString();
            infoRec.AnalyzerDeviceSerialNumber = this.ReadPQZIPString();
            infoRec.UserName = this.ReadPQZIPString();
            infoRec.CompanyName = this.ReadPQZIPString();

            int topo = this.ReadPQZIPbyte();
            if (!Enum.IsDefined(typeof(NetworkTopology), topo))
            {
                throw new InvalidPQZIPFormatException("Unknown Topology type number: " + topo.ToString());
            }
            infoRec.Topology = (NetworkTopology)topo;


            // Only version 3 carries the network nominal byte, and ProcessRawDataRecord copies it
            // to Nominal for version 3 only.
            if(verByte == 3){
                infoRec.NetworkNominal=this.ReadPQZIPbyte();
            }

            // NumberOfSignals is a single byte, so at most 255 descriptors follow.
            int NumberOfSignals = this.ReadPQZIPbyte();
            this.ReadPQZIPushort();//reserved bytes. in docs.
            infoRec.SignalDescriptorsHeaders = new List<SignalDescriptor>(10);


            for (int i = 0; i < NumberOfSignals; i++)
            {

                // Each descriptor starts with a base type byte, a parameter ushort and a length
                // byte for the rest. Unknown base types or parameter codes are skipped by that
                // length and kept as Unknown descriptors, so ReadDataRecord still calls
                // ReadBinarySignal for them.
                int signalBaseType = this.ReadPQZIPbyte();
                if (Enum.IsDefined(typeof(SignalBaseType), signalBaseType) == false)
                {
                    var unknowndescr = new SignalDescriptor();
                    //The signal can not be parsed from the current PQZIP format.
                    //Instead of throwing an exception or dropping it. We treat the base type like any other numeric signal.
                    //this could happen if a new ParameterCode is added, but the stream reader code is not updated. Old code will fall back on a numeric description
                    ushort parameter = this.ReadPQZIPushort();
                    int length = this.ReadPQZIPbyte();
                    unknowndescr.DescType = DescriptorType.Unknown;
                    unknowndescr.LengthOfRemainderOfDescriptor = (ushort)length;

                    infoRec.SignalDescriptorsHeaders.Add(unknowndescr);
                    this.ReadPQZIPRAWdata(unknowndescr.LengthOfRemainderOfDescriptor);

                    continue;
                }


                SignalBaseType sigType = (SignalBaseType)signalBaseType;

                int signalParameterType = this.ReadPQZIPushort();

                if (Enum.IsDefined(typeof(SignalParameterCodes.ParameterCode), signalParameterType) == false)
                {
                    var unknowndescr = new SignalDescriptor();
                    //The signal can not be parsed from the current PQZIP format.
                    //Instead of throwing an exception or dropping it. We treat the base type like any other numeric signal.
                    //this could happen if a new ParameterCode is added, but the stream reader code is not updated. Old code will fall back on a numeric description
                    int length = this.ReadPQZIPbyte();
                    unknowndescr.LengthOfRemainderOfDescriptor = (ushort)length;
                    unknowndescr.DescType = DescriptorType.Unknown;
                    infoRec.SignalDescriptorsHeaders.Add(unknowndescr);
                    this.ReadPQZIPRAWdata(unknowndescr.LengthOfRemainderOfDescriptor);

                    continue;

                }
                SignalParameterCodes.ParameterCode SignalParameterCodesParameterCode = (SignalParameterCodes.ParameterCode)signalParameterType;

                int lengthOfRemainderOfDescriptor = this.ReadPQZIPbyte();
                // DigitalInput descriptors are parsed by ReadIODescriptor. The length byte is only
                // recorded, and each channel is also copied into infoRec.IOChannelDescriptors.
                if (sigType == SignalBaseType.DigitalInput)
                {
                    DigitalIOAndRelayDescriptor desc = new DigitalIOAndRelayDescriptor();
                    desc = this.ReadIODescriptor();
                    desc.Paramater = BinaryParameter.IODigitalInput;
                    desc.SignalType = sigType;

                    desc.LengthOfRemainderOfDescriptor = (ushort)lengthOfRemainderOfDescriptor;
                    infoRec.SignalDescriptorsHeaders.Add(desc);

                    foreach (var item in desc.Channels)
                    {
                        if (desc.Contains(item) == false)
                        {
                            desc.AddDescriptor(item, desc[item]);
                        }
                        infoRec.IOChannelDescriptors.Add(item, desc[item]);


                    }
                }
                else
                {
                    if (sigType == SignalBaseType.DigitalInputOuputAndRelay2)
                    {
                        DigitalIOAndRelayDescriptor desc = this.ReadIODescriptor2();
                        desc.LengthOfRemainderOfDescriptor = (ushort)lengthOfRemainderOfDescriptor;
                        desc.SignalType = sigType;
                        // Parameter codes other than these three keep whatever Paramater
                        // ReadIODescriptor2 set.
                        switch (SignalParameterCodesParameterCode)
                        {
                            case SignalParameterCodes.ParameterCode.DigitalInput:
                                desc.SignalType = SignalBaseType.DigitalInputOuputAndRelay2;
                                desc.Paramater = BinaryParameter.IODigitalInput;
                                break;
                            case SignalParameterCodes.ParameterCode.DigitalOutput:
                                desc.SignalType = SignalBaseType.DigitalInputOuputAndRelay2;
                                desc.Paramater = BinaryParameter.IODigitalOutput;
                                break;
                            case SignalParameterCodes.ParameterCode.Relay:
                                desc.SignalType = SignalBaseType.DigitalInputOuputAndRelay2;
                                desc.Paramater = BinaryParameter.IORelay;
                                break;
                        }

                        infoRec.SignalDescriptorsHeaders.Add(desc);
                    }
                    else
                    {
                        SignalDescriptor descriptor = this.ReadSignalDescriptor(sigType);
                        // A null descriptor is not added, so the list can be shorter than
                        // NumberOfSignals. ReadDataRecord reads one signal per entry in this list.
                        if (descriptor != null)
                        {
                            descriptor.Paramater = GetBinaryParameter(SignalParameterCodesParameterCode);
                            descriptor.SignalType = sigType;
                            descriptor.LengthOfRemainderOfDescriptor = (ushort)lengthOfRemainderOfDescriptor;
                            infoRec.SignalDescriptorsHeaders.Add(descriptor);
                        }
                    }//else not 2
                }
            }
            return infoRec;
        }
        /// <summary>
        /// Reads a data record from the file.
        /// </summary>
        /// <param name="Length">Length of data record.</param>
        /// <returns>Data record.</returns>
        private DataRecord ReadDataRecord(uint Length)
        {
            // The 22 header bytes are the flags (2), the start and end FILETIMEs (8 each) and the
            // uncompressed size (4), so the payload is Length - 22 bytes; for example, Length 1022
            // gives 1000 payload bytes. The size field comes after the payload in the stream.
            if (Length < 22)
            {
                throw new InvalidPQZIPFormatException("Data record length is smaller than the record header, length: " + Length.ToString());
            }
            int nFlags = this.ReadPQZIPushort();
            long StartTime = this.ReadPQZIPFILETIMEtoDateTime().Ticks;//ticks
            long EndTime = this.ReadPQZIPFILETIMEtoDateTime().Ticks;//ticks
            StartTime = this.AddRelativeOffsetToETC(StartTime);
            EndTime = this.AddRelativeOffsetToETC(EndTime);

            // The record takes its signal layout from the most recent info record and its ID from
            // the current counter, both set by ReadNextRawRecord.
            DataRecord nDataRecord = new DataRecord(StartTime, EndTime, this._LastInfoRecord);
            nDataRecord.InfoRecordID = this._infoRecordCounter;
            byte[] rawData = this.ReadPQZIPRAWdata(Length - 22);



            uint SizeAfterUncompression = this.ReadPQZIPuint();
            // The size is bounded to int because it sets the length of the LZO output buffer.
            if (SizeAfterUncompression > int.MaxValue)
            {
                throw new InvalidPQZIPFormatException("Uncompressed size exceeds the supported range, size: " + SizeAfterUncompression.ToString());
            }


            try
            {
                // Zlib output is used as returned, and SizeAfterUncompression is not consulted for
                // it. LZO writes into a buffer of exactly SizeAfterUncompression bytes. Both
                // branches then fall into the Uncompressed case, which just leaves the switch. An
                // unsupported method or any decompression failure becomes FaultyRecordException.
                switch (this._Compression)
                {
                    case CompressionType.Zlib:
                        rawData = ZLibWrapper.Uncompress(rawData, 2);
                        goto case CompressionType.Uncompressed;
                    case CompressionType.LZOx:
                        byte[] bData = new byte[(int)SizeAfterUncompression];

                        MiniLZO.Decompress(rawData, bData);

                        rawData = bData;
                        goto case CompressionType.Uncompressed;
                    default:
                        throw new NotSupportedException("Compression method not supported, number: " + this._Compression.ToString());
                    case CompressionType.Uncompressed:
                        break;


                }
            }
            catch (Exception e)
            {
                //Something in the format code wont allow decompression. Report as faulty record.
                throw new PQZIPStreamReaderException.FaultyRecordException(e);
            }
             
            // index is shared by reference across the ReadBinarySignal calls, so each signal is
            // read from where the previous one stopped, and descriptor order has to match payload
            // order. The byte counter is enough because the list holds at most 255 entries.
            uint index = 0;
            for (byte i = 0; i < nDataRecord.InfoRecord.SignalDescriptorsHeaders.Count; i++)
            {
                BinarySignal SignalValue = this.ReadBinarySignal(nDataRecord, i, rawData, ref index, nFlags);

                // Each signal is stored under its descriptor's Paramater, which is the key
                // ContainsSignal and TryGetSignal use in AdjustTimeDriftInFreqSignal.
                nDataRecord.AddBinarySignal(nDataRecord.InfoRecord.SignalDescriptorsHeaders[i].Paramater, SignalValue);
            }

            return nDataRecord;
        }
    }
}
