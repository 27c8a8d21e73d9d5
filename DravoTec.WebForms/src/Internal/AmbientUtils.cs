/*
 * Pushes an ambient into an object only when that object implements the matching requiring
 * interface, ignoring null and other objects; one helper handles general ambients and the other
 * frame ambients.
 */
using DravoTec.WebForms;

namespace DravoTec.WebForms.Internal{
	public sealed class AmbientUtils {
		AmbientUtils() {
		}

		public static void SetAmbient(object obj, IAmbient ambient) {
			if (obj == null)
				return;
			IRequiresAmbient req = obj as IRequiresAmbient;
			if (req != null)
				req.SetAmbient(ambient);
		}

		public static void SetFrameAmbient(object obj, IFrameAmbient ambient) {
			if (obj == null)
				return;
			IRequiresFrameAmbient req = obj as IRequiresFrameAmbient;
			if (req != null)
				req.SetAmbient(ambient);
		}
	}
}
