/*
 * Describes a component (type, address, version, names, description, optional database settings)
 * and converts it to and from a compact binary record. ToByteArray writes a 4-byte length prefix,
 * one type byte and five zero-terminated ASCII strings. Parse2 reads that same layout back, while
 * Parse1 reads a shorter layout with a control byte, a type byte and three strings. The database
 * fields are held in memory only and take no part in the binary record.
 */
using System;

using System.Text;
using System.Net;
using FENROBEX.DBFramework;

namespace FENROBEX.Server.Common.Network.SolsaVel
{
    public class SolsaVelInfo
    {
        /// <summary>
        /// The enum value is cast straight to the type byte on write, but both parse methods map
        /// only 1, 2 and 3 back to Node, Site and Server. Every later member, such as
        /// FENROBEXServer (4) or Job (8), reads back as Unknown.
        /// </summary>
        public enum ComponentType
        {
            Unknown,
            Node,
            Site,
            Server,
            // Names the server and other parts use.
            FENROBEXServer,
            FENROBEXSite,
            Configuration,
            ComponentType_Server,
            Job
        }
        private Version _Version;
        private string _Url;
        private ComponentType _Type;
        private string _PhysicalName;
        private string _VirtualName;
        private string _Description;
        
        #region Database Connection Info

        //The database connection info is considered to be optional

        private DataSourceType _DataSourceType;
        /// <summary>
        /// This field and _DataSourceType are ignored by ToByteArray, Parse1 and Parse2.
        /// </summary>
        private string _DatabaseConnectionString;

        #endregion

        public SolsaVelInfo()
        {
            _Url = string.Empty;
            _Version = new Version(0, 0, 0, 0);
            _Type = ComponentType.Unknown;
            _PhysicalName = string.Empty;
            _VirtualName = string.Empty;
            _Description = string.Empty;

            _DataSourceType = DataSourceType.Unknown;
            _DatabaseConnectionString = string.Empty;
        }

        public byte[] ToByteArray()
        {
            int length = 0;

            byte[] data = new byte[1024];
            // Bytes 0 to 3 are reserved here and overwritten with the total length once it is
            // known.
            data[0] = 0;
            length += 4;

            data[length] = (byte)_Type;
            length++;

            string host = Dns.GetHostName();
            // The address comes from Dns.GetHostName at call time rather than from _Url, so a Url
            // set on the object is not written into the record.
            string url = "http://" + host + "/FENROBEX";

            // ASCII encoding turns any non-ASCII character into '?', so names round-trip unchanged
            // only when they are plain ASCII.
            byte[] bdata = Encoding.ASCII.GetBytes(url);
            System.Array.Copy(bdata, 0, data, length, bdata.Length);
            length += bdata.Length;
            // The zero byte ends each string and the parsers scan for it, so a string containing a
            // zero character would be cut short on read.
            data[length++] = (byte)0;

            bdata = Encoding.ASCII.GetBytes(_Version.ToString());
            System.Array.Copy(bdata, 0, data, length, bdata.Length);
            length += bdata.Length;
            data[length++] = (byte)0;

            bdata = Encoding.ASCII.GetBytes(_PhysicalName);
            System.Array.Copy(bdata, 0, data, length, bdata.Length);
            length += bdata.Length;
            data[length++] = (byte)0;

            bdata = Encoding.ASCII.GetBytes(_VirtualName);
            System.Array.Copy(bdata, 0, data, length, bdata.Length);
            length += bdata.Length;
            data[length++] = (byte)0;

            bdata = Encoding.ASCII.GetBytes(_Description);
            System.Array.Copy(bdata, 0, data, length, bdata.Length);
            length += bdata.Length;
            data[length++] = (byte)0;

            byte[] final = new byte[length];
            System.Array.Copy(data, 0, final, 0, length);

            // BitConverter writes the length in the machine's byte order, which Parse2 reads back
            // with BitConverter.ToInt32.
            System.Array.Copy(BitConverter.GetBytes(length), 0, final, 0, 4);

            return final;
        }

        /// <summary>
        /// Reads the shorter layout: byte 0 is a control byte, byte 1 the type, then
        /// zero-terminated url, version and physical name from offset 2. Only the name is optional
        /// and stays empty when the data ends right after the version terminator. A missing
        /// terminator in any string runs past the array and is rethrown as a wrapped Exception.
        /// </summary>
        public static SolsaVelInfo Parse1(byte[] data)
        {
            string url = string.Empty;
            string version = string.Empty;
            string name = string.Empty;
            ComponentType type = ComponentType.Unknown;

            try
            {
                byte ctrlByte = data[0];

                int type_val = data[1];
                switch (type_val)
                {
                    case 1:
                        type = ComponentType.Node;
                        break;
                    case 2:
                        type = ComponentType.Site;
                        break;
                    case 3:
                        type = ComponentType.Server;
                        break;
                }

                int index = 2;
                while (data[index] != (byte)0)
                {
                    url += Encoding.ASCII.GetString(new byte[] { data[index] });
                    index++;
                }

                index++;
                while (data[index] != (byte)0)
                {
                    version += Encoding.ASCII.GetString(new byte[] { data[index] });
                    index++;
                }

                index++;
                // This check lets records without a name field parse, but the scan inside still
                // relies on finding a terminator.
                if (index < data.Length)
                {
                    while (data[index] != (byte)0)
                    {
                        name += Encoding.ASCII.GetString(new byte[] { data[index] });
                        index++;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to parse binary data to ComponentInfo object.", ex);
            }

            // Version construction sits outside the try, so an empty or malformed version string
            // throws its own exception unwrapped rather than the parse exception.
            return new SolsaVelInfo() { Url = url, Version = new Version(version), Type = type, PhysicalName = name };
        }

        /// <summary>
        /// Reads the layout ToByteArray writes: a 4-byte length, the type at offset 4 and five
        /// zero-terminated strings from offset 5. Url and version are required, while physical
        /// name, virtual name and description each default to empty when the data ends before them.
        /// Each field is found by scanning for terminators, and the length prefix plays no part in
        /// where reading stops.
        /// </summary>
        public static SolsaVelInfo Parse2(byte[] data)
        {
            string url = string.Empty;
            string version = string.Empty;
            string phys_name = string.Empty;
            string virt_name = string.Empty;
            string description = string.Empty;
            ComponentType type = ComponentType.Unknown;

            try
            {
                int len = BitConverter.ToInt32(data, 0);

                int type_val = data[4];
                switch (type_val)
                {
                    case 1:
                        type = ComponentType.Node;
                        break;
                    case 2:
                        type = ComponentType.Site;
                        break;
                    case 3:
                        type = ComponentType.Server;
                        break;
                }

                int index = 5;
                while (data[index] != (byte)0)
                {
                    url += Encoding.ASCII.GetString(new byte[] { data[index] });
                    index++;
                }

                index++;
                while (data[index] != (byte)0)
                {
                    version += Encoding.ASCII.GetString(new byte[] { data[index] });
                    index++;
                }

                index++;
                if (index < data.Length)
                {
                    while (data[index] != (byte)0)
                    {
                        phys_name += Encoding.ASCII.GetString(new byte[] { data[index] });
                        index++;
                    }
                }

                // index moves past the previous terminator even when that field was skipped, and
                // the bound check below then stops further reads.
                index++;
                if (index < data.Length)
                {
                    while (data[index] != (byte)0)
                    {
                        virt_name += Encoding.ASCII.GetString(new byte[] { data[index] });
                        index++;
                    }
                }

                index++;
                if (index < data.Length)
                {
                    while (data[index] != (byte)0)
                    {
                        description += Encoding.ASCII.GetString(new byte[] { data[index] });
                        index++;
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Failed to parse binary data to ComponentInfo object.", ex);
            }

            return new SolsaVelInfo() { Url = url, Version = new Version(version), Type = type, PhysicalName = phys_name, VirtualName = virt_name, Description = description };
        }

        /// <summary>
        /// Reports the virtual name under the label Name and leaves out physical name, description
        /// and the database fields.
        /// </summary>
        public override string ToString()
        {
            StringBuilder str = new StringBuilder();
            str.Append("Url: " + _Url);
            str.Append(" ");
            str.Append("Type: " + _Type.ToString());
            str.Append(" ");
            str.Append("Version: " + _Version.ToString());
            str.Append(" ");
            str.Append("Name: " + _VirtualName);

            return str.ToString();
        }

        #region Public properties
        public Version Version
        {
            get { return _Version; }
            set { _Version = value; }
        }

        public string Url
        {
            get { return _Url; }
            set { _Url = value; }
        }

        public ComponentType Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        public string PhysicalName
        {
            get { return _PhysicalName; }
            set { _PhysicalName = value; }
        }

        public string VirtualName
        {
            get { return _VirtualName; }
            set { _VirtualName = value; }
        }

        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        public DataSourceType DataSourceType
        {
            get { return _DataSourceType; }
            set { _DataSourceType = value; }
        }

        public string DatabaseConnectionString
        {
            get { return _DatabaseConnectionString; }
            set { _DatabaseConnectionString = value; }
        }

        #endregion
    }
}
