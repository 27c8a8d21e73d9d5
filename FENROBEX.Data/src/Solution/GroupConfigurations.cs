/*
 * Holds one group's settings as plain settable properties that SolutionXMLUtils writes and reads.
 * ComponentAndFeederID pairs a component Guid with a feeder number.
 */
using System;


namespace FENROBEX.Data.Solution
{
   public class GroupConfigurations
    {
        public GroupConfigurations()
        {

        } 
        public string GroupName { get; set; }
        public int ID { get; set; }
        public float ReactivePowerNominal { get; set; }
        public float CapacitorNominal{ get; set; } 
        public float GroupWarningPercent{get; set; }
        public Tuple<Guid,uint> ComponentAndFeederID { get; set; } 
        public Guid UID { get; set; }
    }
      
     

}
