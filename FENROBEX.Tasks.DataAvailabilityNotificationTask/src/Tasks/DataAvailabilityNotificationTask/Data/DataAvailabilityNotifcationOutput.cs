using System.Collections.Generic;
using System.IO;
using FENROBEX.AddOn.Views.Tasks;

namespace FENROBEX.Tasks.DataAvailabilityNotificationTask.Data
{
    /// <summary>
    /// Notification record for one component; the constructor always sets a single related
    /// component and the "Notification" type.
    /// </summary>
    public class DataAvailabilityNotifcationOutput : IOutput
    {
        /// <summary>
        /// Further components must be added by replacing RelatedComponents, since it starts as a
        /// one-item list.
        /// </summary>
        public DataAvailabilityNotifcationOutput(System.Guid comp)
        {
            RelatedComponents = new List<System.Guid> { comp };
            OutputType = "Notification";
        }

        #region Implementation of IOutput

        /// <summary>
        /// Full path meant as relative path to output folder rotted with outfolder folder
        /// </summary>
        public string OutputFullName { get; set; }

        /// <summary>
        /// Exporded data stream
        /// </summary>
        public Stream OutputStream { get; set; }

        /// <summary>
        /// Type of output
        /// </summary>
        public string OutputType { get; set; }

        /// <summary>
        /// Related components
        /// </summary>
        public System.Collections.Generic.IEnumerable<System.Guid> RelatedComponents { get; set; }
        #endregion
    }
}
