/*
 * Numbers resolutions with explicit values: Unknown is -1, Binary is 0, the four numbered
 * summaries are 1 to 4, and OneMinute is 5.
 */
namespace FENROBEX.Node.Common.Data
{
    ///////////////////////////////////////////////////////////////////////////////////////
    ////                                Summaries                                      ////
    ///////////////////////////////////////////////////////////////////////////////////////

    public enum SummaryResolution
    {
        Unknown = -1,
        Binary = 0,
        Summary1 = 1,
        Summary2 = 2,
        Summary3 = 3,
        Summary4 = 4,
        // Names the server and other parts use.
        OneMinute = 5,
    }
}
