/*
 * Declares the two job execution kinds, the progress callback delegate, and distinct power-of-two
 * constants that can be combined as bit flags.
 */
namespace FENROBEX.Site.Jobs
{
    public enum ExecutionType
    {
        EventTriggered,
        Scheduled
    }

    public delegate void ProgressChangedHandler(double NewProgress, 
        object StateObj);

    public static class CombinedPhase
    {
        public const int ID_PHASE_AN=1;
        public const int ID_PHASE_BN=2;
        public const int ID_PHASE_CN=4;
        public const int ID_DUAL_MODE = 8;
    }
}
