/*
 * Internal contract for a command host. It maps a command, UI object and bounds to a UI object,
 * and accepts commands and controls. It writes or appends OutputText and renders output through
 * IGraphicsEx with ImageSettings. ResolveLink takes the Link by reference, so it can replace it.
 */
using System.Xml.Serialization;
using System.Web.Caching;
using System.Web;
using System.Drawing;
using System.Web.UI;
using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal {
	internal interface ICommandHost {
		IUIObject GetCommandObject(ICommand command, IUIObject uiObject, Rectangle bounds);
		void AddCommand(ICommand command);
		void WriteOutputText(OutputText output);
		void RenderOutput(IGraphicsEx gx, ImageSettings imageSettings, string name, bool primary, bool secondary);
		void AppendOutputText(OutputText output);
		void ResolveLink(IUIObject uiObject, ref Link link);
		void RegisterControl(Control control);	
		bool IsActive { get; }
	}
}// DravoTec.WebForms.Internal
