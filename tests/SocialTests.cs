/*
 * Calls the static SocialGameService API over the intro2 scene and reads the outcomes from its
 * static flags, the captured console log and the save file. The tests cover sign-in, the licence
 * check, achievements, leaderboard scores and cloud saves. A cloud save needs LogIn first, and
 * loads are followed by timed frames because the level restarts afterwards.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SocialTests : Scenes
{
	[Fact]
	public void LogInConnectsTheLocalPlayerAndLetsTheBootGoOn()
	{
		Begin("intro2");
		// notConnected is set first, so the test shows LogIn clearing it.
		SocialGameService.notConnected = true;
		SocialGameService.LogIn();
		Assert.False(SocialGameService.notConnected);
		Assert.True(SocialGameService.bLoginComplete);
	}

	[Fact]
	public void TheLicenceCheckRefuses()
	{
		Begin("intro2");
		// CheckAppLicense must turn forPaid off even when it was on.
		SocialGameService.forPaid = true;
		SocialGameService.CheckAppLicense();
		Assert.False(SocialGameService.forPaid);
	}

	[Theory]
	[InlineData(0, true)]
	[InlineData(2, false)]
	public void AchievementsUnlockOnlyOutsideTheTutorial(int tutorialLevel, bool unlocked)
	{
		Begin("intro2");
		// Tutorial level 0 unlocks the achievement and level 2 does not, while ResetAchievement
		// leaves the logged list empty.
		TutorialManager.showTutorialLevel = tutorialLevel;
		SocialGameService.UnlockAchievement(SocialGameService.AchievementIDs.A402_Cakewalk);
		SocialGameService.ShowAchievementUI();
		Assert.Equal(unlocked, Log.Contains("Achievements: A402_Cakewalk 100%"));
		SocialGameService.ResetAchievement();
		SocialGameService.ShowAchievementUI();
		Assert.EndsWith("Achievements:\n", Log);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void AScoreIsPostedOnlyWhenSignedIn(bool signedIn)
	{
		Begin("intro2");
		if (signedIn) SocialGameService.LogIn();
		// The lower 800 must not replace the best of 1200. Without LogIn, the submission logs
		// failure code 4.
		SocialGameService.PostScore(1200);
		SocialGameService.PostScore(800);
		SocialGameService.ShowLeaderboardUI();
		if (signedIn) Assert.Contains("new player high score: 1200\nScore submitted, new player high score: 1200\nLeaderboard L1_TotalScore: best 1200", Log);
		else Assert.Contains("Score submission failed: 4 / not signed in", Log);
	}

	/// <summary>Signs in on a level with this save, and saves it to the cloud.</summary>
	void SaveToCloud(string save)
	{
		// Begin wipes the save folder and flags, so the save is written before signing in and
		// saving.
		Begin("intro2", save);
		SocialGameService.LogIn();
		SocialGameService.SaveToCloud();
	}

	[Fact]
	public void ASaveToTheCloudEndsWhenItsDialogCloses()
	{
		SaveToCloud("OptionSFX=1");
		// writingToCloud stays true until the frame after the "Complete" dialog.
		Assert.True(SocialGameService.writingToCloud);
		Assert.Contains("Dialog \"Complete\": Games Saved", Log);
		PlayerLoop.Frame();
		Assert.False(SocialGameService.writingToCloud);
	}

	[Theory]
	[InlineData("ep0complete=1", "main2")]
	[InlineData("OptionSFX=1", "main")]
	[InlineData(null, null)]
	public void ALoadFromTheCloudRestoresTheSaveAndRestarts(string saved, string level)
	{
		// The null case has no cloud snapshot at all, only a local save.
		if (saved != null) SaveToCloud(saved);
		else Begin("intro2", "OptionSFX=0.5");
		PlayerLoop.Frame();
		// The local file is overwritten so that any restore from the cloud becomes visible.
		File.WriteAllText(SavePath, "OptionSFX=0.5");
		SocialGameService.LoadFromCloud();
		PlayerLoop.Frame();
		// The flag is set only when a snapshot was found.
		Assert.Equal(saved != null, SocialGameService.writingToCloud);
		// intro2 is still loaded at 0.5 seconds. By 1.5 seconds the restored save picks the level:
		// ep0complete gives main2 and anything else gives main. A failed load stays on intro2 and
		// leaves the file untouched.
		PlayerLoop.Play(0.5f);
		Assert.Equal("intro2", Application.loadedLevelName);
		PlayerLoop.Play(1);
		Assert.Equal(level ?? "intro2", Application.loadedLevelName);
		Assert.Equal(saved ?? "OptionSFX=0.5", File.ReadAllText(SavePath));
		if (saved == null) Assert.Contains("Dialog \"Failed\": Can't find Available Game Saves", Log);
	}

	[Fact]
	public void ALoadFromTheCloudThatGetsNoSnapshotKeepsTheSave()
	{
		Begin("intro2", "OptionSFX=0.5");
		// Only a snapshot under another name exists, so the load gets none and reports the load
		// failure.
		GooglePlaySavedGamesManager.Instance.CreateNewSnapshot("OTHER", "", null, new byte[0], 0);
		SocialGameService.LoadFromCloud();
		PlayerLoop.Play(1.5f);
		Assert.Contains("Dialog \"Failed\": Available Game Saves Load failed", Log);
		Assert.Equal("intro2", Application.loadedLevelName);
		Assert.Equal("OptionSFX=0.5", File.ReadAllText(SavePath));
		Assert.False(SocialGameService.writingToCloud);
	}

	[Theory]
	[InlineData(false, "second")]
	[InlineData(true, "first")]
	public void ASaveConflictKeepsTheLaterSnapshotOrTheKeptOneOnEqualTimes(bool sameFrame, string kept)
	{
		SaveToCloud("first");
		// Saving a frame later makes the second snapshot newer, so "second" wins. In the same
		// frame the times are equal, and the kept "first" stays.
		if (!sameFrame) PlayerLoop.Frame();
		File.WriteAllText(SavePath, "second");
		SocialGameService.SaveToCloud();
		Assert.Contains("Conflict Detected", Log);
		PlayerLoop.Frame();
		SocialGameService.LoadFromCloud();
		PlayerLoop.Frame();
		Assert.Equal(kept, File.ReadAllText(SavePath));
	}
}
