/*
 * Declares an internal class with only an empty constructor and no state.
 */
namespace FENROBEX.Node.MathTools.CycleByCycle
{
    class SignalIOCollection
    {
        public SignalIOCollection()
        {
        }
    }
}
