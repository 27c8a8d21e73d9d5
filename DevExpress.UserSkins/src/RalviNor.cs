/*
 * Exposes two fixed string pairs, each a name then a dot-ended string, through stateless read-only
 * properties.
 */
namespace DevExpress.UserSkins {
	public class RalviNor {
		public RalviNor() { }
		public string[] SkinInfo1 {
            get {
                // Each read builds a new array, so a caller editing it leaves later reads
                // unchanged.
                string[] FENROBEXDefault = new string[2];
                FENROBEXDefault[0] = "FENROBEXDefault";
                FENROBEXDefault[1] = "pqsdefault.";
                return FENROBEXDefault;
            }
        }

        public string[] SkinInfo2 {
            get {
                string[] Blue = new string[2];
                Blue[0] = "Blue";
                Blue[1] = "blue.";
                return Blue;
            }
        }		
	}
}
