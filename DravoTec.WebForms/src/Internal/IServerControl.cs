/*
 * Gives access to a server control's config reader, its string table lookup, its output writer,
 * its state handler and its web-form saving flag.
 */
namespace DravoTec.WebForms.Internal
{
	public interface IServerControl
	{
		IPersistBase GetConfigReader(string nodeTag);
		string GetStringFromTable(string key);
		IOutputWriter OutputWriter{get;}
		IStateAndOutputHandler StateAndOutputHandler{get;}

		bool SavingToWebForm{get;set;}
	}
}
