/*
 * Drives the boot and loading scenes through the shared Scenes base. Begin resets the world and
 * the static flags, writes an optional save and captures the console. The player loop is then
 * advanced by seconds to check which level gets loaded, which options are written or read, and how
 * long loading lingers while a cloud write is flagged.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests : Scenes
{
	[Theory]
	[InlineData(null, "intro2", false)]
	[InlineData("OptionDifficultyLevel=1", "main", false)]
	[InlineData("OptionDifficultyLevel=1\nep0complete=1", "main2", true)]
	public void BootGoesOnToTheLevelTheSaveNames(string save, string level, bool worldOfTools)
	{
		Begin("boot", save);
		// Boot must still be loaded after 3 seconds and must have moved on by 5.
		PlayerLoop.Play(3);
		Assert.Equal("boot", Application.loadedLevelName);
		PlayerLoop.Play(2);
		Assert.Equal(level, Application.loadedLevelName);
		Assert.Equal(720, Screen.height);
		Assert.Equal(worldOfTools, Log.Contains("Achievement A100_WorldOfTools: 100%"));
	}

	[Fact]
	public void OptionsAreSavedAsOneOnFirstLaunchAndLoadedLater()
	{
		Begin("boot");
		PlayerLoop.Play(5);
		// With no save file, the defaults are written as 1, one per line, in this order.
		Assert.Equal(new[] { "OptionSFX=1", "OptionBGM=1", "OptionAccelerometerControl=1", "OptionSensitivity=1" }, File.ReadAllLines(SavePath));

		// A partial save: read values reach SaveData, ControlType still comes out as 1, and the
		// read 0.5 is not written over by a default.
		Begin("boot", "OptionSFX=0.5\nOptionSensitivity=2");
		PlayerLoop.Play(5);
		Assert.Equal(0.5f, SaveData.SoundPower);
		Assert.Equal(2f, SaveData.AccelerometerSensitivity);
		Assert.Equal(1, SaveData.ControlType);
		Assert.Contains("OptionSFX=0.5", File.ReadAllLines(SavePath));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void LoadingWaitsOneSecondOnlyForACloudWrite(bool writingToCloud)
	{
		Begin("loading");
		MainManager.nextStage = "main";
		SocialGameService.writingToCloud = writingToCloud;
		// At 0.5 seconds only a pending cloud write holds loading back, and by 1.5 seconds main is
		// loaded and the flag is cleared.
		PlayerLoop.Play(0.5f);
		Assert.Equal(writingToCloud ? "loading" : "main", Application.loadedLevelName);
		PlayerLoop.Play(1);
		Assert.Equal("main", Application.loadedLevelName);
		Assert.False(SocialGameService.writingToCloud);
	}
}
