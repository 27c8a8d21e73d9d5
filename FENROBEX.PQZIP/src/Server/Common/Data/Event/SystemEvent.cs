/*
 * Event built on EventBase that can also carry a raw byte array.
 */
namespace FENROBEX.Server.Common.Data.Event
{
    public class SystemEvent : EventBase
    {
        #region Private Fields

        /// <summary>
        /// Null until set; the property stores and returns the same array reference, so a change
        /// made through either side shows in both.
        /// </summary>
        private byte[] _AditionalBinaryData;

        #endregion

        #region Constructors

        public SystemEvent() : base()
        {
        }

        #endregion

        #region Public Properties

        public byte[] AditionalBinaryData
        {
            get { return _AditionalBinaryData; }
            set { _AditionalBinaryData = value; }
        }

        #endregion
    }
}
