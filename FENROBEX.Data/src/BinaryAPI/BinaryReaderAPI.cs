/*
 * A BinaryReader base for record readers: subclasses return each next record with a status and
 * report how far reading has got.
 */
using System.IO;

using FENROBEX.Data.FileProcess;
using FENROBEX.Data.RecordsContainer.Records;

namespace FENROBEX.Data.BinaryAPI
{
    public abstract class BinaryReaderAPI : BinaryReader
    {
        public BinaryReaderAPI(Stream stream) : base(stream){}

        public abstract ReadRecordStatus GetNextRecord(out FENROBEXRecordBase record);

        public abstract double ReadingPercentage { get; }
    }
}
