/*
 * Handles backend replies and the multiplayer flow for the Menus component. It applies unlock and
 * tuning data from the server, runs the prize countdown, adds friends by code, finds matches over
 * HTTP, starts them from a comma-delimited match message, and drives the post-game rematch
 * exchange. A match is either real, synced with a peer through Google Play Games real-time rooms,
 * or simulated: the server returns the opponent's actions, and random timers here imitate the
 * opponent's delays and refusals. GameCenterGenerateSyncData builds the same message format that
 * StartMatch parses, and GameCenterSend and GameCenterReceiveMessage carry method calls between
 * peers. Shared flags such as IsSim, NextMode, RandomSeed, WaitingForRematch and RematchResponse
 * link these steps.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using UnityScript.Lang;
	
public partial class Menus : MonoBehaviour
{
	/// <summary>
	/// Reads a server reply whose first entry selects the action. Types 1 and 2 (or their
	/// negatives, because of Mathf.Abs) store the code and secret, optionally a population count
	/// for type 2, then tune values. Types 6 to 8 add currency, add gems or record a purchase. A
	/// reply with fewer than two entries, or a non-numeric type, is ignored.
	/// </summary>
	public static void HandleUnlocks(string[] data) {
		var size = data.Length;
		if (size < 2) return;
		
		//Verify data exists
		int UnlockType;
		try { UnlockType = UnityBuiltins.parseInt(data[0]); }
		catch(Exception) { return; }
		
		// The code is stored only if it is exactly six characters, matching the length AddFriend
		// requires.
		if ((Mathf.Abs(UnlockType) == 1 || Mathf.Abs(UnlockType) == 2)
			&& size >= 3 && data[1].Length == 6)
		{
			Saver.Set("code", data[1]);
			Saver.Set("Secret", data[2]);
			
			var RecievedPopulationInfo = 0;
			// For type 2 with at least four entries, data[3] is a population count, and every
			// later index shifts by one.
			if (Mathf.Abs(UnlockType) == 2 && size >= 4) {
				RecievedPopulationInfo = 1;
				var ReceivedPopulation = UnityBuiltins.parseInt(data[3]);
				// The count is scaled so that 13 maps to 100, then rounded and clamped to 0..100.
				// For example, 5 gives 5/13*100 = 38.46, which rounds to 38.
				var PotentialPopularity = (int)Mathf.Clamp(Mathf.Round(ReceivedPopulation / 13.0f * 100), 0, 100);
				Saver.Set("Popularity", PotentialPopularity);
				Saver.Set("NumberOfFriendsWhoEnteredYourCode", ReceivedPopulation);
				Menu.SendMessage("PopularityRetrieved", SendMessageOptions.DontRequireReceiver);
			}
			
			// Tune values start at index 3, or 4 when a population count was read, so at least one
			// must follow.
			if (size >= 4 + RecievedPopulationInfo)
			{
				var values = new List<float>();
				var stringvalues = new List<string>();
				var strings = new List<bool>();
				// Each token is classified by whether it parses as a float. The strings list
				// records that choice by position, so the later loop can pull from the matching
				// list in order.
				for (var i = 3 + RecievedPopulationInfo; i < size; i++)
				{
					float parsedValue = -1;
					if (float.TryParse(data[i], out parsedValue))
					{
						values.Add(parsedValue);
						strings.Add(false);
					}
					else
					{
						stringvalues.Add(data[i]);
						strings.Add(true);
					}
				}
				// Extra tokens beyond TunesList.Count are ignored, but too few means no tune is
				// applied at all. For example, tokens "1.5" and "fast" fill the first tune with
				// 1.5 and the second with "fast".
				if (values.Count + stringvalues.Count >= TunesList.Count)
				{
					var v = 0;
					var s = 0;
					for (var i = 0; i < TunesList.Count; i++)
					{
						if (!strings[i])
						{
							Tunes[TunesList[i]] = values[v];
							Saver.SetFloat(TunesList[i], values[v]);
							v++;
						}
						else
						{
							TunesStrings[TunesList[i]] = stringvalues[s];
							Saver.Set(TunesList[i], stringvalues[s]);
							s++;
						}
					}
				}
				else
				if (ReceivedTuneVariable) Debug.LogError("Expecting " + TunesList.Count.ToString() + " tune vars from server, only received " + (values.Count + stringvalues.Count).ToString());
			}
			else
			if (ReceivedTuneVariable) Debug.LogError("Expecting tune variables but didn't receive any back from server");
			
			return;
		}
		//6 - Add Currency, 7 - Add Gems, 8 - Purchase made
		if (UnlockType >= 6 && UnlockType <= 8 && size > 1) {
			var amount = UnityBuiltins.parseInt(data[1]);
			// Each of types 6 to 8 ends in CheckUnlocks, even a type 8 reply whose amount is not
			// 1.
			if (UnlockType == 6) Menu.SendMessage("AddCurrency", amount);
			else if (UnlockType == 7) Menu.SendMessage("AddGems", amount);
			else
			if (UnlockType == 8 && amount == 1) {
				Saver.Set("MadePurchase", true);
				Saver.Save();
			}
			Menu.CheckUnlocks();
		}
	}
	
	/// <summary>
	/// Runs forever, once per second. It recomputes the seconds since the saved LastPrize date and
	/// updates StorePrizeText, either with a half-transparent countdown or with the fully opaque
	/// CLAIM text once TimeBetweenPrizes has passed.
	/// </summary>
	public virtual IEnumerator PrizeCounter() {
		while (true) {
			yield return new WaitForSeconds(1.0f);
			TimeSinceLastPrize = (float)(DateTime.Now-Saver.GetDate("LastPrize")).TotalSeconds;
			if (StorePrizeText != null) {
				if (TimeSinceLastPrize <= TimeBetweenPrizes) {
					TimeUntilNextPrize = TimeBetweenPrizes-TimeSinceLastPrize;
					// For 3725 seconds remaining: Hours = 1, Minutes = floor(62.08 % 60) = 2,
					// Seconds = 5. The output is "1:02:05" when TimeBetweenPrizes exceeds an hour.
					// Otherwise the hour part is dropped, for example "02:05" for 125 seconds.
					int Hours = (int)Mathf.Floor(TimeUntilNextPrize / 60 / 60);
					int Minutes = (int)Mathf.Floor(TimeUntilNextPrize / 60 % 60);
					int Seconds = (int)(TimeUntilNextPrize % 60);
					var c = StorePrizeText.material.color;
					c.a = 0.5f;
					StorePrizeText.material.color = c;
					var ExtraZeroSec = string.Empty;
					var ExtraZeroMin = string.Empty;
					if (Seconds < 10) ExtraZeroSec = "0";
					if (Minutes < 10) ExtraZeroMin = "0";
					if (TimeBetweenPrizes > 3600) StorePrizeText.text = Hours + ":" + ExtraZeroMin + Minutes + ":" + ExtraZeroSec + Seconds;
					else StorePrizeText.text = ExtraZeroMin + Minutes + ":" + ExtraZeroSec + Seconds;
				}
				else {
					var c = StorePrizeText.material.color;
					c.a = 1.0f;
					StorePrizeText.material.color = c;
					StorePrizeText.text = Loc.L("CLAIM");
				}
			}
		}
	}
	
	//==================================================================
	public virtual void EnteringFriendCode() {
		Menu.KeyboardEntry(Get("FriendCodeText").guiText,6,KeyboardLetNum);
	}
	
	/// <summary>
	/// Sends the six-character code with a checksum to friends.php. The FriendAdd button is hidden
	/// so only one request is in flight; FriendCompleted or FriendError shows it again.
	/// </summary>
	public virtual void AddFriend() {
		var fail = Get("FriendEnterBoxBody").guiText;
		var code = Get("FriendCodeText").guiText.text.ToUpper();
		if (code.Length != 6) {
			fail.text = Loc.L("LengthWarning_1") + " 6 " + Loc.L("LengthWarning_2");
		}
		else {
			fail.text = Loc.L("Adding") + "...";
			Get("FriendAdd").gameObject.SetActive(false);
			var VCode = 0;
			// VCode is the sum of the character codes of the uppercased code. For "AAAAAA" it is 6
			// * 65 = 390.
			for (var i=0;i<6;i++) {
				int v = code[i];
				VCode += v;
			}
			// With a 10-character DeviceID and VCode 390: (10+2)*3 + 393*395 + 1 = 36 + 155235 + 1
			// = 155272.
			var SimpleBinCode = (Settings.DeviceID.Length+2) * 3 + (VCode+3) * (VCode+5) + 1;
			StartCoroutine(CallScript(App.SystemName+"/friends.php?tag="+WWW.EscapeURL(Settings.DeviceID)+"&code="+code+"&vcode="+SimpleBinCode
			, FriendCompleted, FriendError));
		}
	}
	
	/// <summary>
	/// Message[0] is a status code. Any code other than 1 to 4 leaves the "Adding..." text in
	/// place, but the button is still re-enabled below.
	/// </summary>
	public virtual void FriendCompleted(string[] Message) {
		//1 means that it was added successfully
		var fail = Get("FriendEnterBoxBody").guiText;
		var Check = Message[0];
		if (Check == "1") {
			string PossibleDate = string.Empty;
			if (Message.Length >= 2) PossibleDate = WWW.UnEscapeURL(Message[1]);
			fail.text = Loc.L("Added");
			// Score updates the saved friends count before it is read back and broadcast through
			// AddFriends.
			Score("friends");
			SendMessage("AddFriends",Saver.GetInt("friends"),SendMessageOptions.DontRequireReceiver); //Succeded
			Saver.Save();
		}
		else {
			if (Check == "2") { //Code not found
				fail.text = Loc.L("NoCode");
			}
			else
			if (Check == "3") { //Already friends
				fail.text = Loc.L("AlreadyFriends");
			}
			else
			if (Check == "4") {
				fail.text = Loc.L("NoCode");
			}
		}
		Get("FriendAdd").gameObject.SetActive(true);
	}
	
	public virtual void FriendError() {
		var result = Get("FriendEnterBoxBody").guiText;
		result.text = Loc.L("TryLater");
		Get("FriendAdd").gameObject.SetActive(true);
	}
	
	public virtual void FriendsWasPressed(string Name) {
		// Only the legacy GUIText menu uses this handler, so it does nothing once NewUI exists.
		if (NewUI != null) return;
		
		if (Name == "FriendCodeBox") { EnteringFriendCode(); }
		else
		if (Name == "FriendAdd") { AddFriend(); }
		else
		if (Name == "FriendEmailCode") { //Share your code
			var Subject = Loc.L("FriendSubject");
			var Body = Loc.L("FriendBody_1")+" " + App.Name + ": "+Saver.Get("code") + "\n\n" + Loc.L("FriendLast") + "\n";
			Body += GenerateAllLinks();
			SendEmail(Subject,Body);
		}
	}
	
	/// <summary>
	/// Resets the match state and posts the player's mode, level and record to GameRetrieve.php. It
	/// then waits and either starts the match from the reply or shows a failure popup.
	/// </summary>
	public virtual IEnumerator FindMatch(int Mode) {
		NextMode = Mode;
		IsFriendMatch = false;
		RematchData.Clear();
		GenerateRandom();
		
		LoadingExit(Loc.L("Finding match"));
		var Form = new WWWForm();
		Form.AddField ("SystemName",App.MultiplayerName);
		Form.AddField ("DeviceID", Settings.DeviceID);
		Form.AddField ("GameMode", NextMode.ToString());
		Form.AddField ("OpponentDatabaseID","0");
		Form.AddField ("Advantage",Advantage);
		Form.AddField ("Level",Level().ToString());
		Form.AddField ("Wins",Saver.GetInt("totalWins"));
		Form.AddField ("Losses",Saver.GetInt("totalLosses"));
		var Call = new WWW("http://evbebex.example/System/" + App.SystemName + "/GameRetrieve.php", Form);
		//This WHILE statement makes it wait for up to 20 seconds
		//It will close the matchmaker once done
		
		var RandomWait = UnityEngine.Random.Range(.5f,5.0f);
		
		var Bailed = false;
		float Counter = 0;
		// Because && binds before ||, the loop runs while the request is pending and under 20
		// seconds, or until RandomWait has elapsed. An early reply still waits out RandomWait:
		// with RandomWait 3 and a reply at 1 second, the loop ends near 3 seconds. Pressing EXIT
		// sets Counter to 999, which ends both conditions.
		while (!Call.isDone && Counter < 20 || Counter < RandomWait)
		{
			if (SelectedButton == "EXIT") { Bailed = true; Counter = 999; }
			Counter += Time.deltaTime;
			yield return null;
		}
		
		Hid("Loading");
		if (Call.isDone && string.IsNullOrEmpty(Call.error) && !Bailed && Call.text != string.Empty) {
			StartMatch(Call.text);
		}
		else
		if (!Bailed) {
			if (!string.IsNullOrEmpty(Call.error)) Debug.Log(Call.error);
			Popup(Loc.L("MatchmakingFailed"), Loc.L("TryLater"));
		}
		Call.Dispose();
	}
	
	public static void AppendMatchAction(string TheData) {
		// Accumulates the local player's actions for ReportYourSimData to upload.
		MatchAction += TheData;
	}
	
	/// <summary>
	/// Rounds to one decimal but drops a trailing .0. For example, 2.96 becomes 3.0, which equals
	/// Round(2.96), so the result is "3"; 2.34 gives "2.3".
	/// </summary>
	public static string RoundToTenths(float Value) {
		var TheValue = (Mathf.Round(Value*10)/10.0f).ToString("F1");
		if (Mathf.Round(Value*10)/10.0f == Mathf.Round(Value)) TheValue = Mathf.Round(Value).ToString("F0");
		return TheValue;
	}
	
	public virtual IEnumerator ReportYourSimData() {
		// Uploads only after a real match: not simulated, no opponent action string received, and
		// some local actions recorded.
		if (!IsSim && string.IsNullOrEmpty(MatchActionOpp) && !string.IsNullOrEmpty(MatchAction)) {
			var MatchMessage = Saver.Get("code") + "___";
			if (OpponentDatabaseID == null) MatchMessage += "unknown";
			else MatchMessage += OpponentDatabaseID;
			// Fields are joined with "___" in this order: code, opponent ID (or "unknown"), Elo,
			// name, mode, prefix, actions, seed.
			MatchMessage += "___" + Elo.ToString() + "___" + PlayerName + "___" + GameMode + "___" + MatchPrefix + "___" + MatchAction + "___" + RandomSeed;
			
			yield return null;
			var Form = new WWWForm();
			Form.AddField ("Message",MatchMessage);
			var data = new WWW("http://evbebex.example/System/" + App.SystemName + "/SimData.php",Form);
			Form = null;
			
			yield return data;
			// Both paths dispose the request; a reply of "1" or "2" only exits one step earlier.
			if (string.IsNullOrEmpty(data.error)) if (data.text == "1" || data.text == "2") { data.Dispose(); yield break; }
			data.Dispose();
		}
	}
	//==============================================================
	public virtual void StartMatch(string Message) {
		print(Message);
		var Section = Regex.Split(Message,",,,,");
		var BackendData = Regex.Split(Section[0],",");
		var SentMode = int.Parse(BackendData[0]);
		OpponentDatabaseID = int.Parse(BackendData[1]);
		if (GameMode == 0) {
			OpponentName = WWW.UnEscapeURL(BackendData[2]); //Multiplayer, opponent name
		}
		var RealSeed = int.Parse(BackendData[3]);
		// A simulated match takes the server's mode and seed directly, with the seed negated.
		if (Section.Length > 2) { //This means there is a simulated match
			IsSim = true;
			MatchActionOpp = Section[2];
			NextMode = SentMode;
			RandomSeed = RealSeed;
			RandomSeed *= -1;
		}
		else { //This means the match is real, so don't trust the backend! (You can do quite a bit of damage from server side tampering)
			IsSim = false;
			// The final mode is the larger of the local mode and the received mode, each clamped
			// to at least MinimumModeForMultiplayerSync. For example, with a minimum of 2, local 1
			// and received 3 give 3.
			NextMode = Mathf.Clamp(NextMode,MinimumModeForMultiplayerSync,999);
			var TemporarilyClamped = Mathf.Clamp(SentMode,MinimumModeForMultiplayerSync,999);
			if (TemporarilyClamped > NextMode) NextMode = TemporarilyClamped; //Half way until the random seed is resolved, work off either clamped, or the backend mode variable
			//Don't trust the seed!
			if (Mathf.Abs(RealSeed) > Mathf.Abs(RandomSeed)) RandomSeed = (RealSeed*-1);
			// Stopping before starting restarts the 10-second RetainingRandomSeed window rather
			// than running two overlapping timers.
			StopCoroutine("RetainRandomSeed"); StartCoroutine("RetainRandomSeed"); //10 seconds
		}
		
		//This part is just the prefix
		UnityScript.Lang.Array Parts = Regex.Split(Section[1],",,,");
		SendMessage("MatchPrefixOpponent",Parts);
		SendMessage("BeginGame",NextMode);
		FoundOpponent = true;
	}
	
	/// <summary>
	/// Keeps RetainingRandomSeed true for 10 seconds after the latest restart.
	/// </summary>
	public virtual IEnumerator RetainRandomSeed() {
		RetainingRandomSeed = true;
		yield return new WaitForSeconds(10);
		RetainingRandomSeed = false;
	}
	
	public virtual void OnApplicationPause(bool pause) {
	
	}
	
	/// <summary>
	/// Losing focus during a found match counts as a disconnect. Every loss of focus stores the
	/// current time as LastPauseBoost, and regaining focus calls ResumeAd.
	/// </summary>
	public virtual void OnApplicationFocus(bool GainedFocus) {
		if (GainedFocus == false) {
			//Don't forfeit an already finished match!
			if (FoundOpponent) {
				//Disconnect only! They're on the network, they're not catching their breath.
				//They aren't taking a phone call or switching apps, that would be ridiculous.
				MultiplayerYouDisconnectedMidMatch();
			}
			Saver.Set("LastPauseBoost",System.DateTime.Now.ToString());
		}
		else {
			ResumeAd();
		}
	}
	
	public virtual void MultiplayerYouDisconnectedMidMatch() {
		//There exists a GameEnded variable, just in case the network disconnect actually happens during the GameOver menu
		//That means that if the game is over, it won't count as a loss and won't force quit the menu. Just revert the GameOver menu to multiplayer
		if (GameEnded == false) {
			// The loss is counted only if the game had not already ended.
			Saver.Set("totalLosses",(Saver.GetInt("totalLosses")+1));
			Popup(Loc.L("Disconnected"),Loc.L("YouDisconnected"));
			SendMessage("YouDisconnected",SendMessageOptions.DontRequireReceiver);//Forfeit match and evaluate gems gained and Elo lost
		}	
		else {
			// Outside English the same text is used in both branches; in English, a fixed sentence
			// replaces the YouDisconnected text after the game has ended.
			if (Settings.Language != "English") Popup(Loc.L("Disconnected"),Loc.L("YouDisconnected"));
			else Popup(Loc.L("Disconnected"),"The connection to your opponent has been interrupted");
		}
		if (!IsSim) Menu.GameCenterYouDisconnected();
		(GetComponent(typeof(Game)) as Game).StopAllCoroutines();
		StartCoroutine(Menu.LoadGame(0));
	}
	

	
	/// <summary>
	/// Formats to SpotsAfterDecimal places, drops one place when it adds nothing, and strips a
	/// leading "0". For example, 0.347 with 2 places gives 0.35, which differs from 0.3, so the
	/// result is ".35". For 0.3 with 2 places, 0.30 equals 0.3, so it prints "0.3" and then ".3".
	/// </summary>
	public virtual string MultiplayerTrimValue(float Variable, int SpotsAfterDecimal) {
		//10^1 for example would be 10, then if 1.35001 is the variable than multiplying 1.35001 by 10 and rounding would create 13.5001, round again to 14, then divide by 10 to get 1.4
		//This is just a reminder for future developments that may have involved this method: It has eerialy similar functionality as @DecimalFormat
		var TenPow = Mathf.Pow(10.0f,SpotsAfterDecimal);
		var TenPowOneLess = Mathf.Pow(10.0f,SpotsAfterDecimal-1);
		var TrimmedValue = (Mathf.Round(Variable*TenPow)/TenPow).ToString("F"+SpotsAfterDecimal);
		if (SpotsAfterDecimal != 0) {
			if ((Mathf.Round(Variable*TenPow)/TenPow) == (Mathf.Round(Variable*TenPowOneLess)/TenPowOneLess)) TrimmedValue = Variable.ToString("F"+(SpotsAfterDecimal-1));
			// Only a leading zero is stripped, so values such as "1.35" or negatives keep their
			// first character.
			if (TrimmedValue.Substring(0,1) == "0") TrimmedValue = TrimmedValue.Substring(1,TrimmedValue.Length-1);
		}
		return TrimmedValue;
	}
	
	/// <summary>
	/// Caches the speech text and the rematch and quit buttons from the NewUI GameOver panel. Each
	/// is looked up separately, so a missing child leaves only that field unset.
	/// </summary>
	public virtual void InitializeRematch() {
		if (NewUI != null && MenuParentExists("GameOver")) {
			GameOverMenu = NewUI.transform.Find("GameOver").gameObject;
			if (GameOverMenu.transform.Find("GameOverSpeechBubble/GameOverSpeech") != null) {
				GameOverSpeech = GameOverMenu.transform.Find("GameOverSpeechBubble/GameOverSpeech").gameObject.GetComponent(typeof(Text)) as Text;
			}
			if (GameOverMenu.transform.Find("GameOverRematch") != null) {
				GameOverRematch = GameOverMenu.transform.Find("GameOverRematch").gameObject.GetComponent(typeof(Button)) as Button;
			}
			if (GameOverMenu.transform.Find("GameOverQuit") != null) {
				GameOverQuit = GameOverMenu.transform.Find("GameOverQuit").gameObject.GetComponent(typeof(Button)) as Button;
			}
		}
	}
	
	public virtual void RematchReset() {
		if (NewUI != null && GameOverSpeech != null && GameOverRematch != null) {
			GameOverSpeech.text = "...";
			GameOverRematch.interactable = true;
		}
	}
	
	//=========================Step 1============================
	//Sync yourself with your opponent with or without Game Center
	//===========================================================
	public virtual IEnumerator RematchProcessBegan() {
		//Sync yourself with your opponent
		WWW Call = null;
		RematchResponse = 0; //0 equals unrecieved, 1 accepted, -1 is denied, -2 is generic error, 2 is time out
		WaitingForRematch = false;
		
		// A request is made only for a simulated match with no cached rematch data left from an
		// earlier reply.
		if (IsSim && RematchData.length == 0) {
			var Form = new WWWForm();
			Form.AddField ("SystemName",App.MultiplayerName);
			Form.AddField ("DeviceID", Settings.DeviceID);
			Form.AddField ("GameMode", NextMode.ToString());
			Form.AddField ("OpponentDatabaseID", OpponentDatabaseID);
			Form.AddField ("Advantage",Advantage);
			Form.AddField ("Level",Level().ToString());
			Form.AddField ("Wins",Saver.GetInt("totalWins"));
			Form.AddField ("Losses",Saver.GetInt("totalLosses"));
			Call = new WWW("http://evbebex.example/System/" + App.SystemName + "/GameRetrieve.php", Form);
		}
		
		float Counter = 0;
		var RandomWait = UnityEngine.Random.Range(.5f,10.0f); //0.5 seconds to 10 seconds
		var RandomQuitWait = UnityEngine.Random.Range(6.0f,25.0f); //This can naturally decay below the wait time that is set above due to call time, it is fine
		var WillRematch = UnityEngine.Random.Range(0.0f,1.0f);
		
		// Only simulated matches are handled here; for a real match this coroutine just resets
		// RematchResponse and WaitingForRematch.
		if (IsSim) {
			while (Counter < RandomWait) {
				Counter += Time.deltaTime;
				yield return null;
			}
			// After a random delay the simulated opponent refuses in about 20% of cases, since
			// WillRematch is uniform on 0..1.
			if (WillRematch < 0.2f) { //That player bails on the game
				SendMessage("RematchDeniedByOpponent",SendMessageOptions.DontRequireReceiver);
				if (Call != null) Call.Dispose();
				yield break;
			}
			
			//Check if data exists first
			string CurrentData;
			if (RematchData.length > 0) {
				CurrentData = RematchData[0].ToString();
				RematchData.RemoveAt(0);
				StartCoroutine(RematchRequestedByOpponent(CurrentData));
			}
			else {
				
				while (!Call.isDone) yield return null;
				if (string.IsNullOrEmpty(Call.error)) {
					if (Call.text == string.Empty) {
						SendMessage("RematchDeniedByOpponent",SendMessageOptions.DontRequireReceiver);
					}
					else {
						// The reply holds several rematch messages separated by eight commas. The
						// first is used now, and the rest stay cached for later rematches.
						RematchData = Regex.Split(Call.text,",,,,,,,,");
						CurrentData = RematchData[0].ToString();
						RematchData.RemoveAt(0);
						StartCoroutine(RematchRequestedByOpponent(CurrentData));
					}
				}
				else {
					SendMessage("RematchDeniedByOpponent",SendMessageOptions.DontRequireReceiver);
				}
				Call.Dispose();
			}

			Counter = 0;
			// If the player has not pressed rematch within RandomQuitWait, the simulated opponent
			// gives up. That sets RematchResponse to -1, so a later press does not start the
			// match.
			while (Counter < RandomQuitWait) {
				Counter += Time.deltaTime;
				yield return null;
			}
			if (IsSim && !WaitingForRematch) { //Your opponent didn't connect in time, they quit
				SendMessage("RematchDeniedByOpponent",SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	//=========================cue cue============================
	public virtual IEnumerator RematchRequestedByOpponent(string Message) {
		// Marks the rematch as accepted, then waits for the local player to press rematch. The
		// match starts only if nothing has set RematchResponse to -1 in the meantime.
		RematchResponse = 1;////0 equals unrecieved, 1 accepted, -1 is denied, -2 is generic error, 2 is time out
		if (NewUI != null) GameOverSpeech.text = Loc.L("GO_PlayAgain");
		else Get("GameOverSpeech").guiText.text = Loc.L("GO_PlayAgain");
		
		while (!WaitingForRematch) yield return null;
		if (RematchResponse == 1) RematchStart(Message);
		
	}
	
	/// <summary>
	/// Disables the rematch button in either UI and sets RematchResponse to -1, which stops
	/// RematchRequestedByOpponent from starting a match.
	/// </summary>
	public virtual void RematchDeniedByOpponent() {
		//Meant for both match forfeit and inability to rematch
		IsRematch = false;
		RematchResponse = -1;
		if (NewUI != null) {
			GameOverSpeech.text = Loc.L("GO_GiveUp");
			GameOverRematch.interactable = false;
		}
		else {
			Get("GameOverSpeech").guiText.text = Loc.L("GO_GiveUp");
			Get("GameOverRematch").guiTexture.color = new Color(0.25f,0.25f,0.25f,0.5f);
			if (Get("GameOverRematchText") != null) Get("GameOverRematchText").guiText.material.color = new Color(0.25f,0.25f,0.25f,0.5f);
		}
	}

	//=========================Step 3============================
	//Recieve match message and start match
	//===========================================================
	public virtual void RematchStart(string Message) {
		HidRec("GameOver");
		IsRematch = true;
		
		// A simulated rematch starts from its stored message. Otherwise
		// GameCenterMatchmakerFoundMatch sends fresh sync data to the peer.
		if (IsSim && Message != string.Empty) StartMatch(Message);
		else StartCoroutine(GameCenterMatchmakerFoundMatch(string.Empty));
	}
	
	public virtual IEnumerator RematchHideButton() {
		// The button is disabled one frame after the press rather than during it.
		yield return null;
		if (NewUI != null) GameOverRematch.interactable = false;
		else {
			Get("GameOverRematch").guiTexture.color = new Color(0.25f,0.25f,0.25f,0.5f);
			if (Get("GameOverRematchText") != null) Get("GameOverRematchText").guiText.material.color = new Color(0.25f,0.25f,0.25f,0.5f);
		}
	}
	
	public virtual void RematchWasPressed(string Name) {
		if (Name == "GameOverRematch") {
			// Both flags guard this branch, so only the first press sends a request. Sending
			// "RematchRequestedByOpponent" makes the peer run that coroutine in the same
			// acceptance flow.
			if (!WaitingForRematch && !WaitForRematchCue) {
				WaitingForRematch = true;
				if (!IsSim) GameCenterSend("Camera","RematchRequestedByOpponent",string.Empty,true);
				StartCoroutine(RematchHideButton());
			}
		}
		else
		if (Name == "GameOverQuit") {
			if (!IsSim) {
				GameCenterSend("Camera","RematchDeniedByOpponent",string.Empty,true);
				GameCenterYouDisconnected();
			}
			HidRec("GameOver");
		}
	}
	
	public static IEnumerator InitializeGameCenter(int GameCenterWaitTime) {
		yield return null;
		// The Google storefront activates Play Games and records the authentication result in
		// GameServicesAuthenticated. GameCenterAuthenticated later reads that flag.
		if (AndroidStorefront() == AndroidStorefronts.Google) {
			GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
			GooglePlayGames.PlayGamesPlatform.Activate();
			Social.localUser.Authenticate((bool success) => {
		        if (success) {
				    GameServicesAuthenticated = true;
		        } else {
					GameServicesAuthenticated = false;
		        }
		    });
		}
		else
		if (AndroidStorefront() == AndroidStorefronts.Amazon && !Application.isEditor) {
			// The Amazon path runs only outside the editor. It creates a GameCircleManager object
			// that survives scene loads, disables pop-ups, and initialises leaderboards only.
			var GCManager = new GameObject();
			GCManager.AddComponent(typeof(GameCircleManager));
			DontDestroyOnLoad(GCManager);
			var usesLeaderboards = true;
			var usesAchievements = false;
			var usesWhispersync = false;
			AGSClient.SetPopUpEnabled(false);
			AGSClient.Init(usesLeaderboards, usesAchievements, usesWhispersync);
		}
	}
	
	public static bool GameCenterAuthenticated() {
		return (
		(AndroidStorefront() == AndroidStorefronts.Google && GameServicesAuthenticated)
		||
		(AndroidStorefront() == AndroidStorefronts.Amazon && AGSClient.IsServiceReady())
		)
		;
	}
	
	public static bool RealtimeMultiplayer() {
		// Real-time multiplayer requires an authenticated service and is never enabled on the
		// Amazon storefront.
		return (AndroidStorefront() != AndroidStorefronts.Amazon && GameCenterAuthenticated());
	}
	
	public virtual IEnumerator GameCenterMatchmakerFoundMatch(string Message) {
		// GameCenterFoundMatchRecently blocks a second send for 4 seconds, so duplicate triggers
		// send StartMatch to the peer only once.
		if (!GameCenterFoundMatchRecently) {
			GameCenterSend("Camera","StartMatch",GameCenterGenerateSyncData(),true);
			GameCenterFoundMatchRecently = true;
			yield return new WaitForSeconds(4);
			GameCenterFoundMatchRecently = false;
		}
	}
	
	/// <summary>
	/// Builds the string that StartMatch parses: mode, a literal 0 in the opponent ID slot, name,
	/// seed, then ",,,," and the prefix. GenerateRandom and MatchPrefixGenerate run first, so the
	/// seed and prefix are new.
	/// </summary>
	public virtual string GameCenterGenerateSyncData() {
		//Generate data then send it to the server, currently it sends your selection and then your seed
		GenerateRandom();
		SendMessage("MatchPrefixGenerate");
		return NextMode + "," + "0," + PlayerName + "," + RandomSeed + ",,,," + MatchPrefix;
	}
	
	public virtual void GameCenterInviteRequestWasReceived(string message) {
	}
	
	public static void GameCenterInviteRequestWasSentOrReceived(string Message) {
	}
	
	public virtual void GameCenterYouDisconnected() {
		if (AndroidStorefront() == AndroidStorefronts.Google) {
			// GameCenterYouDisconnectedRecently stays true for 4 seconds. During that time the
			// disconnect event from leaving the room is ignored by GameCenterPlayerDisconnected.
			GameCenterYouDisconnectedRecently = true;
			StartCoroutine(GameCenterYouDisconnectedDelay());
			GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
		}
	}
	
	//This if gets executed probably whenever YOU leave a room, inaccurate OR more reliable
	public virtual void GameCenterPlayerDisconnected(string message) {
		// The cast to object matters: a bare literal 0 would convert to SendMessageOptions and
		// select the wrong SendMessage overload.
		if (!GameCenterYouDisconnectedRecently && GameMode != 0 && !IsSim && !IsSinglePlayer) {
			SendMessage("LoadGame",(object)0);
			Popup(Loc.L("OpponentDisconnected"),Loc.L("SoreLoser"));
		}
	}
	
	public virtual void AsyncOpponentDisconnected() {
		// Simulated counterpart of GameCenterPlayerDisconnected; it applies only to non-zero modes
		// with IsSim set.
		if (GameMode != 0 && IsSim) {
			Menu.SendMessage("LoadGame",(object)0);
			Menu.Popup(Loc.L("OpponentDisconnected"),Loc.L("SoreLoser"));	
		}
	}	
	
	
	public virtual IEnumerator GameCenterYouDisconnectedDelay() {
		yield return new WaitForSeconds(4);
		GameCenterYouDisconnectedRecently = false;
	}
	
	//===========================================
	//Open an Invite Friend/Invite RAndom or Invite Auto-Match dialog
	public virtual void GameCenterInviteFriend(int Mode) {
		// The listener is created once and linked back to this Menus instance, so room callbacks
		// can reach it. The room flags are then reset before the Google Game Services panel is
		// shown.
		NextMode = Mode;
		if (GameCenterAuthenticated()) {
			GameServicesTargetMode = Mode;
			if (GameServicesMultiplayerListener == null) GameServicesMultiplayerListener = new RTMListener();
			if (GameServicesMultiplayerListener.MenusInstance == null) GameServicesMultiplayerListener.MenusInstance = this;
			GameServicesActiveRoom = false;
			TheFound = false;
			Menu.Sho("GoogleGameServices");
		}
	}
	
	public static void GameCenterSend(string ObjectName, string FunctionName, string Data, bool Important) {
		// Messages are sent only in real multiplayer, or in mode 0, and only when on the Google
		// storefront and in a room.
		if ((!IsSim && !IsSinglePlayer) || GameMode == 0) {
			//In these instances, it doesn't matter what approach you use since there is one listener attached because there is only one opponent!
			if (AndroidStorefront() == AndroidStorefronts.Google && GameServicesInRoom)  Menu.GameServicesMultiplayerListener.GameServicesSendMessage(ObjectName, FunctionName, Data, Important);
		}
	}
	
	public virtual void GameCenterReceiveMessage(string TheString) {
		//Format (String): objectName, functionName, data separated by ~~_~~_~~
		var Structure = Regex.Split(TheString,"~~_~~_~~");
		Menu.SendMessage(Structure[1],Structure[2],SendMessageOptions.DontRequireReceiver);
	}

	
	//============================================Google Play Game Services (now Google Game Services)
	public virtual IEnumerator WaitOpp() {
		yield return null;
		LoadingExit("WAITING FOR RESPONSE");
		LoadingMatchText.text = string.Empty;
		while (LoadingMenu.activeInHierarchy) yield return null;
		yield return null;
		if (!TheFound) {
			GameServicesActiveRoom = false;
			TheFound = false;
			GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
		}
	}


	public virtual IEnumerator GoogleGameServicesWasPressed(string Name) {
		GameServicesActiveRoom = false;
		TheFound = false;
		if (Name == "GoogleGameServicesArrow") {
			GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
			Menu.Hid("GoogleGameServices");
		}
		else
		if (Name == "GoogleGameServicesSendInvite") {
			if (GameCenterAuthenticated()) {
				StartCoroutine(AdHold());
				// Leaving any current room and waiting two frames comes before opening the
				// invitation screen, which asks for exactly one opponent and variant 0.
				GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();//Don't accept invite, don't leave past room
				yield return null;
				yield return null;
				GooglePlayGames.PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(1, 1, 0, GameServicesMultiplayerListener);
			}
		}
		else
		if (Name == "GoogleGameServicesViewInvites") {
			if (GameCenterAuthenticated()) {
				StartCoroutine(AdHold());
				GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();//Don't accept invite, don't leave past room
				yield return null;
				yield return null;
				// Opens the invitation inbox with the same listener, so an accepted invite flows
				// through the same callbacks.
				GooglePlayGames.PlayGamesPlatform.Instance.RealTime.AcceptFromInbox(GameServicesMultiplayerListener);				
			}
		}
	}
}
