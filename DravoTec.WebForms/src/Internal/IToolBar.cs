using System.Collections;

namespace DravoTec.WebForms.Internal {
	// IMPORTANT: the interface must be kept in this order

	public interface IToolBar  {
		/// <summary>
		/// Members must keep their declared order, as noted above.
		/// </summary>
		void Init( int[] nItems );
		bool HasItems { get; }
		ICommandCollection Commands { get; set; }
		bool Dirty { get; set; }
		ICollection Items { get; }
	}
}
