/*
 * Lets an owner assign an integer index to an object.
 */
namespace DravoTec.WebForms.Internal {
	public interface IRequiresIndex {
		void SetIndex( int index );
	}
} //DravoTec.WebForms.Internal
