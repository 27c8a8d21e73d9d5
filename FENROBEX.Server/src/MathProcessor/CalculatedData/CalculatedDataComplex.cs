using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.Enums;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using System.Numerics;
using FENROBEX.Data.MathProcessor;

namespace FENROBEX.Server.MathProcessor.CalculatedData
{
    /// <summary>
    /// Collects complex values per cycle in one flat list beside the base class's scalar results.
    /// </summary>
    public class CalculatedDataComplex : BaseCalculatedData
    {
        private List<Complex> _ComplexData;

        public CalculatedDataComplex(int NumberOfCycles, AvgCalculationType AvgType)
            : base(NumberOfCycles, AvgType)
        {

        }

        /// <summary>
        /// Sets up the complex list before base.Reset, which the base constructor calls, so the
        /// list exists from construction on.
        /// </summary>
        public override void Reset()
        {
            if (_ComplexData != null)
            {
                _ComplexData.Clear();
            }
            else
            {
                _ComplexData = new List<Complex>();
            }
            base.Reset();
        }

        /// <summary>
        /// Sum up a complex vector for one cycle
        /// </summary>
        /// <param name="values">List of complex numbers of one cycle </param>
        /// <param name="duration">The duration of the cycle</param>
        public void SummUp(List<Complex> values, double duration)
        {
            _ComplexData.AddRange(values);
            _counter = _counter + 1;


        }

        /// <summary>
        /// Get the vector array of complex numbers
        /// </summary>
        /// <returns>Returns the vector array with complex values as a computed signal</returns>
        public override BinaryComputedSignal GetBinaryComputedSignal(StandardMeasurementParameter parameter)
        {
            // Returns only the complex vector; no padding to the cycle count and no min, max or
            // average are filled in.
            return new BinaryComputedSignal() { AttributeComplexVector = this._ComplexData.ToArray() };
        }
    }



}
