/*
 * Carries a single message string, set in the constructor and still writable afterwards.
 */
namespace FENROBEX.Client.PQModule.Behaviors.ChartBuilders
{
    public class AnnotationDataObject
    {
        public AnnotationDataObject(string message)
        {
            this.Message = message;
        }

        public string Message { get; set; }
    }
}
