/*
 * Wraps PlayerPrefs under shorter names. A bool is stored as 1 or 0, and GetDate parses a saved
 * string, giving DateTime.MinValue when it is missing or not a date.
 */
using UnityEngine;
using System;

public static class Saver
{
	public static void Set(string Key, string Value) { PlayerPrefs.SetString(Key, Value); }
	public static void Set(string Key, int Value) { PlayerPrefs.SetInt(Key, Value); }
	public static void Set(string Key, bool Value) { PlayerPrefs.SetInt(Key, Value ? 1 : 0); }
	public static void SetFloat(string Key, float Value) { PlayerPrefs.SetFloat(Key, Value); }
	public static string Get(string Key) { return PlayerPrefs.GetString(Key); }
	public static int GetInt(string Key) { return PlayerPrefs.GetInt(Key); }
	public static void Save() { PlayerPrefs.Save(); }
	
	public static DateTime GetDate(string Key) {
		DateTime Date;
		return DateTime.TryParse(Get(Key), out Date) ? Date : DateTime.MinValue;
	}
}
