/*
 * Keeps an optional culture override. Get returns the override when one is set, otherwise the
 * ambient's culture, or the current culture when no ambient is given; Serialize persists only the
 * culture's name.
 */
using System.Globalization;
using DravoTec.WebForms;

namespace DravoTec.WebForms.Internal {
	public struct AmbientCulture {
		CultureInfo culture;

		public bool IsFromAmbient {
			get {
				return this.culture == null;
			}
		}

		public CultureInfo Get(IAmbient ambient) {
			if (culture != null)
				return culture;
			return ambient == null ? CultureInfo.CurrentCulture : ambient.Culture;
		}

		public void Set(CultureInfo culture) {
			this.culture = culture;
		}

		public void Serialize(string tagName, bool saving, IPersistBase pers) {
			string text = culture == null ? null : culture.Name;
			pers.Serialize(tagName, ref text);
			if (!saving) {
				// A null name restores the ambient fallback, and any other name rebuilds the
				// culture.
				if (text == null)
					culture = null;
				else
					culture = new CultureInfo(text);
			}
		}
	}
}
