using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace FENROBEX.Data.Configurations.MappingFiles
{
    /// <summary>
    /// time zone mapping between index and name
    /// </summary>
    public class TimeZoneMapping
    {

        private const string FENROBEX_DIRECTORY = "FENROBEX";
        private const string CONFIGURATION_DIRECTORY = "Configurations";
        private const string MAP_DIRECTORY = "TimeZoneMap";

        private Dictionary<uint, string> _indexToName;
        private Dictionary<string, uint> _nameToIndex;

        /// <summary>
        /// The static constructor builds the shared instance once. The lock object is never used in
        /// the shown code.
        /// </summary>
        private static volatile TimeZoneMapping _Instance = null;
        private static readonly object _Lock = new object();

        static TimeZoneMapping()
        {
            _Instance = new TimeZoneMapping();
        }

        /// <summary>
        /// The constructor is public, so every new instance reads the file again. It does not use
        /// the shared instance.
        /// </summary>
        public TimeZoneMapping()
        {
            this._indexToName = new Dictionary<uint, string>();
            this._nameToIndex = new Dictionary<string, uint>();
            InitMapping();
        }

        private void InitMapping()
        {
            try
            {
                //get the mapping file from the directory of this dll
                string path = System
                    .IO
                    .Path
                    .GetDirectoryName
                    (new Uri(Assembly.GetAssembly(typeof(TimeZoneMapping)).CodeBase).LocalPath);

                var isExists = Directory.Exists(path);
                //init timezone map
                using (FileStream str = new FileStream(Directory.GetFiles(Path.Combine(path, MAP_DIRECTORY))[0], FileMode.Open, FileAccess.Read))
                    using (XmlReader XmlRead = XmlReader.Create(str))
                {

                    XmlRead.Read();
                    XmlRead.MoveToContent();
                    XmlRead.ReadStartElement(TimeZoneMappingXMLAttributes.TimeZones.ToString());
                    XmlRead.MoveToContent();
                    // Reads TimeZone elements in sequence. Each one must list Name before Index,
                    // because ReadElementString expects that exact order.
                    while (XmlRead.Name == TimeZoneMappingXMLAttributes.TimeZone.ToString())
                    {
                        //get time zone
                        XmlRead.ReadStartElement(TimeZoneMappingXMLAttributes.TimeZone.ToString());
                        XmlRead.MoveToContent();

                        string name = XmlRead.ReadElementString(TimeZoneMappingXMLAttributes.Name.ToString());
                        XmlRead.MoveToContent();
                        string index = XmlRead.ReadElementString(TimeZoneMappingXMLAttributes.Index.ToString());
                        XmlRead.MoveToContent();

                        uint indexNum = 0;
                        // An index that fails to parse becomes 0, so bad entries collide on index
                        // 0 and the last one wins.
                        uint.TryParse(index, out indexNum);

                        // Duplicate names or indexes overwrite earlier entries, so the two maps
                        // can disagree in size.
                        _indexToName[indexNum] = name;
                        _nameToIndex[name] = indexNum;

                        XmlRead.ReadEndElement();
                        XmlRead.MoveToContent();


                    }


                    XmlRead.ReadEndElement();
                    XmlRead.MoveToContent();

                }


            }
            catch
            {
            }

        }

        public static TimeZoneMapping Instance
        {
            get { return _Instance; }
        }

        /// <summary>
        /// try to get the time zone index by time zone name
        /// </summary>
        /// <param name="name">time zone name</param>
        /// <param name="index">index of time zone</param>
        /// <returns> true if the name exsits in the mapping</returns>
        public bool TryGetTimeZoneIndex(string name, out uint index)
        {
            // A null name throws ArgumentNullException from the dictionary lookup.
            return this._nameToIndex.TryGetValue(name, out index);
        }

        /// <summary>
        /// try to get the time zone name by its index
        /// </summary>
        /// <param name="index">index of time zone</param>
        /// <param name="name">name of time zone</param>
        /// <returns> true if the index exsits in the mapping</returns>
        public bool TryGetTimeZoneName(uint index, out string name)
        {
            return this._indexToName.TryGetValue(index, out name);
        }

    }


}
