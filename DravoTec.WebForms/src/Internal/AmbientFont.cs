/*
 * Keeps an optional font override, falling back to the ambient display's font or to a new default
 * font. The stored font is owned here and is disposed when it is replaced.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using DravoTec.WebForms;

namespace DravoTec.WebForms.Internal {
	public struct AmbientFont : IDisposable {
		Font font;

		public Font Get(IAmbientDisplay ambient) {
			if (font != null)
				return font;
			return ambient == null ? DrawingHelper.CreateDefaultFont() : ambient.AmbientFont;
		}

		public bool IsFromAmbient {
			get {
				return this.font == null;
			}
		}

		public void Set(Font font) {
			// Setting the same font again must not dispose it.
			if (this.font != font)
				DrawingHelper.DisposeFont(ref this.font, false);
			this.font = font;
		}

		public void Serialize(string tagName, IPersistBase pers) {
			pers.Serialize(tagName, ref this.font);
		}

		public void Dispose() {
			DrawingHelper.DisposeFont(ref this.font, false);
		}
	}
}
