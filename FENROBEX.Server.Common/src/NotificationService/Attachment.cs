/*
 * Holds a named byte payload with a type and a source component, marked as a WCF data contract.
 * Every constructor chains to the parameterless one, so the type stays Unknown unless a
 * constructor sets it. After construction, values change only through the private setters, which
 * the data contract serializer uses when reading the object back.
 */
using System;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.NotificationService
{
    [DataContract]
    public class Attachment
    {
        public Attachment()
        {
            // Default for every constructor that takes no type argument, such as the Name/Data
            // overload.
            _AttachmentType = AttachmentType.Unknown;
        }
        public Attachment(string Name, byte[] Data)
            : this()
        {
            _Name = Name;
            _Data = Data;
        }
        public Attachment(string Name, AttachmentType Type)
            : this()
        {
            _Name = Name;
            _AttachmentType = Type;
            // With no payload, HasData is false and reading Size fails.
            _Data = null;
        }
        public Attachment(string Name, AttachmentType Type, byte[] Data)
            : this()
        {
            _Name = Name;
            _AttachmentType = Type;
            _Data = Data;
        }
        public Attachment(string Name, AttachmentType Type, byte[] Data, string Source)
            : this()
        {
            _Name = Name;
            _AttachmentType = Type;
            _Data = Data;
            _SourceComponent = Source;
        }
        /// <summary>
        /// Reads _Data.Length directly, so HasData must be true first; with null data this throws
        /// NullReferenceException.
        /// </summary>
        public long Size
        {
            get
            {
                return _Data.Length;
            }
        }
        public bool HasData
        {
            get
            {
                return !(_Data == null);
            }
        }

        byte[] _Data;
        /// <summary>
        /// DataMember on the property means the serializer goes through the private setter, not the
        /// field.
        /// </summary>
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

        AttachmentType _AttachmentType;
        [DataMember]
        public AttachmentType DataType
        {
            get
            {
                return _AttachmentType;
            }
            private set
            {
                _AttachmentType = value;
            }
        }

        string _Name;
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

        string _SourceComponent;
        [DataMember]
        public string SourceComponent
        {
            get
            {
                return _SourceComponent;
            }
            private set
            {
                _SourceComponent = value;
            }
        }
    }
}
