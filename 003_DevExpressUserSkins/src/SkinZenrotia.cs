/*
 * Exposes two fixed strings through a property, building a new array on every read.
 */
namespace DevExpress.UserSkins {
	public class SkinZenrotia {
		public SkinZenrotia() {
		}
		public string[] SkinInfo1 {
			get {
				return new string[] {
					"Skin_Zenrotia",
					"skin_zenrotia."
				};
			}
		}
	}
}
