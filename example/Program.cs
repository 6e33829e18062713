// The start: does the engine's part on the engine stand-in. It builds the first scene's objects,
// steps frames, builds each scene's few objects when it loads, and stops at the main menu.
using System;
using System.Collections.Generic;
using System.IO;
using Lean;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

static class Program {
	/// <summary>
	/// Set by BuildScene when the MainMenu scene loads; Main's loop checks it before each frame
	/// step.
	/// </summary>
	static bool atMainMenu;

	/// <summary>
	/// Only Boot is built directly; every later scene is built through the SceneLoaded hook. The
	/// loop runs at most 2000 steps of 1/30 s, which is about 66.7 s of game time, and then reports
	/// if the menu was never reached.
	/// </summary>
	static void Main () {
		PlayerLoop.Reset(Path.Combine(Directory.GetCurrentDirectory(), "savedata"));
		PlayerLoop.SetScenesInBuild("Boot", "Intro", "Consent", "MainMenu");
		// Hooked before Boot is built, so a scene load started by Boot's components already finds
		// the builder.
		PlayerLoop.SceneLoaded = BuildScene;
		Console.WriteLine("Scene Boot");
		BuildBoot();
		for (int frame = 0; frame < 2000 && !atMainMenu; frame++) PlayerLoop.Step(1 / 30f);
		if (!atMainMenu) Console.WriteLine("Stopped before the main menu");
	}

	// A scene's objects are made inactive and switched on together, as a loaded scene wakes them.
	static GameObject Make (string name, Transform parent = null) {
		GameObject go = new GameObject(name);
		// Only roots start inactive. Children keep their own flag on, so they wake when the root
		// is switched on. AddComponent on an inactive root leaves waking until then.
		if (parent == null) go.SetActive(false); else go.transform.SetParent(parent, false);
		return go;
	}

	static void BuildBoot () {
		GameObject game = Make("Game");
		SaveController save = game.AddComponent<SaveController>();
		save.audioMixer = new AudioMixer();
		save.saveData = new SaveData();
		save.saveVersion = 2;
		WorldData worlds = game.AddComponent<WorldData>();
		worlds.worldsList = new List<WorldData.World>();
		// Builds three worlds with IDs 0 to 2, needing 0, 10 and 20 stars. Each world gets four
		// levels of 60, 75, 90 and 105 seconds (60 + l * 15).
		for (int w = 0; w < 3; w++) {
			var world = new WorldData.World { worldID = w, starsToUnlock = w * 10, levels = new List<Level>() };
			for (int l = 0; l < 4; l++) world.levels.Add(new Level { levelID = l, timeInSeconds = 60 + l * 15 });
			worlds.worldsList.Add(world);
		}
		LeanLocalization localization = game.AddComponent<LeanLocalization>();
		localization.Languages = new List<string> { "English", "Spanish", "German" };

		GameObject log = Make("Debug Log");
		log.AddComponent<AndroidDebugLogWindow>();
		GameObject ads = Make("Ads");
		ads.AddComponent<GoogleAdsController>();
		GameObject fb = Make("Facebook");
		fb.AddComponent<FBManager>();

		GameObject obb = Make("OBB");
		IntroOBBController obbController = obb.AddComponent<IntroOBBController>();
		GameObject panels = Make("Panels", obb.transform);
		panels.AddComponent<PanelManager>();
		obbController.checkView = Make("Check View", panels.transform);
		// Make leaves children active, so the check view is switched off here. It stays hidden
		// after its root wakes, because activeInHierarchy also needs the object's own flag.
		obbController.checkView.SetActive(false);

		// Switched on last, after every field is set, so each component wakes with its references
		// filled.
		foreach (GameObject root in new[] { game, log, ads, fb, obb }) root.SetActive(true);
	}

	/// <summary>
	/// Receives the loaded scene's name; any other name is only printed.
	/// </summary>
	static void BuildScene (string scene) {
		Console.WriteLine("Scene " + scene);
		if (scene == "Intro") {
			GameObject intro = Make("Intro");
			IntroController controller = intro.AddComponent<IntroController>();
			GameObject canvas = Make("Canvas", intro.transform);
			Make("Developer", canvas.transform).AddComponent<Button>().onClick.AddListener(controller.SwitchedToSplash);
			Make("Splash", canvas.transform).AddComponent<Button>().onClick.AddListener(controller.LoadMainMenu);
			controller.loadingSlider = Make("Slider", canvas.transform).AddComponent<Slider>();
			intro.SetActive(true);
		} else if (scene == "Consent") {
			GameObject consent = Make("Consent");
			ConsentController controller = consent.AddComponent<ConsentController>();
			controller.loadingSlider = Make("Slider", consent.transform).AddComponent<Slider>();
			Button accept = Make("Accept", consent.transform).AddComponent<Button>();
			accept.onClick.AddListener(controller.LoadMainMenu);
			consent.SetActive(true);
			Console.WriteLine("Pressing accept");
			// Pressed right after activation, so the consent screen passes without input; its
			// listener is LoadMainMenu.
			accept.onClick.Invoke();
		} else if (scene == "MainMenu") {
			// Set first, so Main stops after the step in which the menu loaded.
			atMainMenu = true;
			string file = Path.Combine(Application.persistentDataPath, "tlbtc.sav");
			// The report needs the save file to exist and at least one world with one level. Its
			// labels count from 1 while the indexes count from 0.
			SaveData data = SaveController.saveController.saveData;
			Console.WriteLine("Save file " + file + ": " + new FileInfo(file).Length + " bytes, version " + data.saveVersion
				+ ", " + data.worlds.Count + " worlds, world 1 unlocked " + data.worlds[0].unlocked
				+ ", level 1-1 unlocked " + data.worlds[0].levels[0].unlocked
				+ ", stars " + data.starsCollected + "/" + data.totalStars);
		}
	}
}
