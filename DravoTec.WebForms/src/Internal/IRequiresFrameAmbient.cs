/*
 * Lets an owner hand an IFrameAmbient to an object that needs one.
 */
namespace DravoTec.WebForms.Internal {
	public interface IRequiresFrameAmbient {
		void SetAmbient( IFrameAmbient ambient );
	} // interface IRequiresFrameAmbient

} //DravoTec.WebForms.Internal
