/*
 * Services a container offers to the extensions that IExtensionX.Attach receives. They cover
 * graphics and invalidation, a default font and palette, and bars added to or removed from the
 * frame. They also include persistence readers and writers over a Stream, gallery lookup, license
 * and extension checks, and the plot area and per-point attributes. SolveAttach takes its
 * coordinates and offsets by reference, so the container can change them for the given
 * AttachOperation. CheckExtension reports its error text through an out string.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using System.Web;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal {
	public interface IContainerX {
		Graphics CreateGraphics();
		void Invalidate(Rectangle r);
		object Window { get; }
		Font DefaultFont();
		bool SolveAttach(AttachOperation operation, ref int x, ref int y, ref double dx, ref double dy);
		void AddBar(IDockableBar bar, bool known);
		CommandCollection Commands { get; }
		Color[] GetPaletteColors();
		ContainerFlags Flags { get; }
		IPersistBase CreateBinaryReader(Stream stream);
		IPersistBase CreateBinaryWriter(Stream stream);
		void RemoveBar(IDockableBar bar);
		void NavigateToHyperlink(ILink link, bool displayOnly);
		ILicense License { get; }
		IFrame Frame { get; }
		IGalleryType GetGalleryObj( Gallery nGallery );
		Rectangle PlotArea { get; }
		AttributesBase GetAttributesBase(int series, int point, object pointAttrib);
		LicenseTypes CheckExtension( string name, out string error );
		string[] PaletteNames { get; set; }
		void SetDirty();
		bool ValidateSeriesGallery { get; set; }
	};
}
