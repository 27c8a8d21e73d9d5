/*
 * Extracts a typed record from a response, reporting the outcome as a PQZStatus and the record
 * through an out parameter that stays null on failure. Only the first record of a response is
 * examined.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.RecordsContainer.Records;

namespace FENROBEX.Data.RecordsContainer
{
    public static class ParseRequestUtils
    {
        public static PQZStatus ParseRecord<T>(FENROBEXRecordBase input, out T output)
            where T:FENROBEXRecordBase
        {
            output = null;

            // Tested before the type match, so even ParseRecord<ErrorRecord> returns the error's
            // own status and leaves output null.
            if (input is ErrorRecord)
            {
                return ((ErrorRecord)input).Status;
            }

            if (input is T)
            {
                output = (T)input;
                return PQZStatus.OK;
            }

            return PQZStatus.FAILED_TOPARSE_RECORD;
        }

        public static PQZStatus ParseRequestWithSingleRecord<T>(FENROBEXResponse request, out T output)
            where T:FENROBEXRecordBase
        {
            output = null;

            if (request.RecordsCount == 0)
            {
                return PQZStatus.FAIL;
            }

            foreach (FENROBEXRecordBase rec in request.GetRecords())
            {
                return ParseRecord<T>(rec, out output);
            }

            return PQZStatus.FAIL;
        }
    }
}
