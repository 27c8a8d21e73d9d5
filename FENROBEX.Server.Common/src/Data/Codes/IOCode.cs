using System;

namespace FENROBEX.Server.Common.Data.Codes
{
    public class IOCode : BinaryBaseCode
    {
        private CodeIOType _IOType;
        private int _Channel;

        public IOCode(string CodeName, CodesGroup CodeGroup, BinaryBasedBasicCodesType CodeBinaryBasedBasicCodes, 
            CodesAttribute CodeAvailableAttributes, 
            CodesQuantityUnit CodeQuantityUnit, CodesComputationType ComputationType, 
            CodeIOType IOType, int Channel, AvgCalculationType AvgType)
            : base(CodeName, CodeGroup, CodeBinaryBasedBasicCodes, CodeAvailableAttributes, CodeQuantityUnit, ComputationType, AvgType)
        {
            _IOType = IOType;            
            _Channel = Channel;
        }


        #region Properties

        /// <summary>
        /// Channel Number for this IO Code
        /// </summary>
        public int Channel
        {
            get { return _Channel; }
        }

        /// <summary>
        /// I0 Type for this IO Code
        /// </summary>
        public CodeIOType IOType
        {
            get { return _IOType; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clone function
        /// </summary>
        public override object Clone()
        {
            string codeName = this.CodeName;
            CodesGroup group = this.Group;
            CodesAttribute attribute = this.ParameterAttribute;
            CodesQuantityUnit unit = this.QuantityUnit;
            BinaryBasedBasicCodesType binaryBasedBasicCodesType = this.BinaryBasedBasicCodes;
            CodesComputationType computationType = this.ComputationType;
            CodeIOType ioType = this.IOType;
            int channel = this.Channel;

            // The clone always uses Arithmetic and does not copy the source's AvgType. Clones
            // compare equal only as far as Equals, and the base Equals, ignore the average type.
            IOCode newCode = new IOCode(codeName, group, binaryBasedBasicCodesType, attribute, unit, computationType,
                ioType, channel, AvgCalculationType.Arithmetic); //set to default AvgCalculationType.Arithmentic

            return newCode;
        }

        /// <summary>
        /// Returns true if this IO Code is equal to the specified object.  i.e the input object has the same properties as this Code.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Any IOCode instance passes this check, including a subclass.
            if (!(obj is IOCode))
                return false;

            IOCode code = (IOCode)obj;
            CodeIOType ioType = code.IOType;
            int channel = code.Channel;

            if (ioType != this.IOType)
                return false;
            if (channel != this.Channel)
                return false;

            // After the IO type and channel match, the base class comparison decides the result.
            return base.Equals(obj);
        }

        #endregion


    }
}
