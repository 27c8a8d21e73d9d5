namespace DevExpress.UserSkins {
	/// <summary>
	/// The skin assembly's entry type: the client registers this assembly through
	/// typeof(FENROBEXSkin).Assembly, and SkinManager.RegisterAssembly reads the skins from the
	/// SkinInfo properties, which RalviNor holds.
	/// </summary>
	public class FENROBEXSkin : RalviNor {
	}
}
