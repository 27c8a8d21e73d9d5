/*
 * Event arguments with no data; only the raised event itself carries meaning.
 */
using System;

namespace DravoTec.WebForms.Internal
{
	public class DataChangedEventArgs : System.EventArgs
	{
		public DataChangedEventArgs ()
		{
		}
	}
}
