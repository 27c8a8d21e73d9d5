/*
 * A mutable value struct holding seriesCount, depth, sideBySide and bounds; each copy changes
 * independently.
 */
using System.Drawing;

using DravoTec.WebForms;
using DravoTec.WebForms.Internal;

namespace DravoTec.WebForms.Internal {
	public struct PaneScaleInfo {
		public int seriesCount, depth, sideBySide;
		public Rectangle bounds;
	}
}
