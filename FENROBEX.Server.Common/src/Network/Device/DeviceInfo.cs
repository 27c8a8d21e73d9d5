/*
 * Decodes a device's binary reply to a broadcast scan into a DeviceInfo, which carries the
 * device's network settings, serial number and text fields as a data contract. Parse reads a fixed
 * layout. After four leading bytes comes an ASCII signature at offset 4 that must equal
 * DeviceScanner.SIGNATURE. Then come the IP mode byte at 12, the IP address, subnet mask and
 * gateway as four bytes each from 13, 17 and 21, and a six-byte serial number at 25. Four
 * zero-terminated ASCII strings follow from offset 31. Any failure while reading is reported as a
 * single wrapping Exception.
 */
using System;
using System.Text;
using System.Net;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Network.Device
{
    /// <summary>
    /// Defines the result of a broadcast scan
    /// </summary>
    [DataContract]
    public class DeviceInfo
    {
        private IPAddress _IPAddress;
        /// <summary>
        /// Gets or sets the IP address
        /// </summary>
        [DataMember]
        public IPAddress IPAddress
        {
            get { return _IPAddress; }
            set { _IPAddress = value; }
        }

        private IPAddress _SubnetMask;
        /// <summary>
        /// Gets or sets the subnet mask
        /// </summary>
        [DataMember]
        public IPAddress SubnetMask
        {
            get { return _SubnetMask; }
            set { _SubnetMask = value; }
        }

        private IPAddress _GateWayIP;
        /// <summary>
        /// Gets or sets the gateway ip
        /// </summary>
        [DataMember]
        public IPAddress GateWayIP
        {
            get { return _GateWayIP; }
            set { _GateWayIP = value; }
        }

        private string _Description;
        /// <summary>
        /// Gets or sets the description
        /// </summary>
        [DataMember]
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        private byte _IPMode;
        /// <summary>
        /// Gets or sets the IPMode.
        /// </summary>
        [DataMember]
        public byte IPMode
        {
            get { return _IPMode; }
            set { _IPMode = value; }
        }

        /// <summary>
        /// Parse fills this from the second string, but it has no property and no DataMember, so it
        /// is not serialized with the contract.
        /// </summary>
        private string _PartName;

        private byte[] _SerialNumber;
        /// <summary>
        /// Gets the Serial number.
        /// </summary>
        [DataMember]
        public byte[] SerialNumber
        {
            get { return _SerialNumber; }
            set { _SerialNumber = value; }
        }

        private string _FirmWareVersion;
        /// <summary>
        /// Gets or sets the firmware version
        /// </summary>
        [DataMember]
        public string FirmWareVersion
        {
            get { return _FirmWareVersion; }
            set { _FirmWareVersion = value; }
        }

        private string _HardWareVersion;
        /// <summary>
        /// Gets or sets the hardware version
        /// </summary>
        [DataMember]
        public string HardWareVersion
        {
            get { return _HardWareVersion; }
            set { _HardWareVersion = value; }
        }

        /// <summary>
        /// Builds a new DeviceInfo without changing data. The input must hold the 31 fixed bytes
        /// plus four zero-terminated strings, or reading past the end raises an exception that the
        /// catch below wraps.
        /// </summary>
        public static DeviceInfo Parse(byte[] data)
        {
            IPAddress ip = IPAddress.None;
            string description = string.Empty;
            DeviceInfo deviceInfo = new DeviceInfo();
            try
            {
                byte header0 = data[0];
                byte header1 = data[1];
                byte header2 = data[2];
                byte header3 = data[3];

                //Signature.
                byte[] signature = new byte[DeviceScanner.SIGNATURE.Length];
                Array.Copy(data, 4, signature, 0, DeviceScanner.SIGNATURE.Length);
                string sig = Encoding.ASCII.GetString(signature);
                // The comparison is exact and case-sensitive. The FormatException thrown on
                // mismatch is wrapped by the catch like every other error.
                if (!sig.Equals(DeviceScanner.SIGNATURE))
                    throw new FormatException("Invalid signature");

                //IPMode                
                byte[] ipBytes = new byte[4];
                deviceInfo._IPMode = data[12];

                //IP
                Array.Copy(data, 13, ipBytes, 0, 4);
                deviceInfo._IPAddress = new IPAddress(ipBytes);

                //Subnet.
                Array.Copy(data, 17, ipBytes, 0, 4);
                deviceInfo._SubnetMask = new IPAddress(ipBytes);

                //Gateway.
                Array.Copy(data, 21, ipBytes, 0, 4);
                deviceInfo._GateWayIP = new IPAddress(ipBytes);

                //Serial number.
                byte[] snBytes = new byte[6];
                // Copied into its own array, so the result does not share the caller's buffer.
                Array.Copy(data, 25, snBytes, 0, 6);
                deviceInfo._SerialNumber = snBytes;

                int startIndex = 31;
                // Scans forward to the next zero byte. For bytes 65 66 0 starting at 31, the loop
                // stops at 33, giving the two-character string AB, and the next string starts at
                // 34. A zero right at startIndex gives an empty string.
                int index = startIndex;
                while (data[index] != 0) index++;

                deviceInfo._Description = Encoding.ASCII.GetString(data, startIndex, index - startIndex);


                //Part Name.
                startIndex = index + 1;
                index = startIndex;
                while (data[index] != 0) index++;
                deviceInfo._PartName = Encoding.ASCII.GetString(data, startIndex, index - startIndex);

                //Firmware version.
                startIndex = index + 1;
                index = startIndex;
                while (data[index] != 0) index++;
                deviceInfo._FirmWareVersion = Encoding.ASCII.GetString(data, startIndex, index - startIndex);

                //Hardware version.
                startIndex = index + 1;
                index = startIndex;
                while (data[index] != 0) index++;
                deviceInfo._HardWareVersion = Encoding.ASCII.GetString(data, startIndex, index - startIndex);

            }
            catch (Exception e)
            {
                // Wraps every failure the same way, whether a signature mismatch, null data or an
                // IndexOutOfRangeException from a missing terminator, so callers get this message
                // with the cause as the inner exception.
                throw new Exception("Failed to parse binary data to DeviceInfo object.", e);
            }

            return deviceInfo;
        }
    }
}
