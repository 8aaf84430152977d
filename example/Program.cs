// The start: does Unity's part (builds the scene Unity would load, runs frames) and reads typed lines, as README says.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	public static GameObject Camera, NewUI;
	/// <summary>
	/// The first name in each row is a menu under Camera and the rest are its children; only Main
	/// starts active.
	/// </summary>
	static readonly string[][] MenuObjects = {
		new[] { "Main" },
		new[] { "Friends", "FriendCodeBox", "FriendCodeText", "FriendEnterBoxBody", "FriendAdd", "FriendEmailCode" },
		new[] { "Loading", "LoadingText", "LoadingMatchText" },
		new[] { "Popup", "PopupTitle", "PopupBody" },
		new[] { "GameOver", "GameOverSpeech", "GameOverRematch", "GameOverRematchText", "GameOverQuit" },
		new[] { "Store", "StorePrizeText", "StoreCurrency", "StoreGems" },
		new[] { "GoogleGameServices", "GoogleGameServicesArrow", "GoogleGameServicesSendInvite", "GoogleGameServicesViewInvites" },
	};
	/// <summary>
	/// Holds the text last printed for each component, so PrintChanges prints only text that is new
	/// or changed.
	/// </summary>
	static Dictionary<Component, string> Shown = new Dictionary<Component, string>();

	public static void Build() {
		Camera = new GameObject("Camera");
		foreach (var Names in MenuObjects) {
			// Add also writes each object's name into its GUIText, so the object shows that name
			// until code changes it.
			var Menu = Add(Camera, Names[0], typeof(GUIText), typeof(GUITexture));
			foreach (var Name in Names.Skip(1)) Add(Menu, Name, typeof(GUIText), typeof(GUITexture));
			Menu.SetActive(Names[0] == "Main");
		}
		Camera.transform.Find("Loading/LoadingMatchText").gameObject.AddComponent(typeof(Text));
		NewUI = new GameObject("NewUI");
		var GameOver = Add(NewUI, "GameOver");
		Add(Add(GameOver, "GameOverSpeechBubble"), "GameOverSpeech", typeof(Text));
		Add(GameOver, "GameOverRematch", typeof(Button));
		Add(GameOver, "GameOverQuit", typeof(Button));
		// Menus is added last because AddComponent runs Awake at once. Menus' Awake looks up
		// Loading, LoadingMatchText and StorePrizeText below Camera, and throws if either of the
		// last two is missing.
		Camera.AddComponent(typeof(Menus));
		Camera.AddComponent(typeof(Game));
	}

	static GameObject Add(GameObject Parent, string Name, params Type[] Kinds) {
		var Child = new GameObject(Name);
		Child.transform.parent = Parent.transform;
		foreach (var Kind in Kinds) Child.AddComponent(Kind);
		if (Child.guiText != null) Child.guiText.text = Name;
		return Child;
	}

	static void Main() {
		Build();
		Frames(0.1f);
		var Lines = new BlockingCollection<string>();
		// ReadLine blocks, so a background thread reads the lines while this loop keeps running
		// frames. CompleteAdding at the end of input ends the loop once every line has been taken.
		new Thread(() => {
			string Line;
			while ((Line = Console.ReadLine()) != null) Lines.Add(Line);
			Lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		while (!Lines.IsCompleted) {
			string Line;
			// Runs one frame on every pass, even when no line is waiting, so coroutines keep
			// moving.
			Frames(0);
			if (!Lines.TryTake(out Line)) continue;
			// While a keyboard is open, the line is the typed text and not a command.
			if (TouchScreenKeyboard.visible) {
				TouchScreenKeyboard.Active.text = Line;
				TouchScreenKeyboard.Active.done = true;
			}
			else if (Line.StartsWith("wait ")) Frames(float.Parse(Line.Substring(5), CultureInfo.InvariantCulture));
			else if (Line.Trim() != string.Empty) {
				// Reflection wraps errors thrown by the called method, so the inner message is the
				// one shown.
				try { Call(Line.Trim().Split(new[] { ' ' }, 2)); }
				catch (Exception Error) { Console.WriteLine("Error: " + (Error.InnerException ?? Error).Message); }
			}
			Frames(0);
			PrintChanges();
		}
	}

	static void Frames(float Seconds) {
		var End = DateTime.Now.AddSeconds(Seconds);
		do { MonoBehaviour.RunFrame(); Thread.Sleep(16); } while (DateTime.Now < End);
	}

	/// <summary>
	/// Searches Menus, then Game, then App. Within each, a public method of that name wins over a
	/// field.
	/// </summary>
	static void Call(string[] Words) {
		var Values = Words.Length > 1 ? Words[1] : string.Empty;
		foreach (var Kind in new[] { typeof(Menus), typeof(Game), typeof(App) }) {
			var Target = Kind == typeof(App) ? null : Camera.GetComponent(Kind);
			var Method = Kind.GetMethods().FirstOrDefault(M => M.Name == Words[0]);
			var Field = Kind.GetField(Words[0]);
			if (Method != null) {
				var Parameters = Method.GetParameters();
				// The last parameter takes the rest of the line: "Popup A b c" gives Title "A" and
				// Body "b c".
				var Parts = Parameters.Length == 0 ? new string[0] : Values.Split(new[] { ' ' }, Parameters.Length);
				var Result = Method.Invoke(Method.IsStatic ? null : Target, Parameters.Select((P, I) => Value(P.ParameterType, Parts[I])).ToArray());
				// A returned IEnumerator runs as a coroutine on the target, or on Menus.Menu for
				// App, whose target is null. Any other non-void result is printed.
				if (Result is IEnumerator) ((MonoBehaviour)(Target ?? Menus.Menu)).StartCoroutine((IEnumerator)Result);
				else if (Method.ReturnType != typeof(void)) Console.WriteLine(Result);
				return;
			}
			if (Field != null) {
				if (Words.Length == 1) Console.WriteLine(Field.GetValue(Target));
				else Field.SetValue(Target, Value(Field.FieldType, Values));
				return;
			}
		}
		Console.WriteLine("Error: Menus, Game and App have no " + Words[0]);
	}

	/// <summary>
	/// "a,b" gives two strings, and a GameObject is NewUI only when the text is its name, otherwise
	/// null. Numbers are parsed with the invariant culture.
	/// </summary>
	static object Value(Type Kind, string Text) {
		if (Kind == typeof(string[])) return Text.Split(',');
		if (Kind == typeof(GameObject)) return Text == NewUI.name ? NewUI : null;
		if (Kind.IsEnum) return Enum.Parse(Kind, Text);
		return Convert.ChangeType(Text, Kind, CultureInfo.InvariantCulture);
	}

	static void PrintChanges() {
		var Now = new Dictionary<Component, string>();
		CollectShown(Camera.transform, Now);
		CollectShown(NewUI.transform, Now);
		// Text that disappears prints nothing, and it prints again when it comes back, because
		// Shown is replaced on every call.
		foreach (var Pair in Now) {
			string Before;
			if (!Shown.TryGetValue(Pair.Key, out Before) || Before != Pair.Value) Console.WriteLine(Pair.Key.name + ": " + Pair.Value);
		}
		Shown = Now;
	}

	static void CollectShown(Transform Parent, Dictionary<Component, string> Now) {
		foreach (Transform Child in Parent) {
			// An inactive object is skipped together with all its children, and empty text counts
			// as not shown.
			if (!Child.gameObject.activeInHierarchy) continue;
			var Legacy = Child.gameObject.guiText;
			var Ui = Child.gameObject.GetComponent(typeof(Text)) as Text;
			if (Legacy != null && Legacy.text != string.Empty) Now[Legacy] = Legacy.text;
			if (Ui != null && Ui.text != string.Empty) Now[Ui] = Ui.text;
			CollectShown(Child, Now);
		}
	}
}
