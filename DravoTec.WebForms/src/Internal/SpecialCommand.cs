/*
 * A single special command, Toolbars, which is zero and therefore also the default value.
 */
namespace DravoTec.WebForms.Internal {
	public enum SpecialCommand {
		Toolbars		= 0,
	};	
}
