// Written from its caller (ucEventViewerData.TranslatePhase; the original file is not in the sources): an
// event's phases as a bit mask (L1 = 1, L2 = 2, L3 = 4), as the translation keys General_PhaseTypes_* read.
namespace FENROBEX.Client.Winform.UIElements.Main
{
    public enum PhaseTypes
    {
        L1 = 1,
        L2 = 2,
        L12 = 3,
        L3 = 4,
        L13 = 5,
        L23 = 6,
        L123 = 7
    }
}
