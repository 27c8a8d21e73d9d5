/*
 * Keeps state and output away from the page: SaveState returns a string, LoadState and RemoveEntry
 * take an id, and Create picks design or run mode.
 */
using System;
using System.IO;

namespace DravoTec.WebForms.Internal
{
	public interface IStateAndOutputHandler : IDisposable
	{
		IStateAndOutputHandler Create(bool design);
		string SaveState(byte[] state, int length);
		byte[] LoadState(string id);
		Stream CreateOutputStream(OutputText output, IOutputWriter outputWriter, OutputInfo info);
		void RemoveEntry(string id);
	}
}
