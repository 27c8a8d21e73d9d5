/*
 * Extends the ambient display with margin updates, margin queries and a flag for whether
 * serializing is in progress.
 */
using System.Drawing;

namespace DravoTec.WebForms.Internal
{
	public interface IFrameAmbient : IAmbientDisplay
	{
		void UpdateMargin(RepaintFlags margins);
		void GetMargins(ref Size szLeftTop, ref Size szRightBottom);
		bool IsSerializing{get;}
	}
}
