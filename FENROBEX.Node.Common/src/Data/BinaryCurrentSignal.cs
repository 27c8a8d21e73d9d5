using System;
using System.Collections.Generic;

namespace FENROBEX.Node.Common.Data {
    /// <summary>
    /// Represents a binary PQ wave current signal.
    /// </summary>
    public class BinaryCurrentSignal : BinaryCurrentVoltageSignal {
        #region Constructors
        /// <summary>
        /// Creates a new instance of BinaryCurrentSignal.
        /// </summary>
        public BinaryCurrentSignal()
            : base() { }

        /// <summary>
        /// Creates a new instance of BinaryCurrentSignal, with
        /// the given set of Harmonics.
        /// </summary>
        /// <param name="Harmonics"></param>
        public BinaryCurrentSignal(Dictionary<Int32, Harmonic> Harmonics)
            : base(Harmonics) { }
        #endregion Constructors

        #region Overridings
        /// <summary>
        /// Create a concrete instance that is the exact type as the called object.
        /// </summary>
        /// <returns></returns>
        protected override BinaryCurrentVoltageSignal CreateConcrete() {
            // Makes Clone and Join return a BinaryCurrentSignal instead of the base type, so the
            // result keeps the caller's kind of signal.
            return new BinaryCurrentSignal();
        }
        #endregion overridings
    }
}
