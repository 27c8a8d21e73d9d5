/*
 * Two options, MirrorLimit and AbsoluteSignVal, numbered implicitly as zero and one.
 */
namespace FENROBEX.Server.Common.EventDetectionModule.Transient.Enums
{
    public enum HandleMinusRefEnum
    {
        MirrorLimit,
        AbsoluteSignVal
    }
}
