/*
 * Core of the Menus component, which other classes reach through the static Menu set in Awake.
 * Static fields hold match and tuning state shared with Game and RTMListener. Instance methods
 * find objects by name below this object, show or hide them, keep counters in Saver, and run web
 * calls and keyboard entry as coroutines. Awake caches objects it finds below this one, so they
 * must exist before the component is added.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class Menus : MonoBehaviour
{
	public static Menus Menu;
	public static List<string> TunesList = new List<string> { "TimeBetweenPrizes" };
	/// <summary>
	/// The value is in seconds, and 14400 is four hours. TimeBetweenPrizes reads this entry on each
	/// use, so replacing it takes effect at once, and removing it makes that property throw.
	/// </summary>
	public static Dictionary<string, float> Tunes = new Dictionary<string, float> { { "TimeBetweenPrizes", 14400 } };
	public static Dictionary<string, string> TunesStrings = new Dictionary<string, string>();
	public static bool ReceivedTuneVariable = true;
	public static string MatchAction = string.Empty;
	public static bool IsSim, IsSinglePlayer, GameServicesAuthenticated, GameServicesInRoom;
	public static int GameMode;
	public enum AndroidStorefronts { Google, Amazon }
	
	public float TimeSinceLastPrize, TimeUntilNextPrize, AdHeldUntil;
	public float TimeBetweenPrizes { get { return Tunes["TimeBetweenPrizes"]; } }
	public GUIText StorePrizeText;
	public string KeyboardLetNum = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
	public GameObject NewUI, GameOverMenu, LoadingMenu;
	public Text GameOverSpeech, LoadingMatchText;
	public Button GameOverRematch, GameOverQuit;
	public int NextMode, OpponentDatabaseID, RandomSeed, Elo, Advantage, MinimumModeForMultiplayerSync, RematchResponse, GameServicesTargetMode;
	public string SelectedButton, MatchActionOpp, PlayerName, MatchPrefix, OpponentName;
	public bool IsFriendMatch, FoundOpponent, RetainingRandomSeed, GameEnded, IsRematch, WaitingForRematch, WaitForRematchCue;
	public bool GameCenterFoundMatchRecently, GameCenterYouDisconnectedRecently, GameServicesActiveRoom, TheFound;
	public UnityScript.Lang.Array RematchData = new UnityScript.Lang.Array();
	public RTMListener GameServicesMultiplayerListener;
	
	public static AndroidStorefronts AndroidStorefront() {
		return App.Storefront;
	}
	
	public virtual void Awake() {
		Menu = this;
		LoadingMenu = Get("Loading");
		LoadingMatchText = Get("LoadingMatchText").GetComponent(typeof(Text)) as Text;
		StorePrizeText = Get("StorePrizeText").guiText;
	}
	
	public virtual void Start() {
		StartCoroutine(PrizeCounter());
		StartCoroutine(InitializeGameCenter(0));
		InitializeRematch();
	}
	
	/// <summary>
	/// Searches depth-first from this object's children, inactive ones included. The first match in
	/// child order wins; with no match it returns null, and callers then throw when they use the
	/// result.
	/// </summary>
	public virtual GameObject Get(string Name) {
		return FindBelow(transform, Name);
	}
	
	static GameObject FindBelow(Transform Parent, string Name) {
		foreach (Transform Child in Parent) {
			var Found = Child.name == Name ? Child.gameObject : FindBelow(Child, Name);
			if (Found != null) return Found;
		}
		return null;
	}
	
	static void SetActiveBelow(GameObject Target, bool Active) {
		Target.SetActive(Active);
		foreach (Transform Child in Target.transform) SetActiveBelow(Child.gameObject, Active);
	}
	
	/// <summary>
	/// Sho activates the whole subtree, so children turned off by HidRec come back. Hid turns off
	/// only the object itself and leaves its children's flags as they are, which hides them through
	/// activeInHierarchy.
	/// </summary>
	public virtual void Sho(string Name) {
		SetActiveBelow(Get(Name), true);
	}
	
	public virtual void Hid(string Name) {
		Get(Name).SetActive(false);
	}
	
	public virtual void HidRec(string Name) {
		SetActiveBelow(Get(Name), false);
	}
	
	/// <summary>
	/// Needs NewUI to be assigned; Find checks only direct children unless the name is a path.
	/// </summary>
	public virtual bool MenuParentExists(string Name) {
		return NewUI.transform.Find(Name) != null;
	}
	
	public virtual void LoadingWasPressed(string Name) {
		SelectedButton = Name;
		if (Name == "EXIT") Hid("Loading");
	}
	
	public virtual void Popup(string Title, string Body) {
		Get("PopupTitle").guiText.text = Title;
		Get("PopupBody").guiText.text = Body;
		Sho("Popup");
	}
	
	public virtual void LoadingExit(string Text) {
		SelectedButton = string.Empty;
		Get("LoadingText").guiText.text = Text;
		Sho("Loading");
	}
	
	public virtual IEnumerator CallScript(string Script, Action<string[]> Completed, Action Failed) {
		var Call = new WWW("http://evbebex.example/System/" + Script);
		yield return Call;
		// Completed gets the body split at commas ("1,ABC" gives two strings), but only when there
		// is no error and the body is not empty; otherwise Failed runs.
		if (string.IsNullOrEmpty(Call.error) && Call.text != string.Empty) Completed(Call.text.Split(','));
		else Failed();
		Call.Dispose();
	}
	
	public virtual void KeyboardEntry(GUIText Target, int MaxLength, string Allowed) {
		var Keyboard = TouchScreenKeyboard.Open(string.Empty);
		StartCoroutine(Typing());
		// Copies after each frame and checks done last, so the final typed text is still copied.
		// For example, "ab-12" with KeyboardLetNum and MaxLength 3 gives "ab1".
		IEnumerator Typing() {
			do {
				yield return null;
				Target.text = new string(Keyboard.text.Where(Letter => Allowed.IndexOf(Letter) >= 0).Take(MaxLength).ToArray());
			} while (!Keyboard.done);
		}
	}
	
	public virtual void Score(string Name) {
		Saver.Set(Name, Saver.GetInt(Name) + 1);
	}
	
	public virtual int Level() {
		return Saver.GetInt("Level");
	}
	
	public virtual void AddCurrency(int Amount) {
		Saver.Set("Currency", Saver.GetInt("Currency") + Amount);
	}
	
	public virtual void AddGems(int Amount) {
		Saver.Set("Gems", Saver.GetInt("Gems") + Amount);
	}
	
	public virtual void CheckUnlocks() {
		Get("StoreCurrency").guiText.text = Saver.GetInt("Currency").ToString();
		Get("StoreGems").guiText.text = Saver.GetInt("Gems").ToString();
	}
	
	public virtual string GenerateAllLinks() {
		return "https://play.google.com/store/apps/details?id=" + App.BundleID + "\n"
			+ "https://www.amazon.com/gp/mas/dl/android?p=" + App.BundleID + "\n";
	}
	
	public virtual void SendEmail(string Subject, string Body) {
		Application.OpenURL("mailto:?subject=" + Uri.EscapeDataString(Subject) + "&body=" + Uri.EscapeDataString(Body));
	}
	
	public virtual void GenerateRandom() {
		// Range's upper bound is exclusive, so the new seed lies in 1 to int.MaxValue - 1. A
		// retained seed is kept as it is.
		if (!RetainingRandomSeed) RandomSeed = UnityEngine.Random.Range(1, int.MaxValue);
	}
	
	public virtual IEnumerator AdHold() {
		// Ends at once. It only sets the time before which ResumeAd shows no ad: held at 100 s,
		// ads can show again from 130 s.
		AdHeldUntil = Time.time + 30;
		yield break;
	}
	
	public virtual void ResumeAd() {
		if (Time.time >= AdHeldUntil) Advertisement.Show();
	}
	
	public virtual IEnumerator LoadGame(int Mode) {
		// Applies the mode one frame later; only mode 0 clears FoundOpponent and shows Main.
		yield return null;
		GameMode = Mode;
		if (Mode == 0) {
			FoundOpponent = false;
			Sho("Main");
		}
	}
}
