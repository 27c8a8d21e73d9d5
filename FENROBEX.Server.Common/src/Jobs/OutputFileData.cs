/*
 * Named output file of a job, carried through DataContract serialization as a name, raw bytes and
 * a size. Values are set only through the constructors, or by the serializer through the private
 * setters.
 */
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Jobs
{
    /// <summary>
    /// Container for all parameters and reports which can be output of job.  
    /// </summary>
    [DataContract]
    public class OutputFileData
    {
        private string _Name;
        private byte[] _Data;
        private long _Size;

        /// <summary>
        /// Leaves Size at 0; nothing derives it from Data.Length.
        /// </summary>
        public OutputFileData(string mName, byte[] mData)
        {
            this._Name = mName;
            this._Data = mData;
        }

        public OutputFileData(string mName, byte[] mData, long mSize)
        {
            this._Name = mName;
            this._Data = mData;
            this._Size = mSize;
        }
        /// <summary>
        /// Records a size without content: Data stays null, so readers must check it before use.
        /// </summary>
        public OutputFileData(string mName, long mSize)
        {
            this._Name = mName;
            this._Size = mSize;
        }

        [DataMember]
        public string Name
        {
            get
            {
                return _Name;
            }
            private set
            {
                _Name = value;
            }
        }

        [DataMember]
        public byte[] Data
        {
            get
            {
                return _Data;
            }
            private set
            {
                _Data = value;
            }
        }

        /// <summary>
        /// Size is stored as given and may differ from Data.Length when both are supplied.
        /// </summary>
        [DataMember]
        public long Size
        {
            get
            {
                return _Size;
            }
            private set
            {
                _Size = value;
            }
        }
    }
}
