using System;
using System.Globalization;
using System.Security.Permissions;


namespace FENROBEX.PQZIP.Exceptions
{
    /// <summary>
    /// Represents PQZIPStreamReader exception.
    /// </summary>
    public abstract class PQZIPStreamReaderException : Exception
    {
        #region CONSTRUCTORS

        /// <summary>
        /// Abstract, so only derived types are thrown and callers can catch every reader failure
        /// through this one base type.
        /// </summary>
        public PQZIPStreamReaderException()
        {
        }

        public PQZIPStreamReaderException(string Message)
            : base(Message)
        {
        }

        public PQZIPStreamReaderException(string Message, Exception Inner)
            : base(Message, Inner)
        {
        }

        #endregion CONSTRUCTORS

        #region Nested types

        /// <summary>
        /// Exception that indcates that the current record is not supported
        /// </summary>
        internal class RecordNotSupportedException : PQZIPStreamReaderException
        {
            #region MEMBERS

            private int RecordNumber;

            #endregion MEMBERS

            #region CONSTRUCTORS

            public RecordNotSupportedException(int RecordNumber)
            {
                this.RecordNumber = RecordNumber;
            }

            #endregion CONSTRUCTORS
        }

        /// <summary>
        /// Exception that indcates that the current record has faulty data
        /// </summary>
        internal class FaultyRecordException : PQZIPStreamReaderException
        {
            #region MEMBERS

            private int RecordNumber;

            #endregion MEMBERS

            #region CONSTRUCTORS

            /// <summary>
            /// The number is formatted with the invariant culture so the text does not depend on
            /// the current culture, e.g. record 42 gives "Fault record number: 42".
            /// </summary>
            public FaultyRecordException(int RecordNumber, Exception Inner)
                : base("Fault record number: "
                                + RecordNumber.ToString(CultureInfo.InvariantCulture), Inner)
            {
                this.RecordNumber = RecordNumber;

            }

            /// <summary>
            /// For failures where the record number is not known; RecordNumber then keeps its
            /// default of 0.
            /// </summary>
            public FaultyRecordException(Exception Inner)
                : base("Faulty Record", Inner)
            {
            }

            /// <summary>
            /// Message-only form with no inner exception; RecordNumber keeps its default of 0.
            /// </summary>
            public FaultyRecordException(string Message)
                : base(Message)
            {

            }


            #endregion CONSTRUCTORS

        }

        /// <summary>
        /// Exception that indicates that a mandatory signal parameter is not found in the current frame
        /// </summary>
        public class MissingImportantSignalException : PQZIPStreamReaderException
        {
            #region MEMBERS

            private SignalParameterCodes.ParameterCode Parameter;
            #endregion MEMBERS

            #region CONSTRUCTORS

            /// <summary>
            /// Public, unlike the two record exceptions, so code outside this assembly can catch it
            /// by type.
            /// </summary>
            public MissingImportantSignalException(SignalParameterCodes.ParameterCode Parameter)
            {
                this.Parameter = Parameter;
            }


            #endregion CONSTRUCTORS
        }

        /// <summary>
        /// Exception that indicates that a frequency signal parameter of a frame is corrupted
        /// </summary>
        public class InvalidFrequencySignalException : PQZIPStreamReaderException
        {
            #region CONSTRUCTORS
            /// <summary>
            /// Carries no data, so the exception type alone identifies the failure.
            /// </summary>
            public InvalidFrequencySignalException()
            {
            }
            #endregion CONSTRUCTORS
        }

        /// <summary>
        /// Exception that indicates that a signal parameter of a frame is corrupted
        /// </summary>
        public class InvalidSignalException : PQZIPStreamReaderException
        {
            #region CONSTRUCTORS

            public InvalidSignalException()
            {
            }

            #endregion CONSTRUCTORS
        }

        /// <summary>
        /// Exception that indicates that a time signal parameter of a frame is corrupted
        /// </summary>
        public class InvalidTimeException : PQZIPStreamReaderException
        {
            #region CONSTRUCTORS
            public InvalidTimeException()
            {
            }
            #endregion CONSTRUCTORS
        }


        #endregion Nested types
    }
}
