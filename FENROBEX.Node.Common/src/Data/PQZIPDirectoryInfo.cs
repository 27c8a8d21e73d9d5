namespace FENROBEX.Node.Common.Data
{
	using System;
	
	using FENROBEX.Server.Common.PQZIP;
	
	public class PQZIPDirectoryInfo
    {
        string _FullName;
        string _DirectoryName;
        /// <summary>
        /// The constructor never sets this, so Status stays null until assigned.
        /// </summary>
        PQZIPDirectoryStatus? _Status;
        DateTime? _CreationDate;        
        string _DeviceIdentifier;
        
        /// <summary>
        /// Same as new PQZIPDirectoryInfo (,true);
        /// </summary>
        public PQZIPDirectoryInfo(string DirectoryName)
            : this(DirectoryName, true)
        {

        }
        /// <summary>
        /// Constructor for PQZipDirectoryInfo. This creteates an internal information that reflect
        /// a zip directory. This is used a lot when the PQZIP format is used for storing information
        /// one the disk
        /// </summary>
        /// <param name="DirectoryName">Name of the directory. Can also be a fully qualified path</param>
        /// <param name="ParseName">if true, parse the directory name to get the date and set the deviceId.
        /// Else, these value should be set, and will be used at creation of zip files (used when 
        /// we do not want to know anything about the content of a zip file).
        /// Any pqzip directory name should be parsable
        /// </param>
        public PQZIPDirectoryInfo(string DirectoryName, bool ParseName)
        {
            // When ParseName is false, CreationDate and DeviceIdentifier stay null until set
            // through their properties.
            if(ParseName)
            {
                // Receives the whole string as passed in, not the last segment, because the split
                // happens afterwards.
                _CreationDate = PQZipUtils.GetTSFromDirectory(DirectoryName);
                _DeviceIdentifier = "Obselete";
            }
            _FullName = DirectoryName;
            // Splits only on '/', so "root/sub/leaf" gives "leaf", while a path using '\' stays
            // whole. A null DirectoryName throws a NullReferenceException here.
            var tmp = DirectoryName.Split('/');
            // With no '/', Split returns one element, and the name is kept as given.
            if (tmp.Length > 1)
            {
                _DirectoryName = tmp[tmp.Length - 1];
            }
            else
            {
                _DirectoryName = DirectoryName;                
            }
        }
        /// <summary>
        /// Returns the last segment of the name, after the constructor is finished
        /// </summary>
        public string DirectoryName { get { return _DirectoryName; } }
        /// <summary>
        /// Returns the full path of the directory. This is passed throw the contructor. So this could be
        /// a real relative name as invented by the storage service
        /// </summary>
        public string FullName { get { return _FullName; } }
        
        /// <summary>
        /// Returns, if set, the status of the PQZIP directory
        /// </summary>
        public PQZIPDirectoryStatus? Status { get { return _Status; } set { _Status = value; } }
        
        /// <summary>
        /// Returns the creation date either by parsing the name, or as set.
        /// </summary>
        public DateTime? CreationDate { get { return _CreationDate; } set { _CreationDate = value; } }        
        
        /// <summary>
        /// device identifer. Not used anymore.
        /// </summary>
        public string DeviceIdentifier { get { return _DeviceIdentifier; } set { _DeviceIdentifier = value; } }
        
    }
}
