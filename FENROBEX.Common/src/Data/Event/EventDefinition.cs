/*
 * Holds one event definition as a plain mutable record: a numeric code, an optional string code, a
 * category, a one-byte severity and two integer string IDs for description and category text.
 * Nothing is validated, and each property only reads or writes its backing field.
 */
namespace FENROBEX.Common.Data.Event
{
    /// Summary:
    ///     Used to define the event definition
    /// 
    public class EventDefinition
    {
        private EventCode _Code;
        /// <summary>
        /// May stay null; the pack then indexes this definition by numeric code only.
        /// </summary>
        private string _StringCode;
        private int _DescriptionStringID;
        private EventCategory _EventCategory;
        private int _CategoryStringID;
        private byte _EventSeverity;

        public EventDefinition()
        {
        }

        public int CategoryStringID
        {
            get
            {
                return _CategoryStringID;
            }
            set
            {
                _CategoryStringID = value;
            }
        }

        public byte EventSeverity{
            get
            {
                return _EventSeverity;
            }
            set
            {
                _EventSeverity = value;
            }
        }

        public EventCategory EventCategory{
            get
            {
                return _EventCategory;
            }
            set
            {
                _EventCategory = value;
            }
        }


        /// <summary>
        /// Used as the pack's lookup key when added; changing it afterwards does not re-key the
        /// pack.
        /// </summary>
        public EventCode Code
        {
            get
            {
                return _Code;
            }
            set
            {
                _Code = value;
            }
        }

        public string StringCode{
            get
            {
                return _StringCode;
            }
            set
            {
                _StringCode = value;
            }
        }

        public int DescriptionStringID
        {
            get
            {
                return _DescriptionStringID;
            }
            set
            {
                _DescriptionStringID = value;
            }
        }
    }
}
