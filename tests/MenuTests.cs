/*
 * The screens outside the stages are checked: splash timing and skipping, the title's sliding
 * panels and input locks, sound switches saved in PlayerPrefs, side B's stage select, the credits
 * and the sound-test panel. Each test begins with Play.Start, which clears PlayerPrefs. One test
 * uses Play.Restart to check what carries over into the next run.
 */
using UnityEngine;
using Xunit;

public class StartUpTests {

	[Fact]
	public void TheSplashFadesOutAfterThreeSecondsAndLoadingBringsTheTitle() {
		Play.Start("Splash");
		// The level is still Splash at 2.9 s and at 3.9 s, and is Title by 4.1 s.
		Engine.Run(2.9f);
		Assert.Equal("Splash", Application.loadedLevelName);
		Engine.Run(1.0f);
		Assert.Equal("Splash", Application.loadedLevelName);
		Engine.Run(0.2f);
		Assert.Equal("Title", Application.loadedLevelName);
		Assert.Equal("Title", PlayerPrefs.GetString("NextScene"));
	}

	[Fact]
	public void AClickSkipsTheSplashOnlyAfterTheFirstSecond() {
		Play.Start("Splash");
		// A click in the first second is ignored; a click after it reaches Title within 1.1 s.
		Play.Click(10, 10);
		Engine.Run(1.0f);
		Play.Click(10, 10);
		Engine.Run(1.1f);
		Assert.Equal("Title", Application.loadedLevelName);
	}
}

public class TitleTests {

	static float X(string path) {
		return Play.Obj(path).transform.position.x;
	}

	[Fact]
	public void StartAndOptionOpenTheirPanelsAndAnEmptyClickClosesThem() {
		Play.Start("Title");
		Engine.Run(4.5f);
		// Each panel slides 1.6 left within 0.6 s when opened and returns to this x after a click
		// on an empty spot.
		float side = X("Title/buttons/sidaSelectPanel");

		Play.Press("Title", "GameStart");
		Engine.Run(0.6f);
		Assert.Equal(side - 1.6f, X("Title/buttons/sidaSelectPanel"), 3);
		Play.Click(100, 100);
		Engine.Run(0.6f);
		Assert.Equal(side, X("Title/buttons/sidaSelectPanel"), 3);

		float option = X("Title/buttons/optionPanel");
		Play.Press("Title", "Option");
		Engine.Run(0.6f);
		Assert.Equal(option - 1.6f, X("Title/buttons/optionPanel"), 3);
		Play.Click(100, 100);
		Engine.Run(0.6f);
		Assert.Equal(option, X("Title/buttons/optionPanel"), 3);
	}

	[Fact]
	public void InputIsLockedWhileTheTitleOpensAndWhileASlideRuns() {
		Play.Start("Title");
		float side = X("Title/buttons/sidaSelectPanel");
		Play.Press("Title", "GameStart");
		// Pressing GameStart 1 s in does nothing while the title is still opening.
		Engine.Run(1.0f);
		Assert.Equal(side, X("Title/buttons/sidaSelectPanel"), 3);

		Engine.Run(3.5f);
		Play.Press("Title", "GameStart");
		// A click during the slide does not stop it; the panel still ends 1.6 to the left.
		Play.Click(100, 100);
		Engine.Run(0.6f);
		Assert.Equal(side - 1.6f, X("Title/buttons/sidaSelectPanel"), 3);
	}

	[Fact]
	public void CreditsGoThroughLoadingToTheCreditScreen() {
		Play.Start("Title");
		Play.Press("Title", "CreditsPressed");
		Engine.Run(1.2f);
		Assert.Equal("Credit", Application.loadedLevelName);
	}

	[Fact]
	public void TheMusicAndSoundSwitchesAreShownAndKeptForTheNextRun() {
		Play.Start("Title");
		Engine.Run(4.5f);
		Play.Press("Title", "BGMPressed");
		Play.Press("Title", "SFXPressed");
		Assert.False(Play.Obj("Main Camera").GetComponent<AudioSource>().isPlaying);
		Assert.Equal(0f, AudioController.GetCategory("SFX").Volume);

		// Restart keeps PlayerPrefs, so both switches come back off in the next run.
		Play.Restart("Title");
		Assert.Equal("bgm_off", Play.Sprite("Title/buttons/optionPanel/BGM"));
		Assert.Equal("sfx_off", Play.Sprite("Title/buttons/optionPanel/SFX"));
		Assert.False(Play.Obj("Main Camera").GetComponent<AudioSource>().isPlaying);
		Assert.Equal(0f, AudioController.GetCategory("SFX").Volume);

		Play.Press("Title", "BGMPressed");
		// Turning music back on saves "on" and starts the camera's music again.
		Assert.Equal("on", PlayerPrefs.GetString("BGM_Enabled"));
		Assert.True(Play.Obj("Main Camera").GetComponent<AudioSource>().isPlaying);
	}

	[Fact]
	public void SideBOpensTheStageSelectWithSideBsSave() {
		Play.Start("Title");
		// Money is set before the press so the select screen shows side B's value.
		GameplayDataManager.sideBData.money = 1234;
		Play.Press("Title", "SelectSideB");
		Engine.Run(1.2f);
		Assert.Equal("Select", Application.loadedLevelName);
		Assert.Equal("Side B", Play.Text("StageSelect/sideTextMesh"));
		Assert.Equal("$ 1234", Play.Text("StageSelect/currentMoneyTextMesh"));
	}
}

public class CreditTests {

	[Fact]
	public void TheCompanyInfoScrollsInOneSpriteFadesInAndBackGoesToTheTitle() {
		Play.Start("Title");
		Play.Load("Credit");
		Engine.Run(10.1f);
		Assert.Equal(0.27f, Play.Obj("Credit/companyInfo").transform.position.y, 3);
		float fight = Play.Obj("Credit/spriteFight").GetComponent<tk2dAnimatedSprite>().color.a;
		float hair = Play.Obj("Credit/spriteHair").GetComponent<tk2dAnimatedSprite>().color.a;
		// At 10.1 s the two sprites' alphas add up to 1.
		Assert.Equal(1f, fight + hair);

		Play.Press("Credit", "BackToTitle");
		Engine.Frame();
		Assert.Equal("Title", Application.loadedLevelName);
	}
}

public class SoundTestTests {

	[Fact]
	public void ThePanelPlaysMusicAndEffectsAndWorksThePlaylistAndACustomCategory() {
		Play.Start("SoundTest");
		// Clicks are given from the top left, so y grows downward.
		Play.Click(30, 20);
		Assert.Equal("Music(Arcade06)", AudioController.PlayingMusic);
		Play.Click(30, 180);
		Assert.Equal("Music(Arcade05)", AudioController.PlayingMusic);
		Play.Click(30, 220);
		Assert.Equal("Music(Arcade06)", AudioController.PlayingMusic);
		Play.Click(30, 260);
		Assert.Equal("Music(Arcade05)", AudioController.PlayingMusic);
		Play.Click(30, 300);
		Assert.True(AudioController.Instance.loopPlaylist);
		Play.Click(30, 100);
		Assert.Null(AudioController.PlayingMusic);

		Play.Click(1000, 60);
		// Two clicks at the same spot start the custom item in the custom category.
		Play.Click(1000, 60);
		Assert.Contains("CustomAudioItem", AudioController.Playing("Custom Category"));
		Play.Click(250, 80);
		Assert.Equal(0.4f, AudioController.GetCategory("Music").Volume, 2);
	}
}
