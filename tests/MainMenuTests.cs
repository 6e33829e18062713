/*
 * Exercises the main menu scene through the MainMenuScene base. Each test sets PlayerPrefs and
 * static SettingsData, calls Boot, edits save.saveData, then calls Menu. It then acts through
 * menu, panels and PlayerLoop, and asserts on views reached by child-index paths with At, Label,
 * Add and Phrase. The order matters: only changes made between Boot and Menu appear in the built
 * views. Step(n) advances n frames so panel animations finish, and PlayerLoop.Run(seconds) lets
 * delayed scene loads and focus changes happen.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : MainMenuScene {
	/// <summary>
	/// A button counts as locked when its Button component is disabled, which is a different check
	/// from interactable, used for the jumpy and armored buttons.
	/// </summary>
	bool Locked (GameObject button) { return !button.GetComponent<Button>().enabled; }

	void Tap () {
		// Integer halves of the screen size, so a 1280-wide screen touches at x 640. The menu-ball
		// tests expect a touch here to reach the ball.
		Vector2 center = new Vector2(Screen.width / 2, Screen.height / 2);
		PlayerLoop.AddTouch(center, TouchPhase.Began);
		// Each phase gets its own frame, so the began and ended touches are seen separately.
		Step();
		PlayerLoop.AddTouch(center, TouchPhase.Ended);
		Step();
	}

	// World and level choice

	[Fact]
	public void WorldListShowsLocksAndStarsUntilUnlockAllAndReset () {
		// Set before Boot so the menu starts with the play-plus button shown. ResetData must hide
		// it again.
		PlayerPrefs.SetInt("ShowPlayPlus", 1);
		Boot();
		// Two counters feed two labels: the world's own count gives the "4/9" on the world button,
		// and the total gives the "4/45" header.
		save.saveData.worlds[0].starsCollected = 4;
		save.saveData.starsCollected = 4;
		Menu();
		GameObject w0 = At(worldsView, 1, 0, 0, 0), w1 = At(worldsView, 1, 0, 0, 1);
		Assert.False(Locked(w0));
		// Child 0,0 of a world button is the lock overlay, active only while the world is locked.
		Assert.False(At(w0, 0, 0).activeSelf);
		Assert.Equal("4/9", Label(w0, 1, 1, 0).text);
		Assert.True(Locked(w1));
		Assert.True(At(w1, 0, 0).activeSelf);
		Assert.True(At(w1, 1, 1, 2).activeSelf);
		// A locked world shows a bare number where an open world shows its collected/total
		// fraction.
		Assert.Equal("10", Label(w1, 1, 1, 0).text);
		Assert.Equal("4/45", Label(worldsView, 0, 1, 0).text);
		Assert.True(menu.playPlusButton.gameObject.activeSelf);

		// Unlocking opens world 1 but gives it no stars, hence "0/9".
		menu.UnlockAllLevels();
		Assert.False(Locked(w1));
		Assert.Equal("0/9", Label(w1, 1, 1, 0).text);

		// GetInt defaults to 1 in the assert, so a missing key would fail: ResetData must write 0
		// explicitly.
		menu.ResetData(false);
		Assert.True(Locked(w1));
		Assert.Equal("0/45", Label(worldsView, 0, 1, 0).text);
		Assert.Equal(0, PlayerPrefs.GetInt("UnlockAllLevels", 1));
		Assert.False(menu.playPlusButton.gameObject.activeSelf);
	}

	[Fact]
	public void PlayOpensTheWorldsAndTheLevelDialogLoadsTheLevel () {
		// Boot's second argument names the scenes present in the build, so "Level 1-2" can load
		// here.
		Boot(false, "Level 1-2");
		WorldData.World world = save.saveData.worlds[0];
		// With the intro marked as shown, Play opens the world list instead of loading the intro
		// scene.
		world.cutSceneShown = true;
		world.starsCollected = 2;
		world.levels[0].timeReached = true;
		world.levels[1].unlocked = true;
		world.levels[1].bestTime = 125;
		Menu();
		menu.Play();
		Step(20);
		Assert.False(mainView.activeSelf);
		Assert.True(worldsView.activeSelf);

		menu.OpenWorld(1);
		Step(20);
		Assert.True(levelsView.activeSelf);
		// The stack holds the panels under the current one in the order they were opened.
		Assert.Equal(new[] { mainView, worldsView }, panels.panelStack);
		GameObject l0 = At(levelsView, 1, 0, 0), l2 = At(levelsView, 1, 0, 2);
		Assert.False(Locked(l0));
		Assert.True(Locked(l2));
		Assert.True(At(l2, 1).activeSelf);
		// Only timeReached is set on level 0, so its first marker is red and the next stays light.
		Assert.Equal(red, Add<Image>(l0, 0, 1, 0).color);
		Assert.Equal(light, Add<Image>(l0, 0, 1, 1).color);
		Assert.Equal("2/9", Label(levelsView, 0, 1, 0).text);

		// SetLevel takes a 1-based number: 2 shows levels[1], whose bestTime of 125 seconds prints
		// as 2:05.
		menu.SetLevel(2);
		Assert.Equal("Level 2", Label(levelDialog, 1, 0, 0).text);
		Assert.True(At(levelDialog, 1, 0, 1).activeSelf);
		Assert.Equal("2:05", Label(levelDialog, 1, 0, 1, 1).text);
		Assert.Equal("Target 1:05", Label(levelDialog, 1, 1, 0, 1).text);
		Assert.Equal(gray, Add<Image>(levelDialog, 1, 1, 0, 0).color);

		menu.LoadLevel("Level 1-2");
		// The load is delayed, and 1.2 seconds is enough for it to run and for save.inGame to be
		// set.
		PlayerLoop.Run(1.2f);
		Assert.Equal("Level 1-2", sceneLoaded);
		Assert.True(save.inGame);
	}

	[Fact]
	public void ScenesMissingFromTheBuildOpenTheLevelsAndLoadTheMainMenu () {
		Boot();
		save.saveData.worlds[1].unlocked = true;
		Menu();
		// OpenWorld is 1-based: world 2 stores worldID 1 and clears the cut-scene flag.
		menu.OpenWorld(2);
		Step(20);
		Assert.True(levelsView.activeSelf);
		Assert.False(SettingsData.cutScene);
		Assert.Equal(1, SettingsData.worldID);

		menu.SetLevel(1);
		// Boot was given no scene list, so "Level 2-1" is not in the build and the menu reloads
		// "MainMenu" instead.
		menu.LoadLevel("Level 2-1");
		PlayerLoop.Run(1.2f);
		Assert.Equal("MainMenu", sceneLoaded);
	}

	[Fact]
	public void PlayShowsTheFirstWorldIntroWhenNotYetShown () {
		// cutSceneShown is left false, so Play sets worldID to -1, runs the altOut transition and
		// loads the intro after about two seconds.
		Boot(false, "World 1 Intro");
		Menu();
		menu.Play();
		Step(20);
		Assert.False(mainView.activeSelf);
		Assert.Same(altOut, loadingView.GetComponent<Animation>().clip);
		Assert.Equal(-1, SettingsData.worldID);
		PlayerLoop.Run(2f);
		Assert.Equal("World 1 Intro", sceneLoaded);
	}

	[Fact]
	public void StartReopensTheLastWorldAndLevel () {
		// Static values set before Boot make Menu reopen the levels view of world 1, with mainView
		// and worldsView stacked beneath it.
		SettingsData.worldID = 1;
		SettingsData.levelID = 2;
		Boot();
		save.saveData.worlds[1].levels[2].unlocked = true;
		Menu();
		Assert.Equal(new[] { mainView, worldsView }, panels.panelStack);
		Assert.True(levelsView.activeSelf);
		Assert.False(worldsView.activeSelf);
		// Only levels[2] was unlocked, so level 1 stays locked: locks follow each level's flag,
		// not a prefix of the list.
		Assert.False(Locked(At(levelsView, 1, 0, 2)));
		Assert.True(Locked(At(levelsView, 1, 0, 1)));
	}

	// Ball and power choice

	[Fact]
	public void ChosenBallAndPowerAreSaved () {
		Boot();
		save.saveData.jumpyUnlocked = true;
		Menu();
		// The ball slots sit at a fixed path; child 1,2 of a slot holds the phrase that tells its
		// state.
		GameObject slot0 = At(customizeView, 1, 1, 1, 0, 0), slot1 = At(customizeView, 1, 1, 1, 0, 1);
		Assert.Equal("selected", Phrase(slot0, 1, 2));
		Assert.True(menu.jumpyButton.interactable);

		// Power 2 is the jumpy power, which is why the saved ballType becomes Jumpy.
		menu.SelectPower(2);
		Assert.Equal("selected", menu.jumpyPowerState.PhraseName);
		Assert.Equal("taptoselect", menu.normalPowerState.PhraseName);
		menu.SelectBall(1);
		Assert.Equal("taptoselect", Phrase(slot0, 1, 2));
		Assert.Equal("selected", Phrase(slot1, 1, 2));
		Assert.Equal(red, Label(slot1, 1, 2).color);
		Assert.Same(save.ballMaterials[1], ball.GetComponent<Renderer>().sharedMaterial);
		// Reloading from storage shows that SaveCustomize persisted the choice, not just the
		// in-memory data.
		menu.SaveCustomize();
		save.Load();
		Assert.Equal(1, save.saveData.ballSelected);
		Assert.Equal(BallController.BallType.Jumpy, save.saveData.ballType);

		Assert.True(menu.customizeViewBadge.activeSelf);
		// Hiding the badge also writes 0 to ShowPowersBadge so it stays hidden.
		menu.ShowCustomizeBadge(false);
		Assert.False(menu.customizeViewBadge.activeSelf);
		Assert.Equal(0, PlayerPrefs.GetInt("ShowPowersBadge", 1));
	}

	[Fact]
	public void BallsAndPowersUnlockByStarsHeartsAndGoldFlagsOrUnlockAllBalls () {
		Boot();
		SaveData data = save.saveData;
		data.starsForPuzzlePiecesCollected = 20;
		data.heartsCollected = 120;
		data.goldWhiteUnlocked = true;
		data.armoredUnlocked = true;
		Menu();
		// The header prints collected over required without clamping, so 20 of 15 reads "20/15".
		Assert.Equal("20/15", Label(customizeView, 0, 1, 0).text);
		GameObject[] slots = Enumerable.Range(0, 6).Select(i => At(customizeView, 1, 1, 1, 0, i)).ToArray();
		Assert.Equal(new[] { false, true, false, false, true, true }, slots.Select(Locked));
		// A locked slot shows its overlay at 0,0 and the element at 1,1 and hides the state phrase
		// at 1,2.
		Assert.True(At(slots[1], 0, 0).activeSelf);
		Assert.True(At(slots[1], 1, 1).activeSelf);
		Assert.False(At(slots[1], 1, 2).activeSelf);
		// jumpyUnlocked was never set, so that power is locked while armoredUnlocked opens the
		// armored one.
		Assert.False(menu.jumpyButton.interactable);
		Assert.True(menu.jumpyLock.activeSelf);
		Assert.Equal("locked", menu.jumpyPowerState.PhraseName);
		Assert.True(menu.armoredButton.interactable);
		Assert.False(menu.armoredLock.activeSelf);

		menu.UnlockAllBalls();
		Assert.DoesNotContain(true, slots.Select(Locked));
		Assert.Equal(1, PlayerPrefs.GetInt("UnlockAllBalls"));
	}

	// Settings screen

	[Fact]
	public void SettingsChangesAreStoredBySaveSettings () {
		Boot();
		Menu();
		Assert.True(menu.tiltView.activeSelf);
		// One step of the control scheme lands on 5, which hides the tilt options and shows sprite
		// 5.
		menu.SetControlType();
		Assert.False(menu.tiltView.activeSelf);
		Assert.True(menu.controlsView.activeSelf);
		Assert.Same(menu.controlsSprites[5], menu.controlsIcon.sprite);
		// The toggles are changed before their handlers run because SetMusic and SetSound read
		// them. Together they drive all three mixer volumes to -80 dB.
		menu.musicToggle.isOn = false;
		menu.SetMusic();
		menu.soundToggle.isOn = false;
		menu.SetSound();
		foreach (string volume in new[] { "MusicVol", "SFXVol", "WorldVol" }) {
			float db;
			Assert.True(mixer.GetFloat(volume, out db));
			Assert.Equal(-80f, db);
		}
		// Battery saver caps the frame rate at 45, and that same number is what gets stored.
		menu.ChangeBatterySaverState();
		Assert.Equal(45, Application.targetFrameRate);
		Assert.Equal("saver_on", menu.batterySaverText.PhraseName);

		// Until SaveSettings runs, the changes live only in SettingsData and the mixer; this call
		// writes them all to PlayerPrefs.
		menu.SaveSettings();
		Assert.Equal(5, PlayerPrefs.GetInt("ControlScheme"));
		Assert.Equal(-80, PlayerPrefs.GetInt("Music"));
		Assert.Equal(-80, PlayerPrefs.GetInt("Sound"));
		Assert.Equal(45, PlayerPrefs.GetInt("BatterySaver"));
	}

	[Fact]
	public void TiltSensitivityWrapsBothWays () {
		// Sensitivity runs from 1 to 6: up from 6 wraps to 1 and down from 1 wraps back to 6.
		PlayerPrefs.SetInt("TiltSensitivity", 6);
		Boot();
		Menu();
		Assert.Equal("tilt6", menu.tiltText.PhraseName);
		menu.SetTiltSensitivityUp(true);
		Assert.Equal(1, SettingsData.sensitivity);
		Assert.Equal("tilt1", menu.tiltText.PhraseName);
		menu.SetTiltSensitivityUp(false);
		Assert.Equal(6, SettingsData.sensitivity);
		Assert.Equal("tilt6", menu.tiltText.PhraseName);
	}

	[Fact]
	public void ControlTypeSkipsTiltWithoutAccelerometerAndWraps () {
		// Without an accelerometer the default is 2, and stepping goes 2, 3, 5, 0, skipping 4, the
		// scheme that shows the tilt view elsewhere, and wrapping after 5.
		SystemInfo.supportsAccelerometer = false;
		Boot();
		Menu();
		Assert.Equal(2, SettingsData.control);
		menu.SetControlType();
		Assert.Equal(3, SettingsData.control);
		menu.SetControlType();
		Assert.Equal(5, SettingsData.control);
		menu.SetControlType();
		Assert.Equal(0, SettingsData.control);
		Assert.Same(menu.controlsSprites[0], menu.controlsIcon.sprite);
	}

	[Fact]
	public void LanguageStepsWrapAndRelocalizeTheMenu () {
		Boot();
		Menu();
		// This is the state label in the first ball slot, checked before and after the language
		// change.
		Text label = Label(customizeView, 1, 1, 1, 0, 0, 1, 2);
		Assert.Equal("Selected", label.text);
		// With only English and Spanish, a step down from English reaches Spanish, and the button
		// text is upper-cased.
		menu.SetLanguageUp(false);
		Assert.Equal("Spanish", SettingsData.languageName);
		Assert.Equal("SPANISH", menu.languageText.text);
		// The slot label is read only after the customize panel has been shown for 20 frames.
		panels.SwitchToPanel(customizeView);
		Step(20);
		Assert.Equal("Elegida", label.text);
		menu.SetLanguageUp(true);
		Assert.Equal("ENGLISH", menu.languageText.text);
	}

	[Fact]
	public void GraphicsQualityStepsWrapsAndSetsTheSceneQuality () {
		// Starting at 3, one step reaches 4, which shows quality object 0 and sets a 1280 width.
		// Two more steps wrap to 0, which hides the extras, turns off the camera's
		// AmplifyColorEffect and drops the width to 640.
		PlayerPrefs.SetInt("GraphicsLevel", 3);
		Boot();
		Menu();
		Assert.False(At(quality, 0).activeSelf);
		menu.SetGraphicsQuality();
		Assert.Equal(4, QualitySettings.GetQualityLevel());
		Assert.True(At(quality, 0).activeSelf);
		Assert.Equal(1280, Screen.width);
		menu.SetGraphicsQuality();
		menu.SetGraphicsQuality();
		Assert.Equal(0, SettingsData.graphicsLevel);
		Assert.Same(menu.graphicsSprites[0], menu.graphicsIcon.sprite);
		Assert.False(At(quality, 0).activeSelf);
		Assert.False(At(quality, 2).activeSelf);
		Assert.False(Camera.main.GetComponent<AmplifyColorEffect>().enabled);
		Assert.Equal(640, Screen.width);
	}

	[Fact]
	public void TestOptionsRescueAllFriendsAndShowTestControls () {
		Boot();
		Menu();
		menu.RescueAllFriends();
		menu.ShowTestControls(true);
		// Reloading proves RescueAllFriends wrote every world's friendSaved flag to storage.
		save.Load();
		Assert.All(save.saveData.worlds, w => Assert.True(w.friendSaved));
		Assert.Equal(1, PlayerPrefs.GetInt("ShowTestControls"));
	}

	// Dialogs

	[Fact]
	public void NegativeRatingMailsFeedbackAndTheRateDialogNeverReturns () {
		// A counter of 15 makes this boot the one past fifteen launches, so the rate dialog opens
		// at once and blocks the play button.
		PlayerPrefs.SetInt("RateCounter", 15);
		Boot();
		Menu();
		Assert.True(rateDialog.activeSelf);
		Assert.True(panels.dialogShown);
		Assert.False(menu.playButton.interactable);

		// The 1 to 3 rating leads to the negative follow-up, whose OK opens a feedback mail.
		menu.Rate1_3();
		Assert.Equal("feedback_proceed_negative", menu.rateSecondaryText.PhraseName);
		menu.RateSecondaryOK();
		Assert.Equal("mailto:support@studio.example?subject=Problem%20with%20TLBTC", Application.OpenedURLs.Last());
		rateDialog.GetComponent<DialogManager>().CloseDialog();
		Assert.False(rateDialog.activeSelf);
		Assert.False(panels.dialogShown);
		// Reloading from PlayerPrefs shows the negative path turned the dialog off for good.
		SettingsData.LoadSettingsData();
		Assert.False(SettingsData.showRateDialog);
	}

	[Fact]
	public void PositiveRatingOpensTheStorePage () {
		// The store link is built from Application.identifier, so it is set before Boot. Without a
		// low rating, the secondary OK takes the store path.
		Application.identifier = "com.example.ball";
		Boot();
		Menu();
		menu.RateSecondaryOK();
		Assert.Equal("market://details?id=com.example.ball", Application.OpenedURLs.Last());
	}

	[Fact]
	public void PowersDialogOpensOnceInsteadOfTheLastWorld () {
		// With the powers flag set, the menu opens the powers dialog instead of reopening world 0.
		// It leaves the panel stack empty and clears the flag to 0 so the dialog shows only once.
		PlayerPrefs.SetInt("ShowPowersDialog", 1);
		SettingsData.worldID = 0;
		Boot();
		Menu();
		Assert.True(powersDialog.activeSelf);
		Assert.True(panels.dialogShown);
		Assert.Empty(panels.panelStack);
		Assert.Equal(0, PlayerPrefs.GetInt("ShowPowersDialog", 1));
	}

	[Fact]
	public void BackKeyAtTheRootPanelOpensTheExitDialogWhichQuits () {
		Boot();
		// Pressing a key before Menu marks a controller as in use, so the exit dialog later moves
		// focus onto its first child.
		PlayerLoop.PressKey(KeyCode.Return);
		Step();
		Menu();
		// Escape with nothing stacked opens the exit dialog over the main view instead of going
		// back.
		PlayerLoop.PressKey(KeyCode.Escape);
		Step();
		Assert.True(exitDialog.activeSelf);
		Assert.True(panels.dialogShown);
		Assert.True(mainView.activeSelf);
		Assert.False(menu.playButton.interactable);
		PlayerLoop.Run(1f);
		Assert.Same(At(exitDialog, 0), EventSystem.current.currentSelectedGameObject);
		exitDialog.GetComponent<DialogManager>().ExitGame();
		Assert.True(Application.HasQuit);
	}

	// Panels and demo mode

	[Fact]
	public void BackKeyReturnsFromAStackedPanelAndSavesSettingsAndBall () {
		Boot();
		Menu();
		// SettingsOpen is called alongside the switch, and the main view takes the panelIn clip
		// while the settings view takes panelOut.
		panels.SwitchToPanel(settingsView);
		panels.SettingsOpen();
		Assert.Same(panelIn, mainView.GetComponent<Animation>().clip);
		Step(20);
		Assert.False(mainView.activeSelf);
		Assert.True(settingsView.activeSelf);
		Assert.Same(panelOut, settingsView.GetComponent<Animation>().clip);
		menu.SetControlType();
		menu.SelectBall(2);

		// Going back from settings saves both the settings and the chosen ball, and clears
		// ballCustomized.
		PlayerLoop.PressKey(KeyCode.Escape);
		Step(20);
		Assert.True(mainView.activeSelf);
		Assert.False(settingsView.activeSelf);
		Assert.Empty(panels.panelStack);
		Assert.False(exitDialog.activeSelf);
		Assert.Equal(5, PlayerPrefs.GetInt("ControlScheme"));
		Assert.False(MainMenuController.ballCustomized);
		save.Load();
		Assert.Equal(2, save.saveData.ballSelected);
	}

	[Fact]
	public void PanelManagerAltSwitchesAndGoesBack () {
		GameObject holder = Make("Panels");
		PanelManagerAlt alt = holder.AddComponent<PanelManagerAlt>();
		alt.panelInTransition = panelIn;
		alt.panelOutTransition = panelOut;
		GameObject a, b;
		// The holder is active only after TwoPanels, so the manager starts with A shown.
		TwoPanels(holder, out a, out b);
		alt.SwitchToPanel(b);
		Step(20);
		Assert.False(a.activeSelf);
		Assert.True(b.activeSelf);
		Assert.Same(panelOut, b.GetComponent<Animation>().clip);
		alt.BackToPreviousPanel();
		Step(20);
		Assert.True(a.activeSelf);
		Assert.False(b.activeSelf);
		RetracesTwoVisits(a, b, alt.SwitchToPanel, alt.BackToPreviousPanel);
	}

	// After A, B, A, B each back press returns to the panel visited before: B, then A.
	[Fact]
	public void PanelManagerBackRetracesAPanelVisitedTwice () {
		GameObject holder = Make("Panels");
		PanelManager pm = holder.AddComponent<PanelManager>();
		pm.panelInTransition = panelIn; pm.panelOutTransition = panelOut;
		pm.panelInAltTransition = altIn; pm.panelOutAltTransition = altOut;
		GameObject a, b;
		TwoPanels(holder, out a, out b);
		RetracesTwoVisits(a, b, pm.SwitchToPanel, pm.BackToPreviousPanel);
		RetracesTwoVisits(a, b, pm.SwitchToPanelAlt, pm.BackToPreviousPanelAlt);
	}

	/// <summary>Panels A (shown) and B (hidden) under the holder, which it switches on.</summary>
	static void TwoPanels (GameObject holder, out GameObject a, out GameObject b) {
		// Each panel needs an Animation, because the managers put their transition clips on it.
		a = Make("A", holder.transform);
		b = Make("B", holder.transform);
		a.AddComponent<Animation>();
		b.AddComponent<Animation>();
		b.SetActive(false);
		Activate(holder);
	}

	static void RetracesTwoVisits (GameObject a, GameObject b, System.Action<GameObject> go, System.Action back) {
		// This visits B, A, B, leaving a back history of A, B, A with B shown. Each back then
		// checks the current panel first: B, then A, then B, ending on A. Step(20) lets each
		// transition finish before the next call.
		foreach (GameObject target in new[] { b, a, b }) { go(target); Step(20); }
		foreach (GameObject shown in new[] { b, a, b }) {
			Assert.True(shown.activeSelf);
			back();
			Step(20);
		}
		Assert.True(a.activeSelf);
	}

	[Fact]
	public void TabManagerSwitchesTabsAndReopensTheStartView () {
		GameObject root = Make("Tabs");
		TabManager tabs = root.AddComponent<TabManager>();
		tabs.panelInTransition = panelIn;
		tabs.panelOutTransition = panelOut;
		tabs.panelContainer = Make("Panels", root.transform);
		tabs.buttonContainer = Make("Buttons", root.transform);
		// Only panel 0 starts active, and the current tab's button is the one made
		// non-interactable.
		for (int i = 0; i < 3; i++) {
			Add<Animation>(tabs.panelContainer, i);
			Add<CanvasGroup>(tabs.panelContainer, i);
			At(tabs.panelContainer, i).SetActive(i == 0);
			Add<Button>(tabs.buttonContainer, i).interactable = i != 0;
		}
		GameObject p0 = At(tabs.panelContainer, 0), p2 = At(tabs.panelContainer, 2);
		Button b0 = Add<Button>(tabs.buttonContainer, 0), b2 = Add<Button>(tabs.buttonContainer, 2);
		Activate(root);
		// A tab change takes both calls: one updates which buttons are interactable and the other
		// runs the panel transition.
		tabs.SwitchToButton(b2);
		tabs.SwitchToPanel(p2);
		Step(20);
		Assert.False(p0.activeSelf);
		Assert.True(p2.activeSelf);
		Assert.True(b0.interactable);
		Assert.False(b2.interactable);

		// OpenStartView applies at once without frames: panel 0 is shown at alpha 1, the others
		// are hidden at alpha 0, and the buttons are reset.
		tabs.OpenStartView();
		Assert.True(p0.activeSelf);
		Assert.False(p2.activeSelf);
		Assert.Equal(1f, p0.GetComponent<CanvasGroup>().alpha);
		Assert.Equal(0f, p2.GetComponent<CanvasGroup>().alpha);
		Assert.False(b0.interactable);
		Assert.True(b2.interactable);
	}

	[Fact]
	public void DemoModeShowsTheDemoUIAndLoadsTheDemoLevel () {
		// Demo mode swaps the play button for the demo button and lists "Level 2-5" as present in
		// the build.
		Boot(true, "Level 2-5");
		Menu();
		Assert.False(menu.playButton.gameObject.activeSelf);
		Assert.True(menu.playDemoButton.gameObject.activeSelf);
		menu.PlayDemo();
		Step(20);
		Assert.True(demoView.activeSelf);
		// Names are 1-based and IDs 0-based: "Level 2-5" gives world 1, level 4.
		menu.LoadDemoLevel("Level 2-5");
		Assert.Equal(1, SettingsData.worldID);
		Assert.Equal(4, SettingsData.levelID);
		PlayerLoop.Run(0.2f);
		Assert.Equal("Level 2-5", sceneLoaded);
	}

	// Gamepad navigation

	[Fact]
	public void KeyPressUsesTheControllerAndAClickDropsIt () {
		Boot();
		save.saveData.worlds[1].unlocked = true;
		Menu();
		ScrollBarArrowNav nav = At(levelsView, 1).GetComponent<ScrollBarArrowNav>();
		// Until a key is pressed, buttons carry no navigation and the scroll arrows stay off.
		Assert.Equal(Navigation.Mode.None, menu.jumpyButton.navigation.mode);
		PlayerLoop.PressKey(KeyCode.Return);
		Step();
		Assert.Same(menu.playButton.gameObject, EventSystem.current.currentSelectedGameObject);
		Assert.Equal(Navigation.Mode.Automatic, menu.jumpyButton.navigation.mode);
		Assert.True(nav.enabled);
		// Play, as its button does: the worlds panel opens from PanelManager.Update with a world focused.
		save.saveData.worlds[0].cutSceneShown = true;
		menu.Play();
		menu.GetComponent<ElementSelect>().SelectElement(At(worldsView, 1, 0, 0, 1).GetComponent<Button>());
		PlayerLoop.Run(1f);
		Assert.Same(At(worldsView, 1, 0, 0, 1), EventSystem.current.currentSelectedGameObject);
		// The expected value is the selected index over a divisor, times 1.1, compared to 4
		// decimals: world 1 over 5 gives 0.22.
		Assert.Equal(1f / 5 * 1.1f, At(worldsView, 1, 0).GetComponent<ScrollRect>().horizontalScrollbar.value, 4);
		// A mouse click ends controller use: the selection is cleared, navigation returns to None
		// and the scroll arrows turn off.
		PlayerLoop.ClickMouse(0);
		Step();
		Assert.Null(EventSystem.current.currentSelectedGameObject);
		Assert.Equal(Navigation.Mode.None, menu.jumpyButton.navigation.mode);
		Assert.False(nav.enabled);
	}

	[Fact]
	public void FocusAndScrollingFollowTheSelectedLevel () {
		Boot();
		save.saveData.worlds[0].levels[1].unlocked = true;
		// The key press comes before Menu so the reopened level can take focus with no further
		// input.
		PlayerLoop.PressKey(KeyCode.Return);
		Step();
		SettingsData.worldID = 0;
		SettingsData.levelID = 2;
		Menu();
		Scrollbar bar = At(levelsView, 1).GetComponent<ScrollRect>().horizontalScrollbar;
		PlayerLoop.Run(1f);
		Assert.Same(At(levelsView, 1, 0, 2), EventSystem.current.currentSelectedGameObject);
		// Level 2 over 3 times 1.1 is about 0.7333, and level 1 later gives about 0.3667.
		Assert.Equal(2f / 3 * 1.1f, bar.value, 4);

		menu.GetComponent<ElementSelect>().SelectElement(At(levelsView, 1, 0, 1).GetComponent<Button>());
		PlayerLoop.Run(1f);
		Assert.Same(At(levelsView, 1, 0, 1), EventSystem.current.currentSelectedGameObject);
		Assert.Equal(1f / 3 * 1.1f, bar.value, 4);
	}

	// Menu ball

	[Fact]
	public void TouchOnTheMenuBallChirpsAndJumps () {
		Boot();
		Menu();
		Tap();
		// One tap gives the ball an upward speed of 5 and plays a single Chirp.
		Assert.Equal(5f, ball.GetComponent<Rigidbody>().velocity.y, 4);
		Assert.Equal("Chirp", ball.GetComponent<AudioSource>().Played.Single().name);
	}

	[Fact]
	public void MenuBallIgnoresTapsUnderADialogOrAStackedPanel () {
		Boot();
		Menu();
		// The ball must ignore the tap while the dialog is open, and again while settings is
		// stacked over the main view, so neither tap moves it or makes a sound.
		exitDialog.GetComponent<DialogManager>().OpenDialog();
		Tap();
		exitDialog.GetComponent<DialogManager>().CloseDialog();
		panels.SwitchToPanel(settingsView);
		Step(20);
		Tap();
		Assert.Equal(Vector3.zero, ball.GetComponent<Rigidbody>().velocity);
		Assert.Empty(ball.GetComponent<AudioSource>().Played);
	}
}
