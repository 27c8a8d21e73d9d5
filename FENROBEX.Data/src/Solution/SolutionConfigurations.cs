/*
 * Holds one solution's settings and its groups. The constructor starts GroupsData as an empty
 * list, so groups can be added at once, and SelectedLineDiagram stays null until it is set.
 */
using System;
using System.Collections.Generic;


namespace FENROBEX.Data.Solution
{
   public class SolutionConfigurations
    {
        public SolutionConfigurations()
        {
            GroupsData = new List<GroupConfigurations>();
        }

        public int ID { get; set; }
        public List<GroupConfigurations> GroupsData { get; set; } 
        public string SolutionName { get; set; }
        public float NetworkVoltageNominal { get; set; }
        public Guid UID { get; set; }

        public Guid? SelectedLineDiagram { get; set; }
    }
      
     

}
