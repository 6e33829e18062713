/*
 * Tests saving, settings, controller detection, the rate dialog and LeanLocalization against a
 * simulated app lifecycle. Launch builds the persistent SaveController object with a world list
 * and save version, activates it and runs one frame. Relaunch clears the runtime but keeps
 * dataPath, so the next Launch reads what the last run stored. Each persistence test follows the
 * same pattern: change data, save, relaunch, launch again, then assert.
 */
using System.Collections.Generic;
using System.IO;
using Lean;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class SaveSettingsTests : World {
	static List<WorldData.World> Worlds (int worlds, int levels, int starsToUnlock, int targetTime) {
		var list = new List<WorldData.World>();
		for (int w = 0; w < worlds; w++) {
			// World w needs starsToUnlock times w, so 10 gives 0, 10, 20, and every level shares
			// one target time.
			var world = new WorldData.World { worldID = w, starsToUnlock = starsToUnlock * w };
			for (int l = 0; l < levels; l++) world.levels.Add(new Level { levelID = l, timeInSeconds = targetTime });
			list.Add(world);
		}
		return list;
	}

	// The persistent object the first scene holds: WorldData and SaveController with its serialized values.
	SaveController Launch (int saveVersion, List<WorldData.World> worlds) {
		GameObject go = Make("SaveController");
		go.AddComponent<WorldData>().worldsList = worlds;
		SaveController save = go.AddComponent<SaveController>();
		save.saveData = new SaveData();
		save.audioMixer = new AudioMixer();
		// The version the running build expects, compared with the version stored in the save.
		save.saveVersion = saveVersion;
		Activate(go);
		Step();
		return save;
	}

	// The app closes and starts again: the same storage, a fresh world.
	void Relaunch () {
		PlayerLoop.Reset(dataPath);
		// Clears the static instance left by the previous run along with the reset runtime.
		SaveController.saveController = null;
	}

	[Fact]
	public void FirstRunWritesTheSaveTheNextRunLoadsItAndResetClearsIt () {
		SaveController save = Launch(2, Worlds(2, 3, 10, 60));
		Assert.True(File.Exists(Path.Combine(dataPath, "tlbtc.sav")));
		SaveData data = save.saveData;
		Assert.True(data.worlds[0].unlocked && data.worlds[0].levels[0].unlocked);
		Assert.False(data.worlds[0].levels[1].unlocked || data.worlds[1].unlocked || data.worlds[1].levels[0].unlocked);
		// Two worlds of three levels at 3 stars each give 18.
		Assert.Equal(2 * 3 * 3, data.totalStars);
		data.starsCollected = 4;
		data.worlds[0].levels[1].unlocked = true;
		save.Save();

		Relaunch();
		save = Launch(2, Worlds(2, 3, 10, 60));
		Assert.Equal(4, save.saveData.starsCollected);
		Assert.True(save.saveData.worlds[0].levels[1].unlocked);

		// Reset wipes the stored save, so the next launch gets defaults again with the first world
		// and level open.
		save.Reset();
		Relaunch();
		data = Launch(2, Worlds(2, 3, 10, 60)).saveData;
		Assert.Equal(0, data.starsCollected);
		Assert.False(data.worlds[0].levels[1].unlocked);
		Assert.True(data.worlds[0].unlocked && data.worlds[0].levels[0].unlocked);
	}

	[Fact]
	public void OlderSaveVersionKeepsProgressAndTakesTheNewWorldData () {
		// Saved under version 1 with two worlds of two levels, then reloaded as version 2 with
		// three worlds. Progress survives, while unlock and time values come from the new list:
		// world 1 needs 20 times 1 stars and its levels take 45 seconds.
		SaveData old = Launch(1, Worlds(2, 2, 10, 60)).saveData;
		old.saveVersion = 1;
		old.starsCollected = 9;
		old.jumpyUnlocked = true;
		old.armoredUnlocked = true;
		old.outroShown = true;
		old.worlds[0].levels[0].bestTime = 50;
		old.worlds[0].levels[1].unlocked = true;
		SaveController.saveController.Save();

		Relaunch();
		SaveData data = Launch(2, Worlds(3, 2, 20, 45)).saveData;
		Assert.Equal(2, data.saveVersion);
		Assert.Equal(9, data.starsCollected);
		Assert.Equal(3, data.worlds.Count);
		Assert.Equal(3 * 2 * 3, data.totalStars);
		Assert.Equal(50, data.worlds[0].levels[0].bestTime);
		Assert.True(data.worlds[0].levels[1].unlocked);
		Assert.Equal(20, data.worlds[1].starsToUnlock);
		Assert.Equal(45, data.worlds[1].levels[1].timeInSeconds);
		// Version 2: the old power flags become the gold balls; after the outro every power is open.
		Assert.True(data.goldWhiteUnlocked);
		Assert.True(data.goldRoseUnlocked);
		Assert.False(data.goldYellowUnlocked);
		Assert.True(data.speedyUnlocked);
		Assert.True(SettingsData.showPowersBadge && SettingsData.showPowersDialog && SettingsData.showPlayPlus);
	}

	[Fact]
	public void KeyPressBroadcastsUseControllerAndAClickDontUseController () {
		SaveController save = Launch(2, Worlds(1, 1, 0, 60));
		GameObject events = Make("EventSystem");
		events.AddComponent<EventSystem>();
		GameObject menu = Make("MainMenu");
		MainMenuController controller = menu.AddComponent<MainMenuController>();
		// Kept disabled so its own update never runs. The test relies only on the key and click
		// messages it receives.
		controller.enabled = false;
		controller.playButton = Make("Play", menu.transform).AddComponent<Button>();
		// The private scroll-arrow list is set empty so code that walks it has no entries.
		Set(controller, "scrollBarArrowNavs", new ScrollBarArrowNav[0]);
		Activate(events, menu);
		Step();

		// Escape does not count as controller use, while Space does, and that also focuses the
		// play button.
		PlayerLoop.PressKey(KeyCode.Escape);
		Step();
		Assert.False(save.controllerAttached);
		PlayerLoop.PressKey(KeyCode.Space);
		Step();
		Assert.True(save.controllerAttached);
		Assert.Same(controller.playButton.gameObject, EventSystem.current.currentSelectedGameObject);

		PlayerLoop.ClickMouse(0);
		Step();
		Assert.False(save.controllerAttached);
		Assert.Null(EventSystem.current.currentSelectedGameObject);
		Assert.Equal(Navigation.Mode.None, controller.playButton.navigation.mode);
	}

	[Fact]
	public void LaunchLoadsTheSettingsSavedByTheLastRun () {
		SaveController save = Launch(2, Worlds(1, 1, 0, 60));
		// On the default device the starting control scheme is 4.
		Assert.Equal(4, SettingsData.control);
		Assert.Equal(1, QualitySettings.GetQualityLevel());	// 2 GB of memory
		Assert.Equal(640, Screen.width);
		SettingsData.sensitivity = 5;
		SettingsData.music = -80;
		SettingsData.languageName = "Spanish";
		SettingsData.graphicsLevel = 4;
		SettingsData.SaveSettingsData();

		Relaunch();
		// With no accelerometer the scheme comes back as 2, while the saved sensitivity, quality,
		// music volume and language are restored.
		SystemInfo.supportsAccelerometer = false;
		save = Launch(2, Worlds(1, 1, 0, 60));
		Assert.Equal(2, SettingsData.control);
		Assert.Equal(5, SettingsData.sensitivity);
		Assert.Equal(4, QualitySettings.GetQualityLevel());
		Assert.Equal(1280, Screen.width);
		float music;
		Assert.True(save.audioMixer.GetFloat("MusicVol", out music));
		Assert.Equal(-80f, music);
		Assert.Equal("Spanish", Object.FindObjectOfType<LeanLocalization>().CurrentLanguage);
	}

	[Fact]
	public void RateDialogShowsAfterFifteenLaunchesAndNeverAfterDisable () {
		// Each launch adds one; the dialog flag is true only from the sixteenth launch on.
		for (int launch = 1; launch <= 16; launch++) {
			Relaunch();
			Launch(2, Worlds(1, 1, 0, 60));
			Assert.Equal(launch > 15, SettingsData.showRateDialog);
		}
		// Once disabled, the dialog stays off on later launches despite the count.
		SettingsData.DisableRateDialog();
		Relaunch();
		Launch(2, Worlds(1, 1, 0, 60));
		Assert.False(SettingsData.showRateDialog);
	}

	static LeanPhrase Phrase (string name, string english, string spanish, Object englishObject = null, Object spanishObject = null) {
		var phrase = new LeanPhrase { Name = name };
		LeanTranslation en = phrase.AddTranslation("English");
		en.Text = english; en.Object = englishObject;
		// A Spanish translation is added only when text or an object is given, so a phrase can
		// lack Spanish entirely.
		if (spanish != null || spanishObject != null) {
			LeanTranslation es = phrase.AddTranslation("Spanish");
			es.Text = spanish; es.Object = spanishObject;
		}
		return phrase;
	}

	LeanLocalization BuildLocalization (params LeanPhrase[] phrases) {
		GameObject go = Make("LeanLocalization");
		LeanLocalization localization = go.AddComponent<LeanLocalization>();
		localization.Languages.AddRange(new[] { "English", "Spanish" });
		localization.Phrases.AddRange(phrases);
		// English is current before activation, so components show English text when they first
		// enable.
		localization.CurrentLanguage = "English";
		Activate(go);
		return localization;
	}

	static T Localized<T> (GameObject go, string phrase) where T : LeanLocalizedBehaviour {
		T behaviour = go.AddComponent<T>();
		// Components are added while the canvas is still inactive and take their phrase when it is
		// activated.
		behaviour.PhraseName = phrase;
		return behaviour;
	}

	[Fact]
	public void SetLanguageSwitchesEveryLocalizedComponent () {
		Sprite enFlag = new Sprite { name = "en" }, esFlag = new Sprite { name = "es" };
		AudioClip enVoice = new AudioClip("en", 1), esVoice = new AudioClip("es", 1);
		LeanLocalization localization = BuildLocalization(Phrase("Play", "Play", "Jugar"),
			Phrase("Flag", null, null, enFlag, esFlag), Phrase("Voice", null, null, enVoice, esVoice));
		GameObject ui = Make("Canvas");
		GameObject title = Make("Title", ui.transform), image = Make("Image", ui.transform);
		GameObject sprite = Make("Sprite", ui.transform), voice = Make("Voice", ui.transform);
		title.AddComponent<Text>();
		image.AddComponent<Image>();
		sprite.AddComponent<SpriteRenderer>();
		voice.AddComponent<AudioSource>();
		Localized<LeanLocalizedText>(title, "Play");
		Localized<LeanLocalizedImage>(image, "Flag");
		Localized<LeanLocalizedSpriteRenderer>(sprite, "Flag");
		Localized<LeanLocalizedAudioSource>(voice, "Voice");
		Activate(ui);
		Assert.Equal("Play", title.GetComponent<Text>().text);
		Assert.Same(enFlag, image.GetComponent<Image>().sprite);

		// SetLanguage updates text, image, sprite and audio components at once, without a frame
		// step.
		localization.SetLanguage("Spanish");
		Assert.Equal("Jugar", title.GetComponent<Text>().text);
		Assert.Same(esFlag, image.GetComponent<Image>().sprite);
		Assert.Same(esFlag, sprite.GetComponent<SpriteRenderer>().sprite);
		Assert.Same(esVoice, voice.GetComponent<AudioSource>().clip);
	}

	[Fact]
	public void MissingTranslationFallsBackOrKeepsTheTextAndCaseModesApply () {
		LeanLocalization localization = BuildLocalization(Phrase("Hello", "Hello", null),
			Phrase("Story", "hELLO wORLD. gOOD bYE! oK", "hOLA. aDIOS"));
		GameObject ui = Make("Canvas");
		Text fallback = Make("Fallback", ui.transform).AddComponent<Text>();
		LeanLocalizedText withFallback = Localized<LeanLocalizedText>(fallback.gameObject, "Hello");
		// "Hello" has no Spanish entry: with fallback allowed the text becomes "Hi", and without
		// it the English text stays.
		withFallback.AllowFallback = true;
		withFallback.FallbackText = "Hi";
		Text kept = Make("Kept", ui.transform).AddComponent<Text>();
		Localized<LeanLocalizedText>(kept.gameObject, "Hello");
		Text sentence = Make("Sentence", ui.transform).AddComponent<Text>();
		Localized<LeanLocalizedText>(sentence.gameObject, "Story").textCase = LeanLocalizedText.Case.SentenceCase;
		Text title = Make("TitleCase", ui.transform).AddComponent<Text>();
		Localized<LeanLocalizedText>(title.gameObject, "Story").textCase = LeanLocalizedText.Case.TitleCase;
		Activate(ui);
		// Sentence case lowercases everything, then capitalises the first letter of each sentence.
		// Title case capitalises every word, as in "Hola. Adios" from "hOLA. aDIOS".
		Assert.Equal("Hello world. Good bye! Ok", sentence.text);
		Assert.Equal("Hello World. Good Bye! Ok", title.text);

		localization.SetLanguage("Spanish");
		Assert.Equal("Hi", fallback.text);
		Assert.Equal("Hello", kept.text);
		Assert.Equal("Hola. Adios", sentence.text);
	}
}
