// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.Advertisements): only what the game's code
// calls; not Unity's code. MonoBehaviour.RunFrame() runs a frame: Time, the new components' Start, the coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		public string name;
		/// <summary>
		/// Does nothing here; in Unity it keeps the object across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object Target) {}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public Component GetComponent(Type Kind) => gameObject.GetComponent(Kind);
		public void SendMessage(string Method) => gameObject.SendMessage(Method, null, SendMessageOptions.RequireReceiver);
		public void SendMessage(string Method, object Value) => gameObject.SendMessage(Method, Value, SendMessageOptions.RequireReceiver);
		public void SendMessage(string Method, SendMessageOptions Options) => gameObject.SendMessage(Method, null, Options);
		public void SendMessage(string Method, object Value, SendMessageOptions Options) => gameObject.SendMessage(Method, Value, Options);
	}

	public class MonoBehaviour : Component
	{
		class Routine { public MonoBehaviour Owner; public string Name; public IEnumerator Steps; public float Until; }
		static List<Routine> Running = new List<Routine>();
		internal static List<MonoBehaviour> Starting = new List<MonoBehaviour>();
		static DateTime LastFrame = DateTime.Now;
		internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public void StartCoroutine(IEnumerator Steps) { Step(new Routine { Owner = this, Steps = Steps }); }
		public void StartCoroutine(string Method) { Step(new Routine { Owner = this, Name = Method, Steps = (IEnumerator)Call(this, Method) }); }
		public void StopCoroutine(string Method) => Running.RemoveAll(R => R.Owner == this && R.Name == Method);
		public void StopAllCoroutines() => Running.RemoveAll(R => R.Owner == this);
		public static void print(object Message) => Debug.Log(Message);

		internal static object Call(Component Target, string Method) {
			var Found = Target.GetType().GetMethod(Method, Members, null, Type.EmptyTypes, null);
			return Found == null ? null : Found.Invoke(Target, null);
		}

		static void Step(Routine Next) {
			if (!Running.Contains(Next)) Running.Add(Next);
			bool More;
			try { More = Next.Steps.MoveNext(); }
			catch (Exception Error) { Debug.LogError(Error); More = false; }
			if (!More) Running.Remove(Next);
			else if (Next.Steps.Current is WaitForSeconds) Next.Until = Time.time + ((WaitForSeconds)Next.Steps.Current).Seconds;
		}

		public static void RunFrame() {
			var Now = DateTime.Now;
			Time.deltaTime = (float)(Now - LastFrame).TotalSeconds * Time.timeScale;
			Time.time += Time.deltaTime;
			LastFrame = Now;
			var Due = Running.ToArray();
			// Calls Start on every new behaviour, active or not, and drops any IEnumerator it
			// returns. Unity starts only active, enabled behaviours and runs such a Start as a
			// coroutine.
			foreach (var Behaviour in Starting.ToArray()) { Starting.Remove(Behaviour); Call(Behaviour, "Start"); }
			foreach (var Next in Due) {
				var Web = Next.Steps.Current as WWW;
				if (Running.Contains(Next) && (Web != null ? Web.isDone : Time.time >= Next.Until)) Step(Next);
			}
		}
	}

	public class GameObject : Object
	{
		List<Component> Components = new List<Component>();
		bool Active = true;
		public readonly Transform transform;
		public GameObject gameObject => this;
		public GUIText guiText => GetComponent(typeof(GUIText)) as GUIText;
		public GUITexture guiTexture => GetComponent(typeof(GUITexture)) as GUITexture;
		public bool activeSelf => Active;
		public bool activeInHierarchy => Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public GameObject(string Name = "New Game Object") {
			name = Name;
			transform = new Transform { gameObject = this, name = Name };
		}
		/// <summary>
		/// Only sets the flag: coroutines keep running and no OnEnable or OnDisable is sent. Unity
		/// stops an object's coroutines when it is deactivated.
		/// </summary>
		public void SetActive(bool Value) => Active = Value;
		public Component GetComponent(Type Kind) => Components.FirstOrDefault(Kind.IsInstanceOfType);
		public Component AddComponent(Type Kind) {
			var Added = (Component)Activator.CreateInstance(Kind);
			Added.gameObject = this;
			Added.name = name;
			Components.Add(Added);
			// Runs Awake even on an inactive object, whereas Unity waits until the object is
			// active.
			MonoBehaviour.Call(Added, "Awake");
			if (Added is MonoBehaviour) MonoBehaviour.Starting.Add((MonoBehaviour)Added);
			return Added;
		}
		public void SendMessage(string Method, object Value, SendMessageOptions Options) {
			var Received = false;
			foreach (var Receiver in Components.ToArray()) {
				var Found = Receiver.GetType().GetMethods(MonoBehaviour.Members).FirstOrDefault(M => M.Name == Method && M.GetParameters().Length <= 1);
				if (Found == null) continue;
				Received = true;
				var Result = Found.Invoke(Receiver, Found.GetParameters().Length == 0 ? null : new[] { Value });
				if (Result is IEnumerator) ((MonoBehaviour)Receiver).StartCoroutine((IEnumerator)Result);
			}
			if (!Received && Options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + Method + " has no receiver!");
		}
	}

	public class Transform : Component, IEnumerable
	{
		Transform Parent;
		List<Transform> Children = new List<Transform>();
		public Transform parent {
			get { return Parent; }
			set { if (Parent != null) Parent.Children.Remove(this); Parent = value; if (value != null) value.Children.Add(this); }
		}
		public Transform Find(string Path) {
			var Found = this;
			foreach (var Name in Path.Split('/')) Found = Found == null ? null : Found.Children.Find(Child => Child.name == Name);
			return Found;
		}
		public IEnumerator GetEnumerator() => Children.ToList().GetEnumerator();
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float R, float G, float B, float A) { r = R; g = G; b = B; a = A; }
	}

	public class Material { public Color color = new Color(1, 1, 1, 1); }
	public class GUIText : Component { public string text = string.Empty; public Material material = new Material(); }
	public class GUITexture : Component { public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f); }
	public class TextAsset : Object { public string text; }
	public class WaitForSeconds { public float Seconds; public WaitForSeconds(float Seconds) { this.Seconds = Seconds; } }

	public static class Mathf
	{
		public static int Abs(int Value) => Math.Abs(Value);
		public static float Round(float Value) => (float)Math.Round(Value);
		public static float Floor(float Value) => (float)Math.Floor(Value);
		public static float Pow(float Value, float Power) => (float)Math.Pow(Value, Power);
		public static float Clamp(float Value, float Min, float Max) => Math.Clamp(Value, Min, Max);
		public static int Clamp(int Value, int Min, int Max) => Math.Clamp(Value, Min, Max);
	}

	public static class Debug
	{
		public static void Log(object Message) => Console.WriteLine(Message);
		public static void LogError(object Message) => Console.WriteLine("Error: " + Message);
	}

	public static class Time { public static float deltaTime, time, timeScale = 1; }

	public static class Random
	{
		static System.Random Numbers = new System.Random();
		public static void InitState(int Seed) => Numbers = new System.Random(Seed);
		public static float Range(float Min, float Max) => Min + (float)Numbers.NextDouble() * (Max - Min);
		public static int Range(int Min, int Max) => Numbers.Next(Min, Max);
	}

	public static class Application
	{
		public static readonly bool isEditor = false;
		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Game");
		/// <summary>
		/// Prints the address, where Unity would open it.
		/// </summary>
		public static void OpenURL(string Url) => Console.WriteLine("OpenURL " + Url);
	}

	/// <summary>
	/// Returns the machine name rather than Unity's per-device identifier.
	/// </summary>
	public static class SystemInfo { public static readonly string deviceUniqueIdentifier = Environment.MachineName; }

	public static class PlayerPrefs
	{
		static Dictionary<string, string> Values;
		static string LoadedFrom;
		static string FileName => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Dictionary<string, string> Prefs {
			get {
				if (LoadedFrom != Application.persistentDataPath) {
					LoadedFrom = Application.persistentDataPath;
					Values = File.Exists(FileName) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FileName)) : new Dictionary<string, string>();
				}
				return Values;
			}
		}
		public static void SetString(string Key, string Value) => Prefs[Key] = Value;
		public static void SetInt(string Key, int Value) => Prefs[Key] = Value.ToString();
		public static void SetFloat(string Key, float Value) => Prefs[Key] = Value.ToString(CultureInfo.InvariantCulture);
		public static string GetString(string Key) { string Value; return Prefs.TryGetValue(Key, out Value) ? Value : string.Empty; }
		public static int GetInt(string Key) { int Value; int.TryParse(GetString(Key), out Value); return Value; }
		/// <summary>
		/// Nothing reaches disk except through Save, unlike Unity, which also saves PlayerPrefs on
		/// quit.
		/// </summary>
		public static void Save() {
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FileName, JsonSerializer.Serialize(Prefs));
		}
	}

	public static class Resources
	{
		/// <summary>
		/// Reads only Path plus .txt from beside the program and returns a TextAsset or null. Unity
		/// loads any asset type from the project's Resources folders.
		/// </summary>
		public static Object Load(string Path) {
			var FileName = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", Path + ".txt");
			return File.Exists(FileName) ? new TextAsset { text = File.ReadAllText(FileName) } : null;
		}
	}

	public class TouchScreenKeyboard
	{
		public static TouchScreenKeyboard Active; // the keyboard on screen, for whoever types into it
		public string text = string.Empty;
		public bool done;
		public static bool visible => Active != null && !Active.done;
		public static TouchScreenKeyboard Open(string Text) { return Active = new TouchScreenKeyboard { text = Text }; }
	}

	public static class Social
	{
		public static readonly LocalUser localUser = new LocalUser();
		/// <summary>
		/// Always succeeds at once, while in Unity the result depends on sign-in.
		/// </summary>
		public class LocalUser { public void Authenticate(Action<bool> Done) { Done(true); } }
	}

	public class WWWForm
	{
		public readonly Dictionary<string, string> Fields = new Dictionary<string, string>();
		public void AddField(string Key, string Value) => Fields[Key] = Value;
		public void AddField(string Key, int Value) => Fields[Key] = Value.ToString();
	}

	public class WWW : IDisposable
	{
		readonly HttpClient Client = new HttpClient();
		readonly Task<string> Answer;
		public WWW(string Url, WWWForm Form = null) => Answer = Fetch(Url, Form);
		async Task<string> Fetch(string Url, WWWForm Form) {
			var Response = Form == null ? await Client.GetAsync(Url) : await Client.PostAsync(Url, new FormUrlEncodedContent(Form.Fields));
			return await Response.EnsureSuccessStatusCode().Content.ReadAsStringAsync();
		}
		public bool isDone => Answer.IsCompleted;
		public string error => Answer.IsFaulted ? Answer.Exception.InnerException.Message : null;
		public string text => Answer.IsCompletedSuccessfully ? Answer.Result : string.Empty;
		public void Dispose() => Client.Dispose();
		public static string EscapeURL(string Text) => WebUtility.UrlEncode(Text);
		public static string UnEscapeURL(string Text) => WebUtility.UrlDecode(Text);
	}
}

namespace UnityEngine.UI
{
	public class Text : Component { public string text = string.Empty; }
	public class Button : Component { public bool interactable = true; }
}

namespace UnityEngine.Advertisements
{
	/// <summary>
	/// Prints a line where Unity would show an ad.
	/// </summary>
	public static class Advertisement { public static void Show() { Console.WriteLine("An ad shows"); } }
}
