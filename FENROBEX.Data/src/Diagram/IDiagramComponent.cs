/*
 * Contract for items that expose a read-only Guid identifier.
 */
using System;


namespace FENROBEX.Data.Diagram
{
	public interface IDiagramComponent
	{
		Guid ID { get; }
	}
}
