namespace FENROBEX.Site.Common.TOU_Data
{
    /// <summary>
    /// Used for Storing Billing Dates.
    /// <para>
    /// Time - Start of the Billing date.
    /// </para>
    /// <para>
    /// Hold - Unknown VALUE.
    /// </para>
    /// <para>
    /// ID - Unique integer that identifies the Billing date.
    /// </para>
    /// </summary>
    public class BillingDate : System.IEquatable<BillingDate>
    {
        /// <summary>
        /// Struct size in Bytes
        /// </summary>
        public static readonly int BytesLength = 2 * sizeof(long);

        System.DateTime _Time;
        System.TimeSpan _Hold;
        int _ID;

        /// <summary>
        /// Setup the initial Values.
        /// </summary>
        /// <param name="time"> Start Time of the Billing Date. </param>
        /// <param name="hold">Unknown TimeSpan value. </param>
        /// <param name="id"> Unique BillingDate identity. </param>
        public BillingDate(System.DateTime time, System.TimeSpan hold, int id)
        {
            _Time = time;
            _Hold = hold;
            _ID = id;
        }
        /// <summary>
        /// Default Constructor
        /// </summary>
        public BillingDate()
        {
            // MinValue and ID -1 mark an unset date; FromByteArray never sets ID, so dates read
            // from a file keep -1.
            _Time = System.DateTime.MinValue;
            _Hold = System.TimeSpan.MinValue;
            _ID = -1;
        }

        /// <summary>
        /// Start Time of the Billing Date.
        /// </summary>
        public System.DateTime Time { get { return _Time; } }
        /// <summary>
        /// Unknown TimeSpan value.
        /// Hard to guess.
        /// </summary>
        public System.TimeSpan Hold { get { return _Hold; } }
        /// <summary>
        /// Unique BillingDate identity.
        /// </summary>
        public int ID { get { return _ID; } }
        /// <summary>
        /// Take the propertise of a binary file and pars them to a data struct.
        /// </summary>
        /// <param name="buffer"> Array to read from.</param>
        public void FromByteArray(byte[] buffer)
        {
            // Exactly 16 bytes: Int64 ticks of Time, then Int64 ticks of Hold, in BitConverter's
            // machine byte order.
            if (buffer.Length != BytesLength)
                throw new System.FormatException();
            byte[] buf1 = new byte[8];
            System.Array.Copy(buffer, 0, buf1, 0, 8);
            // Ticks outside the DateTime range make the constructor throw
            // ArgumentOutOfRangeException; TimeSpan accepts any Int64.
            _Time = new System.DateTime(System.BitConverter.ToInt64(buf1, 0));
            byte[] buf2 = new byte[8];
            System.Array.Copy(buffer, 8, buf2, 0, 8);
            _Hold = new System.TimeSpan(System.BitConverter.ToInt64(buf2, 0));
        }
        /// <summary>
        /// Comparing for equality
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(BillingDate other)
        {
            if (other == null)
                return false;
            // ID is ignored, so dates that differ only in ID are equal.
            if (_Time == other.Time && _Hold == other.Hold)
                return true;
            return false;
        }
    }
}
