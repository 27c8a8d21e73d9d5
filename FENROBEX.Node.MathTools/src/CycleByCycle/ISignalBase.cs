using FENROBEX.Node.MathTools.ClassA;
using FENROBEX.Node.MathTools.CycleByCycle;

namespace FENROBEX.Node.MathTools.CycleByCycle
{
    /// <summary>
    /// Method prototypes for all phases for CBC
    /// </summary>
    public interface ISignalBase
    {
        /// <summary>
        /// Moves on to the next cycle before that cycle is calculated and summed.
        /// </summary>
        void NextCycle();
        void Calculate();
        /// <summary>
        /// IsBinaryState chooses which kind of harmonic output is produced.
        /// </summary>
        void CalculateHarmonics(bool IsBinaryState);

        void SummUp();
        void SummUpHarmonics();

        void Reset();

        /// <summary>
        /// Tells callers whether the signal has been set up for use.
        /// </summary>
        bool IsInitialized { get; }
    }
}
