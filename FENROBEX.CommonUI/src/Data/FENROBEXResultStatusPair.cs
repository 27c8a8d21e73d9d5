/*
 * Pairs a reply value with its PQZStatus; FailToConnectResult, Empty and GetErrorResult all carry
 * default(T) as the response.
 */
using FENROBEX.Data.Common;

namespace FENROBEX.CommonUI.Data
{
    public struct FENROBEXResultStatusPair<T>
    {
        public FENROBEXResultStatusPair(T resp, PQZStatus status)
        {
            Response = resp;
            ResponseStatus = status;
        }
        public T Response;
        public PQZStatus ResponseStatus;

        public static FENROBEXResultStatusPair<T> FailToConnectResult
        {
            get { return new FENROBEXResultStatusPair<T>(default(T),PQZStatus.FAILED_TO_CONNECT);} 
        }

        /// <summary>
        /// Empty carries FAILED_TO_CONNECT, so callers can't tell it from FailToConnectResult by
        /// status.
        /// </summary>
        public static FENROBEXResultStatusPair<T> Empty
        {
            get { return new FENROBEXResultStatusPair<T>(default(T), PQZStatus.FAILED_TO_CONNECT); }
        }

        public static FENROBEXResultStatusPair<T> GetErrorResult(PQZStatus errorStatus)
        {
            return new FENROBEXResultStatusPair<T>(default(T),errorStatus);
        }
    }
}
