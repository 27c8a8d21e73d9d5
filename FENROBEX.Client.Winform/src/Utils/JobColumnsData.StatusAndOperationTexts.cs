/*
 * Adds four text fields for job status, operations and last result.
 */
namespace FENROBEX.Client.Winform.Utils
{
    public partial class JobColumnsData
    {
        public string JobStatus;
        public string LastOperation;
        public string NextOperation;
        public string LastResult;
    }
}
