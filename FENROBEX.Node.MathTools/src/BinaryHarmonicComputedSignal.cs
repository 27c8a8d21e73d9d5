/*
 * Declares an empty internal class that holds no data or behavior.
 */
namespace FENROBEX.Node.MathTools {
    class BinaryHarmonicComputedSignal {
    }
}
