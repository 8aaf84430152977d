/*
 * Returns text by key from Loc/<Settings.Language>. The file is read once, from key=value lines
 * split at the first '=', and an unknown key comes back unchanged.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Loc
{
	static Dictionary<string, string> Texts;
	
	public static string L(string Key) {
		if (Texts == null) {
			Texts = new Dictionary<string, string>();
			foreach (var Line in (Resources.Load("Loc/" + Settings.Language) as TextAsset).text.Split('\n')) {
				var Split = Line.IndexOf('=');
				if (Split > 0) Texts[Line.Substring(0, Split)] = Line.Substring(Split + 1).TrimEnd('\r');
			}
		}
		string Text;
		return Texts.TryGetValue(Key, out Text) ? Text : Key;
	}
}
