/*
 * The device identifier and the language whose file Loc loads.
 */
using UnityEngine;

public static class Settings
{
	public static string DeviceID = SystemInfo.deviceUniqueIdentifier;
	public static string Language = "English";
}
