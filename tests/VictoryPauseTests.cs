using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The victory panel after the star, and the pause menu with its scene routing.</summary>
public class VictoryPauseTests : World {
	const string Screens = "Panels/Game/Screens/", Pause = Screens + "PausePanel/", Victory = Screens + "VictoryPanel/Content/";

	static LevelScene Finish (LevelScene s, bool puzzle = false) {
		Step();
		PlayerLoop.SetAxis("Vertical", 1);
		Step();
		PlayerLoop.SetAxis("Vertical", 0);
		if (puzzle) s.Enter(s.puzzle);
		PlayerLoop.Run(2f);
		s.Enter(s.star);
		Step();
		return s;
	}

	static float Mixer (LevelScene s, string name) {
		float value;
		s.mixer.GetFloat(name, out value);
		return value;
	}

	static void OpenPause (LevelScene s) {
		s.At<Button>(Screens + "CommandPanel/Bar/Pause").onClick.Invoke();
		Step();
	}

	// The level, its time, the new best, the save's target and the earned time star.
	[Fact]
	public void VictoryPanelShowsTheRunAndItsStars () {
		LevelScene s = Finish(LevelScene.Build());
		PlayerLoop.Run(3f);
		Assert.Equal("1-1", s.At<Text>(Victory + "Headers/Standard/Level Row/Level").text);
		Assert.Equal("0:02", s.At<Text>(Victory + "Headers/Standard/Time Row/Time").text);
		Assert.True(s.At(Victory + "Headers/Standard/Time Row/New Best").activeSelf);
		Assert.Equal("1:05", s.At<Text>(Victory + "Cores/Stars/Star 1/Target").text);
		Assert.True(s.At<Image>(Victory + "Cores/Stars/Star 1/Icon").color.g < 0.1f);
		Assert.Equal(Color.white, s.At<Image>(Victory + "Cores/Stars/Star 2/Icon").color);
		Assert.True(s.At(Victory + "Controls/Standard").activeSelf);
		Assert.Equal(-80f, Mixer(s, "WorldVol"));
	}

	// The first skin's threshold is 1 puzzle star: reached by the run with none before, not by the next.
	[Theory]
	[InlineData(0, true)]
	[InlineData(1, false)]
	public void SkinUnlocksOnlyOnTheRunThatReachesItsThreshold (int puzzlesBefore, bool unlocked) {
		LevelScene s = LevelScene.Boot();
		s.save.saveData.starsForPuzzlePiecesCollected = puzzlesBefore;
		Finish(s.Load(), puzzle: true);
		PlayerLoop.Run(5.5f);
		Assert.Equal(unlocked, s.At(Victory + "Headers/Ball").activeSelf);
		Assert.Equal(!unlocked, s.At(Victory + "Controls/Standard").activeSelf);
		if (unlocked) {
			Assert.Equal("1", s.At<Text>(Victory + "Headers/Ball/Requirement/Standard/Stars").text);
			Assert.Same(UnlockableInfoData.unlockableData.ballIcons[0], s.At<Image>(Victory + "Cores/Ball/Holder/Icon").sprite);
		}
	}

	// Time and puzzle stars take 4 to 6, which unlocks world 2 besides the first skin and, with the
	// fourth time star, Gold Yellow; "use it" equips the ball on screen. The world panel then goes
	// to the world's intro or back to the standard panels.
	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void WorldPanelFollowsTheBallPanel (bool goToWorld) {
		LevelScene s = LevelScene.Boot("Level 1-1", false, "World 2 Intro");
		s.save.saveData.starsCollected = 4;
		s.save.saveData.starsForTimeCollected = 3;
		Finish(s.Load(), puzzle: true);
		PlayerLoop.Run(5.5f);
		Assert.True(s.At(Victory + "Headers/Ball").activeSelf);
		Assert.False(s.At(Victory + "Headers/World").activeSelf);
		s.At<Button>(Victory + "Controls/Ball/Select").onClick.Invoke();
		Assert.Equal(1, s.save.saveData.ballSelected);
		PlayerLoop.Run(2f);
		s.At<Button>(Victory + "Controls/Ball/Select").onClick.Invoke();
		Assert.Equal(6, s.save.saveData.ballSelected);
		PlayerLoop.Run(2f);
		Assert.False(s.At(Victory + "Headers/Ball").activeSelf);
		Assert.True(s.At(Victory + "Headers/World").activeSelf);
		Assert.Equal("6", s.At<Text>(Victory + "Headers/World/Requirement/Req/Stars").text);
		Assert.Same(UnlockableInfoData.unlockableData.worldIcons[0], s.At<Image>(Victory + "Cores/World/Icon").sprite);
		if (!goToWorld) {
			s.At<Button>(Victory + "Controls/World/Continue").onClick.Invoke();
			PlayerLoop.Run(2f);
			Assert.False(s.At(Victory + "Headers/World").activeSelf);
			Assert.True(s.At(Victory + "Controls/Standard").activeSelf);
			return;
		}
		s.At<Button>(Victory + "Controls/World/Go").onClick.Invoke();
		PlayerLoop.Run(1.2f);
		Assert.Equal("World 2 Intro", SceneManager.GetActiveScene().name);
		Assert.Equal(new[] { 1, 0 }, new[] { SettingsData.worldID, SettingsData.levelID });
		Assert.True(SettingsData.cutScene);
	}

	// The back key pauses once the start delay is over; time stops 0.8 s later while the world
	// sound fades out, and the back key resumes and fades it in.
	[Fact]
	public void BackKeyPausesAfterTheStartDelayAndResumes () {
		LevelScene s = LevelScene.Build();
		Step();
		PlayerLoop.PressKey(KeyCode.Escape);
		Step();
		Assert.False(s.ball.pausePanel.activeSelf);
		PlayerLoop.Run(1f);
		PlayerLoop.PressKey(KeyCode.Escape);
		Step();
		Assert.True(s.ball.pausePanel.activeSelf);
		PlayerLoop.Run(0.7f);
		Assert.Equal(1f, Time.timeScale);
		PlayerLoop.Run(0.4f);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(-80f, Mixer(s, "WorldVol"));
		PlayerLoop.PressKey(KeyCode.Escape);
		Step();
		Assert.Equal(1f, Time.timeScale);
		Assert.False(s.ball.pausePanel.activeSelf);
		PlayerLoop.Run(1.1f);
		Assert.Equal(0f, Mixer(s, "WorldVol"));
	}

	[Fact]
	public void AMutedPlayerStartsTheLevelWithTheWorldSilent () {
		PlayerPrefs.SetInt("Sound", -80);
		LevelScene s = LevelScene.Build();
		PlayerLoop.Run(1.1f);
		Assert.Equal(-80f, Mixer(s, "WorldVol"));
	}

	[Fact]
	public void LosingFocusAfterTheStartDelayOpensThePausePanel () {
		LevelScene s = LevelScene.Build();
		Step();
		PlayerLoop.SendApplicationFocus(false);
		Assert.False(s.ball.pausePanel.activeSelf);
		PlayerLoop.Run(1.1f);
		PlayerLoop.SendApplicationFocus(false);
		Assert.True(s.ball.pausePanel.activeSelf);
		Assert.False(s.ball.commandPanel.activeSelf);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(-90f, Mixer(s, "WorldVol"));
	}

	[Fact]
	public void MusicAndSoundTogglesSetTheMixerAndTheSettings () {
		LevelScene s = LevelScene.Build();
		Step();
		OpenPause(s);
		foreach (string toggle in new[] { "Music", "Sound" }) {
			s.At<Toggle>(Pause + toggle).isOn = false;
			s.At<PauseGUIController>(Pause + toggle).OnClick();
		}
		Assert.Equal(new[] { -80f, -80f, -80f }, new[] { Mixer(s, "MusicVol"), Mixer(s, "SFXVol"), Mixer(s, "WorldVol") });
		Assert.Equal(new[] { -80, -80 }, new[] { PlayerPrefs.GetInt("Music"), PlayerPrefs.GetInt("Sound") });
	}

	// Sensitivity runs 1 to 6 and wraps; its panel shows only for tilt.
	[Fact]
	public void TiltSensitivityPanelShowsForTiltAndWraps () {
		LevelScene s = LevelScene.Build(control: 4);
		Step();
		OpenPause(s);
		Assert.True(s.At(Pause + "Tilt/Tilt Panel").activeSelf);
		Lean.LeanLocalizedText text = s.At<Lean.LeanLocalizedText>(Pause + "Tilt/Tilt Panel/Value/Text");
		Assert.Equal("Tilt 3", text.PhraseName);
		PauseGUIController tilt = s.At<PauseGUIController>(Pause + "Tilt");
		for (int i = 0; i < 4; i++) tilt.SetTiltSensitivityUp(true);
		Assert.Equal("Tilt 1", text.PhraseName);
		Assert.Equal(1, PlayerPrefs.GetInt("TiltSensitivity"));
	}

	[Fact]
	public void ThirdRestartShowsAnInterstitialAndResetsTheCounter () {
		LevelScene s = LevelScene.Build();
		PlayerLoop.Run(1.1f);
		OpenPause(s);
		Button restart = s.At<Button>(Pause + "RestartLevel");
		restart.onClick.Invoke();
		restart.onClick.Invoke();
		Assert.Equal(2, GoogleAdsController.googleAdsController.counter);
		Assert.DoesNotContain(PlayerLoop.Log, l => l.StartsWith("Interstitial shown"));
		restart.onClick.Invoke();
		Assert.Contains(PlayerLoop.Log, l => l.StartsWith("Interstitial shown"));
		Assert.Equal(0, GoogleAdsController.googleAdsController.counter);
		PlayerLoop.Run(1.2f);
		Assert.Contains("Loading scene Level 1-1", PlayerLoop.Log);
	}

	// Level 1-2 is not in the build; world 2 has not shown its intro; Level 2-2 ends the last world.
	[Theory]
	[InlineData("Level 1-1", "MainMenu")]
	[InlineData("Level 1-2", "World 2 Intro")]
	[InlineData("Level 2-2", "Outro")]
	public void NextLevelRoutesToTheSceneThatFollows (string level, string next) {
		LevelScene s = LevelScene.Boot(level, false, "MainMenu", "World 2 Intro", "Outro");
		s.save.saveData.worlds[1].unlocked = true;
		Finish(s.Load());
		PlayerLoop.Run(1.2f);
		s.At<Button>(Victory + "Controls/Standard/Next Level").onClick.Invoke();
		Assert.True(s.ball.loadingView.activeSelf);
		PlayerLoop.Run(1.2f);
		Assert.Equal(next, SceneManager.GetActiveScene().name);
	}

	// A level started without a save takes the next level from its scene name.
	[Fact]
	public void NextLevelWithoutASaveLoadsTheLevelAfterTheScene () {
		LevelScene s = LevelScene.Boot("Level 1-1", false, "Level 1-2");
		SaveController.saveController = null;
		s.Load();
		// Such a level holds the test controls, which set the ball.
		Changer(TempControllerChanger.TempControlType.BallType);
		Finish(s);
		PlayerLoop.Run(1.2f);
		s.At<Button>(Victory + "Controls/Standard/Next Level").onClick.Invoke();
		PlayerLoop.Run(1.2f);
		Assert.Equal("Level 1-2", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ExitFromTheVictoryPanelRecordsTheLevelFromTheSceneName () {
		LevelScene s = Finish(LevelScene.Build("Level 1-1", 0, "MainMenu"));
		Assert.Equal(1, SettingsData.levelID);
		Step();
		s.At<Button>(Screens + "VictoryPanel/Menu").onClick.Invoke();
		Assert.True(BallController.restarting);
		PlayerLoop.Run(1.2f);
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
		Assert.Equal(new[] { 0, 0 }, new[] { SettingsData.worldID, SettingsData.levelID });
	}
}
