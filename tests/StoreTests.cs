/*
 * Opens the store scene additively over the title (main) or a level (intro2), with products owned
 * in advance through UM_InAppPurchaseManager.Client. It then checks prices, greyed buttons,
 * purchase and restore flows, and the way out. Purchased counts a button as bought only when its
 * sprite alpha is 0.1, its Price label reads PURCHASED and its UIButton is disabled, all three at
 * once.
 */
using UnityEngine;
using Xunit;

public class StoreTests : Scenes
{
	/// <summary>
	/// The order matters: the expected price array lines up with it index by index.
	/// </summary>
	static readonly string[] buttons = { "NoAds", "Ep2", "Ep3", "Full" };

	/// <summary>Opens the store over a title scene (main) or a level (intro2), with these products owned.</summary>
	void OpenStore(bool fromTitle, params string[] owned)
	{
		Begin(fromTitle ? "main" : "intro2", "OptionDifficultyLevel=1");
		// nextStage is set to the scene the store is opened over.
		MainManager.nextStage = fromTitle ? "main" : "intro2";
		foreach (string id in owned) UM_InAppPurchaseManager.Client.OwnForTest(id);
		// Ownership is seeded and a frame is run before the store loads, so the store sees the
		// products as owned when it starts.
		PlayerLoop.Frame();
		Application.LoadLevelAdditive("store");
		PlayerLoop.Frame();
	}

	static string Price(string button) { return Find(button).transform.FindChild("Price").GetComponent<UILabel>().text; }

	static bool Purchased(string button)
	{
		return Find<UISprite>(button).alpha == 0.1f && Price(button) == "PURCHASED" && !Find<UIButton>(button).enabled;
	}

	[Fact]
	public void FromTheTitleTheExitShowsAndEachButtonItsPrice()
	{
		OpenStore(true);
		Assert.True(Find("Exit").activeSelf);
		Assert.Equal(new[] { "$1.99", "$2.99", "$2.99", "$4.99" }, System.Array.ConvertAll(buttons, Price));
		Assert.DoesNotContain(buttons, Purchased);
	}

	[Theory]
	[InlineData("get_fullver", "NoAds Ep2 Ep3 Full")]
	[InlineData("no_ads", "NoAds Full")]
	[InlineData("unlock_ep3", "Ep3 Full")]
	public void OwnedProductsAreGreyedOut(string owned, string greyed)
	{
		OpenStore(true, owned);
		foreach (string button in buttons) Assert.Equal(greyed.Contains(button), Purchased(button));
	}

	[Theory]
	[InlineData(false, true)]
	[InlineData(true, true)]
	[InlineData(true, false)]
	public void APurchaseRefreshesTheTitleStoreOrLeavesTheGameStoreOnlyWhenApproved(bool approved, bool fromTitle)
	{
		OpenStore(fromTitle);
		if (approved) UM_InAppPurchaseManager.Client.ApprovePurchasesForTest();
		Program.Click("Full");
		// Clicking hides Buttons and Exit and shows Loading at once.
		Assert.False(Find("Buttons").activeSelf || Find("Exit").activeSelf);
		Assert.True(Find("Loading").activeSelf);
		PlayerLoop.Play(0.5f);
		Assert.Contains(approved ? "Product get_fullver purchase Success" : "Product get_fullver purchase Failed", Log);
		// Half a second later, an approved title purchase greys Full, and an approved in-game one
		// brings up a Spinner. In every other case Buttons and Exit come back, and Loading always
		// closes.
		Assert.Equal(approved && fromTitle, Purchased("Full"));
		Assert.Equal(approved && !fromTitle, Find("Spinner") != null);
		Assert.Equal(!approved || fromTitle, Find("Buttons").activeSelf && Find("Exit").activeSelf);
		Assert.False(Find("Loading").activeSelf);
	}

	[Fact]
	public void RestoreRefreshesTheButtons()
	{
		OpenStore(true);
		// The product is owned only after the store opened, so only Restore can grey Ep2 and with
		// it Full.
		UM_InAppPurchaseManager.Client.OwnForTest("unlock_ep2");
		Program.Click("Restore");
		Assert.True(Find("Loading").activeSelf);
		PlayerLoop.Play(0.6f);
		Assert.True(Purchased("Ep2") && Purchased("Full"));
		Assert.True(Find("Buttons").activeSelf && Find("Exit").activeSelf);
	}

	[Theory]
	[InlineData("", "main")]
	[InlineData("ep0complete=1", "main2")]
	public void ExitFromTheTitleLoadsTheTitleTheSaveNames(string save, string title)
	{
		OpenStore(true);
		// An appended ep0complete=1 line turns the exit target into main2, while an empty line
		// leaves it main.
		System.IO.File.AppendAllText(SavePath, "\n" + save);
		PlayerLoop.Press(KeyCode.Escape);
		PlayerLoop.Frame();
		// nextStage is set in the frame after Escape, and the level loads within 0.2 seconds.
		Assert.Equal(title, MainManager.nextStage);
		PlayerLoop.Play(0.2f);
		Assert.Equal(title, Application.loadedLevelName);
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void InGameTheStoreOffersNoAdsAndTheFullVersionUnlessAnEpisodeIsOwned(bool episodeOwned)
	{
		// In game Ep2 and Ep3 are hidden and an ad is logged. With an episode owned, Full is
		// hidden and NoAds grows to 250 high at y 0. Otherwise NoAds is 200 high at y 100, with
		// Full at y -100.
		if (episodeOwned) OpenStore(false, "unlock_ep2");
		else OpenStore(false);
		Assert.Contains("Ad shown: ", Log);
		Assert.False(Find("Ep2").activeSelf || Find("Ep3").activeSelf);
		Assert.Equal(!episodeOwned, Find("Full").activeSelf);
		Assert.Equal(episodeOwned ? 250 : 200, Find<UISprite>("NoAds").height);
		Assert.Equal(episodeOwned ? 0 : 100, Find("NoAds").transform.localPosition.y);
		Assert.Equal("$1.99", Price("NoAds"));
		if (!episodeOwned) {
			Assert.Equal(-100, Find("Full").transform.localPosition.y);
			Assert.Equal("$4.99", Price("Full"));
		}
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void InGameTheExitShowsAfterTheCountdownOrAtOnceOnAnAdSuccess(bool adSucceeds)
	{
		OpenStore(false);
		// After 1.6 seconds the countdown reads 2, and Escape neither shows Exit nor starts a
		// Spinner.
		PlayerLoop.Play(1.6f);
		Assert.Equal("2", Find<UILabel>("Countdown").text);
		PlayerLoop.Press(KeyCode.Escape);
		PlayerLoop.Frame();
		Assert.False(Find("Exit").activeSelf);
		Assert.Null(Find("Spinner"));
		// Either a successful ad or two more seconds (3.6 in total) reveals Exit and hides the
		// countdown.
		if (adSucceeds) AdMediationManager.Instance.adSucceeded = true;
		else PlayerLoop.Play(2);
		PlayerLoop.Frame();
		Assert.True(Find("Exit").activeSelf);
		Assert.False(Find("Countdown").activeSelf);
		// Escape then returns to intro2 within 0.2 seconds and removes the Store object.
		PlayerLoop.Press(KeyCode.Escape);
		PlayerLoop.Play(0.2f);
		Assert.Equal("intro2", Application.loadedLevelName);
		Assert.Null(Find("Store"));
	}
}
