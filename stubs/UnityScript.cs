// Stand-in for UnityScript's runtime (UnityScript.Lang): the Array and parseInt that the game's code calls.
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array
	{
		List<object> Items = new List<object>();
		public int length { get { return Items.Count; } }
		public object this[int Index] { get { return Items[Index]; } }
		public void Clear() => Items.Clear();
		public void RemoveAt(int Index) => Items.RemoveAt(Index);
		public static implicit operator Array(string[] Items) { return new Array { Items = new List<object>(Items) }; }
	}

	public static class UnityBuiltins
	{
		public static int parseInt(string Text) => int.Parse(Text);
	}
}
