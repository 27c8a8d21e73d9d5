/*
 * Pairs a component Guid and an event index with a list of output path strings; the constructor
 * sets all three.
 */
using System;
using System.Collections.Generic;

namespace FENROBEX.CommonTask
{
    public class EventToOutputs
    {
        public EventToOutputs(Guid compID, long evIndex, List<string> outputPath)
        {
            CompID = compID;
            EventIndex = evIndex;
            // The caller's list is kept by reference, so later changes to it show through here.
            OutputPath = outputPath;
        }
        public Guid CompID { get; set; }
        public long EventIndex { get; set; }
        public List<string> OutputPath { get; set; }
    }
}
