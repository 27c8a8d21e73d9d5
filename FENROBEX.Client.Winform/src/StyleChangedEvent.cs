/*
 * Event arguments that carry one style name, set at construction and read-only afterward.
 */
using System;

namespace FENROBEX.Client.Winform
{
	public class StyleChangedEvent : EventArgs
	{
		private string _StyleName;
        public string StyleName { get { return this._StyleName; } }

        public StyleChangedEvent(string Style)
		{
			this._StyleName = Style;
		}
	}
}
