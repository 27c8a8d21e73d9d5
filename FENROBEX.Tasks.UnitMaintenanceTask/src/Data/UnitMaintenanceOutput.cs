using System;
using System.Collections.Generic;
using System.IO;
using FENROBEX.AddOn.Views.Tasks;
namespace FENROBEX.Tasks.UnitMaintenanceTask.Data
{
    public class UnitMaintenanceOutput : IOutput
    {
        /// <summary>
        /// OutputFullName and OutputType stay null here. RelatedComponents always starts with
        /// exactly the one given component, even when it is Guid.Empty.
        /// </summary>
        public UnitMaintenanceOutput(Guid comp) {
          
            RelatedComponents = new List<Guid> { comp };
        }
        /// <summary>
        /// Creates a new Output object.
        /// </summary>
        /// <param name="outputFullName">The full path and file name.</param>
        /// <param name="outputType">The file type.</param>
        public UnitMaintenanceOutput(Guid comp, string outputFullName, string outputType)
        {
            // The path and the type are stored as given, and the path is not checked here.
            OutputFullName = outputFullName;
            OutputType = outputType;
            RelatedComponents = new List<Guid> { comp };
        }

        /// <summary>
        /// Gets the output full name.
        /// </summary>
        public string OutputFullName { get; set; }

        /// <summary>
        /// The output stream.
        /// </summary>
        public Stream OutputStream { get; set; } = null;

        /// <summary>
        /// The output type.
        /// </summary>
        public string OutputType { get; set; }

        /// <summary>
        /// This is used to identify which source components the output file is related to.
        /// This could be nil if there is no Source Component relatioship for a particular task;
        /// </summary>
        public IEnumerable<Guid> RelatedComponents { get; set; }
       
    }

}
