/*
 * Tests that drive the menu through store sign-in, real-time friend invites, focus changes and
 * opponent disconnects. Each test starts from a fresh scene built by World.Begin, starts menu
 * coroutines directly, and moves game time forward with World.Run or World.Until before checking
 * shown objects and texts.
 */
using Xunit;

public class GameServices
{
	[Fact]
	public void SignsInToTheStoresGameServices() {
		var Menu = World.Begin();
		// With the default Google storefront set up by Begin, both sign-in and real-time
		// multiplayer already report true.
		Assert.True(Menus.GameCenterAuthenticated() && Menus.RealtimeMultiplayer());
		// The storefront is static and outlives the test, so the finally block restores Google
		// even when an assertion throws.
		App.Storefront = Menus.AndroidStorefronts.Amazon;
		try {
			Assert.False(Menus.GameCenterAuthenticated());
			// InitializeGameCenter is a coroutine, so it only makes progress while World.Run
			// advances frames.
			Menu.StartCoroutine(Menus.InitializeGameCenter(0));
			World.Run(0.5f);
			Assert.True(Menus.GameCenterAuthenticated());
			Assert.False(Menus.RealtimeMultiplayer());
		}
		finally { App.Storefront = Menus.AndroidStorefronts.Google; }
	}

	[Fact]
	public void FriendIsPlayedInRealTime() {
		var Menu = World.Begin();
		Saver.Set("Selection", "Red,,,Blue");
		Menu.GameCenterInviteFriend(1);
		Assert.True(World.Shown("GoogleGameServices"));
		Menu.StartCoroutine(Menu.GoogleGameServicesWasPressed("GoogleGameServicesSendInvite"));
		World.Run(0.5f);
		Assert.Equal("WAITING FOR RESPONSE", World.Text("LoadingText"));
		// World.Until fails the test if no opponent is found within 60 game seconds.
		World.Until(() => Menu.FoundOpponent);
		Assert.False(Menus.IsSim || World.Shown("Loading") || World.Shown("GoogleGameServices"));
		Assert.Equal(1, Menus.GameMode);
		Assert.Equal("Blue", World.Game.MatchPrefixOpp[1]);
		// Calling the listener directly acts as the friend leaving mid-match.
		Menu.GameServicesMultiplayerListener.OnPeersDisconnected(new[] { "Friend" });
		World.Run(0.5f);
		Assert.Equal(Loc.L("OpponentDisconnected"), World.Text("PopupTitle"));
		Assert.True(World.Shown("Main"));
	}

	[Fact]
	public void RealTimeInvitesThatStartNothing() {
		var Menu = World.Begin();
		// While services are unauthenticated, inviting a friend does not open the Game Services
		// panel.
		Menus.GameServicesAuthenticated = false;
		Menu.GameCenterInviteFriend(1);
		Assert.False(World.Shown("GoogleGameServices"));
		Menus.GameServicesAuthenticated = true;
		Menu.GameCenterInviteFriend(1);
		// The arrow button closes the panel without starting a match.
		Menu.StartCoroutine(Menu.GoogleGameServicesWasPressed("GoogleGameServicesArrow"));
		Assert.False(World.Shown("GoogleGameServices"));
		Menu.GameCenterInviteFriend(1);
		Menu.StartCoroutine(Menu.GoogleGameServicesWasPressed("GoogleGameServicesViewInvites"));
		World.Run(0.5f);
		// Exiting the loading screen cancels the invite, and four more game seconds still bring no
		// opponent and no room.
		Menu.LoadingWasPressed("EXIT");
		World.Run(4);
		Assert.False(Menu.FoundOpponent || Menus.GameServicesInRoom);
		// Viewing invites still reaches an opponent after the earlier cancel.
		World.PlayFriend("GoogleGameServicesViewInvites");
	}

	[Fact]
	public void LosingFocusMidMatchIsALoss() {
		var Menu = World.Begin();
		World.PlayFriend("GoogleGameServicesSendInvite");
		// Regaining focus during a friend match writes nothing to the console, while outside a
		// match it reports an ad.
		Assert.Equal(string.Empty, World.Output(() => Menu.OnApplicationFocus(true)));
		Menu.OnApplicationFocus(false);
		Assert.Equal(Loc.L("Disconnected"), World.Text("PopupTitle"));
		Assert.False(Menus.GameServicesInRoom);
		World.Run(0.5f);
		Assert.True(World.Shown("Main"));
		// After the game is marked ended, losing focus again shows the popup once more, and
		// exactly one loss is saved.
		Menu.FoundOpponent = Menu.GameEnded = true;
		Menu.Hid("Popup");
		Menu.OnApplicationFocus(false);
		Assert.True(World.Shown("Popup"));
		Assert.Equal(1, Saver.GetInt("totalLosses"));
	}

	[Fact]
	public void AdShowsAndSimulatedOpponentLeaves() {
		var Menu = World.Begin();
		Assert.Contains("An ad shows", World.Output(() => Menu.OnApplicationFocus(true)));
		// Outside a simulated match, this call shows no popup. Once IsSim is set and a game has
		// begun, it shows OpponentDisconnected and returns to Main.
		Menu.AsyncOpponentDisconnected();
		World.Run(0.5f);
		Assert.False(World.Shown("Popup"));
		Menus.IsSim = true;
		World.Game.BeginGame(1);
		Menu.AsyncOpponentDisconnected();
		World.Run(0.5f);
		Assert.Equal(Loc.L("OpponentDisconnected"), World.Text("PopupTitle"));
		Assert.True(World.Shown("Main"));
	}
}
