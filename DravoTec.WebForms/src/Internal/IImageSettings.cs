/*
 * Read-only image output settings: quality, size, sizeability, tag attributes, interactivity and
 * tooltip style.
 */
namespace DravoTec.WebForms.Internal 
{
	public interface IImageSettings
	{
		int Quality{get;}
		bool Sizeable{get;}
		int Width{get;}
		int Height{get;}
		string TagAttributes{get;}
		bool Interactive{get;}
		ImageToolTipStyle ToolTips{get;}
	}
}
