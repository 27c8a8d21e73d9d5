/*
 * Wraps one Intel MKL DFTI descriptor that the constructor sets up for a single length: real,
 * single-precision, one-dimensional, in-place and packed. The four transform methods only run it
 * on caller memory and return that memory.
 */
using FENROBEX.Data.MathProcessor.FFT.mkl;

namespace FENROBEX.Data.MathProcessor.FFT
{
    public class MKL
    {
        /// <summary>
        /// DFTI descriptor handle that the constructor creates and commits. Every transform uses
        /// it.
        /// </summary>
        nint Desc; // handle

        public MKL(int length)
        {
            int precision = DFTI.SINGLE;
            // PC-овые вычисления...
            // С одинарной точностью вполне достаточно ...
            int domain = DFTI.REAL;
            int dimention = 1; // размерность
            DFTI.DftiCreateDescriptor(ref Desc, precision, domain, dimention, length); // инициализация DFTI

            double backward_scale = 0;
            DFTI.DftiGetValue(Desc, DFTI.BACKWARD_SCALE, ref backward_scale);

            // In-place placement is why each transform passes the same buffer as both input and
            // output.
            DFTI.DftiSetValue(Desc, DFTI.PLACEMENT, DFTI.INPLACE);
            DFTI.DftiSetValue(Desc, DFTI.PACKED_FORMAT, DFTI.PACK_FORMAT);

            // Committing applies the settings above, so it must come after them and before any
            // compute call.
            DFTI.DftiCommitDescriptor(Desc);
        }

        // FFT
        public float[] FFT(float[] vector)
        {
            DFTI.DftiComputeForward(Desc, vector, vector);
            return vector;
        }

        // IFFT
        public float[] IFFT(float[] vector)
        {
            DFTI.DftiComputeBackward(Desc, vector, vector);
            return vector;
        }

        // IFFT
        public unsafe float* IFFT(float* vector)
        {
            DFTI.DftiComputeBackward(Desc, vector, vector);
            return vector;
        }

        // FFT
        public unsafe float* FFT(float* vector)
        {
            DFTI.DftiComputeForward(Desc, vector, vector);
            return vector;
        }

    }
}
