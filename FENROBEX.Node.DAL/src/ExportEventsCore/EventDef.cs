/*
 * Holds the definition of one event export: event code, optional margin, resolution and file
 * format, and a parameter list that is copied with each name trimmed.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.DAL.ExportEventsCore
{
   public class EventDef
   {
	   #region public properties

       public readonly EventCode                   EventCode;
	   public readonly long?						GraphMargin;
	   public readonly int?							Resolution;
	   public readonly ICollection<string>			Parameters;
	   /// <summary>
	   /// The only field that is not readonly, so it can change after construction.
	   /// </summary>
	   public Nullable<FileFormatType>				FileFormat;
	   

	   #endregion

	   public EventDef(EventCode EventCode, 
	                   Nullable<long> GraphMargin, 
	                   Nullable<int> Resolution,
					   Nullable<FileFormatType> FormatType,
					   List<string> Parameters)
	   {
           this.EventCode = EventCode;

           // A null list becomes an empty list, so Parameters is never null; a null element inside
           // the list makes Trim throw.
           if (Parameters == null)
           {
               this.Parameters = new List<string>(0);
           }
           else
           {
               this.Parameters = new List<string>(Parameters.Count);
               foreach (string t in Parameters)
                   this.Parameters.Add(t.Trim());
           }

	       this.GraphMargin = GraphMargin;
		   this.Resolution = Resolution;
           this.FileFormat = FormatType;
	   }
   }
}
