/*
 * Keeps state and output by id for each request: SaveState returns an id, LoadState and LoadOutput
 * return bytes plus an error code, and RemoveEntry drops one id.
 */
namespace DravoTec.WebForms.Internal.Pss
{
	public interface IPssService
	{
		string SaveState(string requestInfo, byte[] state);
		string[] RegisterState(string requestInfo, byte[] data, string id);
		byte[] LoadState(string id, string requestInfo, out int errorCode);
		void SaveOutput(string id, string requestInfo, string type, string mime, byte[] outputData);
		byte[] LoadOutput(string id, string requestInfo, string type, string mime, out int errorCode);
		void Reset();
		void RemoveEntry(string id);
	}
}
