/*
 * Byte codes for phases, ordered so that each phase pair follows its first phase: L1, L12, L2, L23
 * and so on.
 */
namespace FENROBEX.Server.Common.Data.Codes
{
    public enum CodesPhase : byte
    {
		L1,
		L12,
		L2,
		L23,
		L3,
		L31,
		L5,
		LN,
		L123,
        L123Delta,
        L123TopologyDependent,
        Frequncy,
        None
    }
}
