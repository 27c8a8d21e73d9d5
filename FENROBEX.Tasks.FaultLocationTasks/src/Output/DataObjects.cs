/*
 * Row objects and list types used as report data sources: one list of line sections, each with a
 * section number, X0, R0, X1, R1 and line distance, and one list of detected faults. The
 * constructors only copy their arguments into settable properties.
 */
using System.Collections.Generic;

namespace FENROBEX.Tasks.FaultLocationTasks.Output
{
    /// <summary>
    /// These attributes list the type under the name "SectionsInput" in DevExpress object data
    /// binding.
    /// </summary>
    [DevExpress.DataAccess.ObjectBinding.HighlightedClass]
    [System.ComponentModel.DisplayName("SectionsInput")]
    public class SectionsInputList : List<SectionInputDataObject>
    {
    }

    /// <summary>
    /// The rows of the multiple-faults subreport, one per detected fault.
    /// </summary>
    public class FaultsList : List<FaultDataObject>
    {
    }

    public class SectionInputDataObject
    {
        public SectionInputDataObject(int sectionNumber, double x0, double r0, double x1, double r1, double lineDistance)
        {
            SectionNumber = sectionNumber;
            X0 = x0;
            R0 = r0;
            X1 = x1;
            R1 = r1;
            LineDistance = lineDistance;
        }

        public int SectionNumber { get; set; }
        public double X0 { get; set; }
        public double R0 { get; set; }
        public double X1 { get; set; }
        public double R1 { get; set; }
        public double LineDistance { get; set; }
    }

    public class FaultDataObject
    {
        /// <summary>
        /// The fault type and the start time arrive as text that is already formatted; only the
        /// distance stays numeric.
        /// </summary>
        public FaultDataObject(string faultTypeDesc, double distance, string timeStamp)
        {
            FaultType = faultTypeDesc;
            Distance = distance;
            StartTime = timeStamp;
        }

        public string FaultType { get; set; }
        public double Distance { get; set; }
        public string StartTime { get; set; }
    }

}
