/*
 * Checks scene behaviour outside the boot flow: the credits roll and its exit, the settings object
 * sharing its scene list, the title camera's sort mode, and a component that rewrites Rigidbody
 * constraints each frame.
 */
using UnityEngine;
using Xunit;

public class SceneScriptTests : Scenes
{
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheCreditsRollEndsAtTheEndOrOnEscape(bool escape)
	{
		Begin("credits");
		TitleManager.CreditOn = true;
		// The Exit button stays hidden while the credits are not touched.
		PlayerLoop.Play(1);
		Assert.False(Find("Exit").activeSelf);
		if (escape) PlayerLoop.Press(KeyCode.Escape);
		else PlayerLoop.Play(2.9f);
		PlayerLoop.Frame();
		Assert.Equal(escape, Find("Credits") == null);
		PlayerLoop.Play(0.2f);
		Assert.Null(Find("Credits"));
		// Ending either way must also clear the static CreditOn flag.
		Assert.False(TitleManager.CreditOn);
	}

	[Fact]
	public void TheCreditsSpeedUpWhileTouchedAndDropBackOnRelease()
	{
		Begin("credits");
		PlayerLoop.Play(1);
		float y = Find("Credits").transform.localPosition.y;
		// Touching shows Exit and makes Credits rise 430 to 470 units in a second, compared with
		// 240 to 270 once released.
		PlayerLoop.touching = true;
		PlayerLoop.Play(1);
		Assert.True(Find("Exit").activeSelf);
		Assert.InRange(Find("Credits").transform.localPosition.y - y, 430, 470);
		y = Find("Credits").transform.localPosition.y;
		PlayerLoop.touching = false;
		PlayerLoop.Play(1);
		Assert.InRange(Find("Credits").transform.localPosition.y - y, 240, 270);
	}

	[Fact]
	public void SceneSettingsShareTheScenesAndSetTheLanguage()
	{
		Begin("boot");
		PlayerLoop.Frame();
		// Assert.Same requires the component's scenes and SceneManager.level to be the same array
		// instance, not equal copies.
		Assert.Same(Find<SceneManager>("SceneManager").scenes, SceneManager.level);
		Assert.Equal("English", Localization.language);
	}

	[Fact]
	public void TheTitleCameraSortsOrthographically()
	{
		Begin("main");
		PlayerLoop.Frame();
		Assert.Equal(TransparencySortMode.Orthographic, Find<Camera>("Camera").transparencySortMode);
	}

	[Fact]
	public void ConstraintsAreReplacedEveryUpdateAndNeedARigidbody()
	{
		Begin("main");
		// An extra object carries the component without any Rigidbody, and the frame has to run
		// with it in the scene.
		new GameObject("Bare").AddComponent<OverrideRigidBodyConstraints>();
		PlayerLoop.Frame();
		// A constraint set by hand is replaced on the next frame by freezing position Z and
		// rotation X and Y.
		Find<Rigidbody>("Body").constraints = RigidbodyConstraints.FreezePositionX;
		PlayerLoop.Frame();
		Assert.Equal(RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY, Find<Rigidbody>("Body").constraints);
	}
}
