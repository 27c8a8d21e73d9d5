/*
 * Carries one diagram as an identifier, a name, a type string and its raw source bytes, all
 * settable through the diagram-component interface.
 */
using System;

namespace FENROBEX.Data.ElectricalDiagram
{
	public class ElectricalDiagram : Diagram.IDiagramComponent
	{
		public ElectricalDiagram (Guid id, string name, string type, byte[] diagramSource)
		{
			ID = id;
			DiagramName = name;
			DiagramType = type;
			DiagramSource = diagramSource;
		}

		#region IDiagramComponent implementation

		public Guid ID {
			get;
			set;
		}

		public string DiagramName {
			get;
			set;
		}

		public string DiagramType {
			get;
			set;
		}
		public byte[] DiagramSource {
			get;
			set;
		}
		#endregion
	}
}
