/*
 * Outcome of processing a PQZIP directory: missing, fully parsed, parsed with skips, or partly
 * parsed.
 */
namespace FENROBEX.PQZIP
{
    public enum PQZIPDirectoryStatus
    {
        NotExists,
        DoneAllFilesParsed,
        DoneSomeFilesSkipped,
        SomeFilesParsed,
    }
}
