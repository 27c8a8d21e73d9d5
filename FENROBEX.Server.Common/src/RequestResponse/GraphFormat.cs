/*
 * Serializable graph format choices; PQDIFXML, with value 0, is the only one.
 */
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.RequestResponse
{
    [DataContractAttribute()]
    public enum GraphFormat
    {
        /// <summary>
        /// PQDIFXML
        /// </summary>
        [EnumMember()]
        PQDIFXML = 0
    }
}
