/*
 * xUnit checks that drive Menus after World.Begin and read the results from Saver, visible texts
 * and printed output. They cover server unlock replies, the prize countdown, the friend-code mail
 * and number trimming.
 */
using System;
using Xunit;

public class DeviceJobs
{
	[Fact]
	public void UnlockDataIsSavedAndShown() {
		var Menu = World.Begin();
		// Feeds four comma-split replies in order; the asserts fix the saved keys, the interval
		// and the store texts they must leave behind.
		foreach (var Data in new[] { "2,ABC123,s3cret,7,3600", "6,50", "7,5", "8,1" }) Menus.HandleUnlocks(Data.Split(','));
		Assert.Equal("ABC123 s3cret 54 7 3600", string.Join(" ", Saver.Get("code"), Saver.Get("Secret"), Saver.GetInt("Popularity"),
			Saver.GetInt("NumberOfFriendsWhoEnteredYourCode"), Saver.Get("TimeBetweenPrizes")));
		Assert.Equal(3600, Menu.TimeBetweenPrizes);
		Assert.Equal("50 5", World.Text("StoreCurrency") + " " + World.Text("StoreGems"));
		Assert.Equal(1, Saver.GetInt("MadePurchase"));
	}

	[Fact]
	public void UnlockDataThatIsShortOrMalformedChangesNothing() {
		World.Begin();
		// A three-field reply prints the warning, and the later bad replies must leave code and
		// Currency unchanged.
		Assert.Contains("Expecting tune variables", World.Output(() => Menus.HandleUnlocks("1,ABC123,s3cret".Split(','))));
		foreach (var Data in new[] { "x,XYZ789,s", "1,XYZ78,s", "6" }) Menus.HandleUnlocks(Data.Split(','));
		Assert.Equal("ABC123", Saver.Get("code"));
		Assert.Equal(0, Saver.GetInt("Currency"));
	}

	[Fact]
	public void PrizeCountsDownThenCanBeClaimed() {
		var Menu = World.Begin();
		// Ten seconds after LastPrize, with the default four-hour interval, about 3:59:50 remains,
		// shown at alpha 0.5.
		Saver.Set("LastPrize", DateTime.Now.AddSeconds(-10).ToString());
		World.Run(1.5f);
		Assert.Matches(@"^3:59:[45]\d$", World.Text("StorePrizeText"));
		Assert.Equal(0.5f, Menu.StorePrizeText.material.color.a);
		// Four fields set the interval to 3600 s, leaving about 59:50. A LastPrize two hours back
		// then shows CLAIM at alpha 1.
		Menus.HandleUnlocks("1,ABC123,s3cret,3600".Split(','));
		World.Run(1.5f);
		Assert.Matches(@"^59:[45]\d$", World.Text("StorePrizeText"));
		Saver.Set("LastPrize", DateTime.Now.AddHours(-2).ToString());
		World.Run(1.5f);
		Assert.Equal("CLAIM", World.Text("StorePrizeText"));
		Assert.Equal(1f, Menu.StorePrizeText.material.color.a);
	}

	[Fact]
	public void SharingTheCodeOpensOneMail() {
		var Menu = World.Begin();
		Saver.Set("code", "ABC123");
		// Output captures printed text; OpenURL prints the mailto address, which is unescaped here
		// before the comparison.
		var Mail = Uri.UnescapeDataString(World.Output(() => Menu.FriendsWasPressed("FriendEmailCode")));
		Assert.StartsWith("OpenURL mailto:?subject=" + Loc.L("FriendSubject") + "&body=" + Loc.L("FriendBody_1") + " " + App.Name + ": ABC123\n\n" + Loc.L("FriendLast"), Mail);
		Assert.Contains("details?id=" + App.BundleID + "\nhttps://www.amazon.com/gp/mas/dl/android?p=" + App.BundleID, Mail);
		// Once Menu.NewUI is set, the same press prints nothing.
		Menu.NewUI = Program.NewUI;
		Assert.Equal(string.Empty, World.Output(() => Menu.FriendsWasPressed("FriendEmailCode")));
	}

	[Fact]
	public void NumbersAreTrimmedForTheMatchScreens() {
		var Menu = World.Begin();
		// 2.96 gives "3" and 0.35 gives ".4": a trailing .0 is dropped, and MultiplayerTrimValue
		// also drops a leading zero.
		Assert.Equal("3.1 3", Menus.RoundToTenths(3.14f) + " " + Menus.RoundToTenths(2.96f));
		Assert.Equal("1.4 .4 1.4 1", Menu.MultiplayerTrimValue(1.35f, 1) + " " + Menu.MultiplayerTrimValue(0.35f, 1) + " " + Menu.MultiplayerTrimValue(1.4f, 1) + " " + Menu.MultiplayerTrimValue(1f, 1));
	}
}
