/*
 * Numbers the wiring topologies 1 through 7, with None set to 0xFF rather than 0.
 */
namespace FENROBEX.PQDIFEngine.Common.Enum
{
    public enum PQDIFTopologyEnum
    {
        ID_SINGLE_PHASE = 1,
        ID_2ELEMENT_DELTA = 2,
        ID_2_5ELEMENT_WYE = 3,
        ID_3ELMENT_WYE = 4,
        ID_3ELEMENT_DELTA = 5,
        ID_SPLIT_PHASE = 6,
        ID_2ELEMENT_2PHASE = 7,

        None = 0xFF
    }
}
