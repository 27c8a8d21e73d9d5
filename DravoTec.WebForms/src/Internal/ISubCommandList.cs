/*
 * An enumerable list of integer command ids with a selected index, a virtual count, and insertion
 * and removal by index.
 */
using System.Collections;

namespace DravoTec.WebForms.Internal {
	public interface ISubCommandList : IEnumerable {
		int Count { get; }
		int this[int n] { get; set; }
		int SelectedIndex { get; set; }
		int VirtualCount { get; }
		int IndexOf(int commandId);
		void Insert(int index, int commandId);
		void Add(int commandId);
		void RemoveAt(int index);
	}
}
