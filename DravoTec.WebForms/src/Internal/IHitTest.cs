/*
 * Maps a point to the element under it, which reports its hit type and context data.
 */
namespace DravoTec.WebForms.Internal
{
	public interface IHitTest
	{
		IHitTestElement HitTest(int x,int y);
	};

	public interface IHitTestElement
	{
		HitType HitType{get;} 
		object ContextData{get;}
	};
}
