using System;
using System.IO;
using System.Xml.Serialization;

using FENROBEX.Jalrino.Gateway.Models;

namespace FENROBEX.Jalrino.Gateway.Utilities
{
    /// <summary>
    /// Helper utility functions for parsing out the parameter mapping.
    /// </summary>
    public static class MappingUtils
    {
        /// <summary>
        /// Parses an XML file stream into a proto meter model
        /// </summary>
        /// <param name="stream">File stream</param>
        /// <returns></returns>
        public static JalrinoProtoMap ParseJalrinoArchiveParameterMapping(Stream stream)
        {
            // Any read or deserialize failure is swallowed and reported as null, so callers must
            // check for null.
            try
            {
                // Disposing the reader also closes the stream that was passed in, so the caller
                // cannot reuse it afterwards.
                using (var fileReader = new StreamReader(stream))
                {
                    XmlSerializer des = new XmlSerializer(typeof(JalrinoProtoMap));
                    var data = des.Deserialize(fileReader) as JalrinoProtoMap;
                    if (data == null)
                        return null;

                    return data;
                }

            }
            catch (Exception)
            {

            }
            return null;
        }
    }
}
