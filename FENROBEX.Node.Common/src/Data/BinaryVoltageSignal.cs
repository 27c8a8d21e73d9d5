using System;
using System.Collections.Generic;

namespace FENROBEX.Node.Common.Data {
    /// <summary>
    /// Voltage variant. It differs from the base only by the concrete type it creates.
    /// </summary>
    public class BinaryVoltageSignal : BinaryCurrentVoltageSignal {
        #region Constructors
        public BinaryVoltageSignal()
            : base() { }

        public BinaryVoltageSignal(Dictionary<Int32, Harmonic> Harmonics)
            : base(Harmonics) { }
        #endregion Constructors

        #region Overridings
        /// <summary>
        /// Create a concrete instance that is the exact type as the called object.
        /// </summary>
        /// <returns></returns>
        protected override BinaryCurrentVoltageSignal CreateConcrete() {
            // Makes Clone and Join return a BinaryVoltageSignal.
            return new BinaryVoltageSignal();
        }
        #endregion Overridings
    }
}
