/*
 * Shared harness for the tests. The static constructor runs once: it takes a free loopback port,
 * starts the Python server script on it, and waits until the server accepts connections. Begin
 * resets the static menu state, routes HttpClient through that server as proxy, and rebuilds the
 * program. The helpers then move game time forward frame by frame and chain the menu calls that
 * several tests repeat.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The engine stand-in is one world: each test builds the scene anew, with the game server's stand-in behind the proxy.
public static class World
{
	static readonly int Port;
	public static Menus Menu { get { return Menus.Menu; } }
	public static Game Game { get { return Menu.GetComponent(typeof(Game)) as Game; } }

	static World() {
		// Binding port 0 lets the system pick a free port. It is read and released, and the server
		// binds it next.
		var Free = new TcpListener(IPAddress.Loopback, 0);
		Free.Start();
		Port = ((IPEndPoint)Free.LocalEndpoint).Port;
		Free.Stop();
		var Server = Process.Start("python3", Path.Combine(AppContext.BaseDirectory, "../../../../stubs/server.py") + " " + Port);
		AppDomain.CurrentDomain.ProcessExit += (Sender, Args) => Server.Kill();
		// The loop makes up to 100 connection attempts, 100 ms apart, and breaks on the first that
		// succeeds.
		for (var Tries = 0; Tries < 100; Tries++) {
			try { new TcpClient("localhost", Port).Dispose(); break; }
			catch (SocketException) { Thread.Sleep(100); }
		}
	}

	public static Menus Begin() {
		// Menu is static and survives between tests, so coroutines left running by the previous
		// test are stopped first.
		if (Menu != null) { Menu.StopAllCoroutines(); Game.StopAllCoroutines(); }
		Menus.Tunes["TimeBetweenPrizes"] = 14400;
		Menus.IsSim = Menus.GameServicesAuthenticated = Menus.GameServicesInRoom = false;
		Menus.GameMode = 0;
		Menus.MatchAction = string.Empty;
		HttpClient.DefaultProxy = new WebProxy("http://localhost:" + Port);
		// A GUID gives each call its own new folder under the temp path.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "GameTests", Guid.NewGuid().ToString());
		Time.timeScale = 10;
		Program.Build();
		Run(0);
		Run(0);
		return Menu;
	}

	public static void Run(float GameSeconds) {
		// The do-while always runs at least one frame, so Run(0) advances exactly one frame.
		var End = Time.time + GameSeconds;
		do { Thread.Sleep(1); MonoBehaviour.RunFrame(); } while (Time.time < End);
	}

	public static void Until(Func<bool> Done) {
		var End = Time.time + 60;
		while (!Done() && Time.time < End) Run(0);
		// The final assertion turns a 60 game-second timeout into a test failure.
		Assert.True(Done());
	}

	public static string Text(string Name) { return Menu.Get(Name).guiText.text; }
	public static bool Shown(string Name) { return Menu.Get(Name).activeSelf; }

	public static string Output(Action Act) {
		var Before = Console.Out;
		var Written = new StringWriter();
		Console.SetOut(Written);
		// The console is restored in finally even when Act throws.
		try { Act(); } finally { Console.SetOut(Before); }
		return Written.ToString();
	}

	public static void Report(string Code, int Mode, string Actions) {
		Menus.HandleUnlocks(new[] { "1", Code, "s3cret", "14400" });
		Game.BeginGame(Mode);
		// This fixed prefix is why found opponents show Blue at entry 1.
		Menu.MatchPrefix = "Red,,,Blue";
		Menus.AppendMatchAction(Actions);
		var Done = false;
		// Then marks Done only once the report coroutine has run to its end.
		Menu.StartCoroutine(Then(Menu.ReportYourSimData(), () => Done = true));
		Until(() => Done);
		Menu.StartCoroutine(Menu.LoadGame(0));
		// Waiting for mode 0 returns the menu to the main state before the next report or step.
		Until(() => Menus.GameMode == 0);
	}

	/// <summary>
	/// Each yielded value is passed on, so waits inside Steps still take effect. After runs only
	/// when Steps finishes without throwing.
	/// </summary>
	static IEnumerator Then(IEnumerator Steps, Action After) {
		while (Steps.MoveNext()) yield return Steps.Current;
		After();
	}

	public static void FindMatch(int Mode) {
		// Clearing the flag first stops the wait from passing at once on an earlier match.
		Menu.FoundOpponent = false;
		Menu.StartCoroutine(Menu.FindMatch(Mode));
		Until(() => Menu.FoundOpponent);
	}

	public static void PlayFriend(string Button) {
		Menu.GameCenterInviteFriend(1);
		Menu.StartCoroutine(Menu.GoogleGameServicesWasPressed(Button));
		Until(() => Menu.FoundOpponent);
	}

	public static string AddFriend(string Code) {
		Menu.FriendsWasPressed("FriendCodeBox");
		// The keyboard's text and done flag are set as if the player typed Code. One frame lets
		// the box take it before FriendAdd is pressed.
		TouchScreenKeyboard.Active.text = Code;
		TouchScreenKeyboard.Active.done = true;
		Run(0);
		Menu.FriendsWasPressed("FriendAdd");
		Until(() => Shown("FriendAdd"));
		return Text("FriendEnterBoxBody");
	}
}
