using System.Xml;
using System.Xml.Serialization;


namespace FENROBEX.Common.Xml
{
    //** called only when the object is created using the XmlSerialization
    public interface IInitializeAfterDeSerialization
    {



        /// <summary>
        /// An implementer should rebuild any lookup state from the deserialized fields, because the
        /// XmlSerializer only sets the public members.
        /// </summary>
        void InitializeAfterDeSerialization(params object[] args);



    }


}
