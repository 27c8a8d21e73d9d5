/*
 * Lets an owner hand an IAmbient to an object that needs one.
 */
namespace DravoTec.WebForms.Internal {
	public interface IRequiresAmbient {
		void SetAmbient(IAmbient ambient);
	}
}
