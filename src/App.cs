/// <summary>
/// Game-wide names, the bundle ID put into store links, and the storefront that Menus reports.
/// </summary>
public static class App
{
	public static string Name = "The Game";
	public static string SystemName = "TheGame";
	public static string MultiplayerName = "TheGame";
	public static string BundleID = "com.example.thegame";
	public static Menus.AndroidStorefronts Storefront = Menus.AndroidStorefronts.Google;
}
