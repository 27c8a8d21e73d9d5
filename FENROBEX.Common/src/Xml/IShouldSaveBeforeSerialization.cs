/*
 * Declares one parameterless hook for implementers to run before serialization.
 */
using System.Xml;
using System.Xml.Serialization;


namespace FENROBEX.Common.Xml
{
    public interface IShouldSaveBeforeSerialization
    {



        void SaveBeforeSerialization();



    }


}
