/*
 * Holds a vector of complex numbers whose parts are either float or double.
 * SetVectorGenericTemplateType must run before Set, because it fixes the part size and the type
 * that Set checks. Set splits the raw bytes into real and imaginary pairs and adds one complex
 * scalar per pair to the inherited Elements list.
 */
using System;
using FENROBEX.PQDif.Common.Data;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.PQDifBinary.Scalars;
using FENROBEX.Data.Common.Values;

namespace FENROBEX.PQDif.Common.PQDifBinary.Vectors
{
    /// <summary>
    /// complex vector representation
    /// </summary>
    internal class ComplexVector<T> : Vector
    {
        /// <summary>
        /// Byte size of one part, 8 for double and 4 for float; it stays 0 until
        /// SetVectorGenericTemplateType runs.
        /// </summary>
        private int _ValueSize;
        private Type _ParameterType;
        public ComplexVector()
        {
        }

        public void SetVectorGenericTemplateType()
        {
            _ParameterType = typeof(T);

            // Any type parameter other than double or float is rejected here with an exception.
            if (_ParameterType == typeof(double))
            {
                _ValueSize = 8;
            }
            else if (_ParameterType == typeof(float))
            {
                _ValueSize = 4;
            }
            else
                throw new ArgumentException("Complex value type is not valid (should be double or float only)");
        }

        public override int Count
        {
            get { return Elements.Count; }
        }

        public void Set(byte[] BytesArray, int Count)
        {
            // Each value takes two parts, so two double values need 2 * 8 * 2 = 32 bytes.
            if (BytesArray.Length != Count * _ValueSize * 2)
                throw new ArgumentException("Cannot set complex vector data");

            for (int i = 0; i < Count; i++)
            {
                // Holds one value: the real part at index 0, and the imaginary part at _ValueSize,
                // which is 4 for float or 8 for double.
                byte[] realValue = new byte[_ValueSize * 2];
                Array.Copy(BytesArray, i * _ValueSize * 2, realValue, 0, _ValueSize * 2);
                if (_ParameterType == typeof(float))
                {
                    float realFloat = BitConverter.ToSingle(realValue, 0);
                    float imaFInumberoat = BitConverter.ToSingle(realValue, 4);
                    ComplexFloatScalar complexFloatScalar = new ComplexFloatScalar(realFloat, imaFInumberoat);

                    Elements.Add(complexFloatScalar);
                }
                else if (_ParameterType == typeof(double))
                {
                    double realDouble = BitConverter.ToDouble(realValue, 0);
                    double imaDOucbleNumber = BitConverter.ToDouble(realValue, 8);
                    ComplexDoubleScalar complexDoubleScalar = new ComplexDoubleScalar(realDouble, imaDOucbleNumber);
                    Elements.Add(complexDoubleScalar);
                }
                else
                {
                    throw new Exception("Comlpex vector should be only doublr or float Type!");
                }
            }
        }
        public override int DataSize
        {
            // Counts 16 bytes per double value or 8 per float value, plus the 4-byte count,
            // matching what is read in Set.
            get { return (typeof(T) == typeof(double) ? 16 : 8) * Elements.Count + 4; }
        }

        public override RecordType DataType
        {
            get { return Common.RecordType.Vector; }
        }

        public override PhysicalDataType PhysicalDataType
        {
            get
            {
                // Before the template type is set, _ParameterType is null and COMPLEX8 is
                // reported.
                if (_ParameterType == typeof(double))
                {
                    return PhysicalDataType.ID_PHYS_TYPE_COMPLEX16;
                }
                else
                {
                    return PhysicalDataType.ID_PHYS_TYPE_COMPLEX8;
                }
            }
        }
    }
}
