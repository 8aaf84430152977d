/*
 * Tests friend codes and matchmaking against the local server. World.Report plays and uploads a
 * match under a code and mode, and FindMatch later serves a reported match back as a simulated
 * opponent. The rematch tests check which stored match the simulated opponent plays next, and
 * whether it accepts or declines.
 */
using System.Net;
using System.Net.Http;
using Xunit;

public class ServerJobs
{
	[Fact]
	public void FriendIsAddedByCode() {
		World.Begin();
		World.Report("FRD001", 11, "a1");
		// A lower-case entry still adds the code that was reported in upper case.
		Assert.Equal(Loc.L("Added"), World.AddFriend("frd001"));
		Assert.Equal(1, Saver.GetInt("friends"));
	}

	[Fact]
	public void FriendCodeThatCannotBeAdded() {
		World.Begin();
		World.Report("FRD002", 11, "a1");
		// A five-character code gets the length warning, and the add right after succeeds.
		Assert.StartsWith(Loc.L("LengthWarning_1"), World.AddFriend("FRD02"));
		World.AddFriend("FRD002");
		Assert.Equal(Loc.L("AlreadyFriends"), World.AddFriend("FRD002"));
		Assert.Equal(Loc.L("NoCode"), World.AddFriend("ZZZ999"));
		// A proxy on localhost port 1 makes every request fail, giving TryLater. The next Begin
		// points the proxy back at the server.
		HttpClient.DefaultProxy = new WebProxy("http://localhost:1");
		Assert.Equal(Loc.L("TryLater"), World.AddFriend("FRD002"));
		// Only the one successful add counts.
		Assert.Equal(1, Saver.GetInt("friends"));
	}

	// The match you report is the one the next player finds
	[Fact]
	public void ReportedMatchIsPlayedAsSimulatedOpponent() {
		var Menu = World.Begin();
		Menu.PlayerName = "Ann Lee";
		// The same menu reports and then finds the match. The opponent comes back with action
		// a1b2, name Ann Lee and seed -4242, the reported 4242 negated.
		Menu.RandomSeed = 4242;
		World.Report("FND001", 1, "a1b2");
		Menu.StartCoroutine(Menu.FindMatch(1));
		Assert.Equal("Finding match", World.Text("LoadingText"));
		World.Until(() => Menu.FoundOpponent);
		Assert.True(Menus.IsSim);
		Assert.Equal("a1b2 -4242 Ann Lee", Menu.MatchActionOpp + " " + Menu.RandomSeed + " " + Menu.OpponentName);
		Assert.Equal("Blue", World.Game.MatchPrefixOpp[1]);
		Assert.False(World.Shown("Loading") || World.Shown("Main"));
	}

	[Fact]
	public void NoMatchIsReportedOrFound() {
		var Menu = World.Begin();
		// Mode 12 is reported once while IsSim is set and once with no actions. Neither leaves a
		// match that the search can find, so it ends in the MatchmakingFailed popup.
		Menus.IsSim = true;
		World.Report("NON001", 12, "a1");
		Menus.IsSim = false;
		World.Report("NON001", 12, string.Empty);
		Menu.StartCoroutine(Menu.FindMatch(12));
		World.Until(() => World.Shown("Popup"));
		Assert.Equal(Loc.L("MatchmakingFailed"), World.Text("PopupTitle"));
		Assert.False(World.Shown("Loading"));
		Menu.Hid("Popup");
		World.Report("NON002", 13, "a1");
		Menu.StartCoroutine(Menu.FindMatch(13));
		// Pressing EXIT right after starting the search stops it, even though mode 13 has a
		// reported match. Six game seconds later there is neither an opponent nor a popup.
		Menu.LoadingWasPressed("EXIT");
		World.Run(6);
		Assert.False(Menu.FoundOpponent || World.Shown("Popup"));
	}

	[Fact]
	public void SimulatedOpponentPlaysAgain() {
		var Menu = World.Begin();
		// Three matches under one code and mode. The two rematches that follow play them in report
		// order: first, then second.
		foreach (var Actions in new[] { "first", "second", "third" }) World.Report("REM001", 21, Actions);
		World.FindMatch(21);
		Menu.Sho("GameOver");
		// Fixing the random seed makes the simulated opponent's rematch reply repeatable.
		UnityEngine.Random.InitState(1);
		Menu.StartCoroutine(Menu.RematchProcessBegan());
		Menu.RematchWasPressed("GameOverRematch");
		World.Until(() => Menu.IsRematch);
		Assert.Equal(Loc.L("GO_PlayAgain"), World.Text("GameOverSpeech"));
		Assert.Equal("first", Menu.MatchActionOpp);
		Assert.False(World.Shown("GameOver"));
		// Stopping coroutines, reinitialising and clearing IsRematch lets the second rematch start
		// clean. NewUI switches the checks to the GameOverSpeech text and the button's
		// interactable flag.
		Menu.StopAllCoroutines();
		Menu.NewUI = Program.NewUI;
		Menu.InitializeRematch();
		Menu.IsRematch = false;
		Menu.StartCoroutine(Menu.RematchProcessBegan());
		Menu.RematchWasPressed("GameOverRematch");
		World.Until(() => Menu.IsRematch);
		Assert.Equal(Loc.L("GO_PlayAgain"), Menu.GameOverSpeech.text);
		Assert.False(Menu.GameOverRematch.interactable);
		Assert.Equal("second", Menu.MatchActionOpp);
	}

	[Fact]
	public void SimulatedOpponentTurnsRematchDown() {
		var Menu = World.Begin();
		World.Report("REM003", 23, "first");
		World.Report("REM003", 23, "second");
		World.Report("REM002", 22, "only");
		World.FindMatch(22);
		Menu.Sho("GameOver");
		UnityEngine.Random.InitState(1);
		Menu.StartCoroutine(Menu.RematchProcessBegan());
		// With seed 1 on mode 22, the reply is a refusal (-1). The speech says GO_GiveUp and the
		// rematch button is dimmed to red 0.25.
		World.Until(() => Menu.RematchResponse == -1);
		Assert.Equal(Loc.L("GO_GiveUp"), World.Text("GameOverSpeech"));
		Assert.Equal(0.25f, Menu.Get("GameOverRematch").guiTexture.color.r);
		World.FindMatch(23);
		// Seed 2 on mode 23 is refused even though the player pressed rematch, yet the opponent's
		// actions have already moved on to the second match.
		UnityEngine.Random.InitState(2);
		Menu.StartCoroutine(Menu.RematchProcessBegan());
		Menu.RematchWasPressed("GameOverRematch");
		World.Until(() => Menu.RematchResponse == -1);
		Assert.Equal("second", Menu.MatchActionOpp);
		// Quitting after a refusal hides the game-over screen.
		Menu.RematchWasPressed("GameOverQuit");
		Assert.False(World.Shown("GameOver"));
	}
}
