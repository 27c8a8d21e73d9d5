/*
 * Numbers the kinds of records the viewer handles, from binaries through compliance, with explicit
 * values 0 to 8.
 */
#pragma warning disable 1591

namespace FENROBEX.PQZIP.Viewer
{
    public enum RecordTypes
    {
        Binaries = 0,
        Events = 1,
        SystemEvents = 2,
        PQEvents = 3,
        Energy = 4,
        Flickering = 5,
        Temperature = 6,
        FlickeringAndTemperature = 7,
        Compliance = 8
    }
}

#pragma warning restore 1591
