/*
 * Base for menu tests. Boot makes the save controller with a five-world list, its localization and
 * one phrase, switches it on and steps once. Menu then builds the canvas, the ball, the camera,
 * the event system and the quality objects, switches them on together and steps again, so tests
 * call Boot before Menu. The menu's many child references are reached by index paths through At,
 * which makes each missing child on the way. Only the children the controller reads are built, and
 * the rest are bare objects named by index. The protected fields keep the views, dialogs and clips
 * for tests to inspect.
 */
using System.Linq;
using Lean;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>The main menu as its scene holds it: the save controller the boot scene leaves (5 worlds of
/// 3 levels), then the menu canvas with just the children MainMenuController reads by index.</summary>
public abstract class MainMenuScene : World {
	/// <summary>
	/// Clips of 0.3 s each, given to the PanelManager for its normal and alternate transitions.
	/// </summary>
	protected readonly AnimationClip panelIn = new AnimationClip("PanelIn", 0.3f), panelOut = new AnimationClip("PanelOut", 0.3f);
	protected readonly AnimationClip altIn = new AnimationClip("AltIn", 0.3f), altOut = new AnimationClip("AltOut", 0.3f);
	/// <summary>
	/// Shared by the save controller and the menu.
	/// </summary>
	protected readonly AudioMixer mixer = new AudioMixer();
	/// <summary>
	/// red and gray colour images in the level-select dialog; light colours the level buttons' star
	/// images.
	/// </summary>
	protected readonly Color red = new Color(0.9f, 0.1f, 0.1f), gray = new Color(0.4f, 0.4f, 0.4f), light = new Color(0.8f, 0.8f, 0.8f);
	protected SaveController save;
	protected MainMenuController menu;
	protected PanelManager panels;
	protected GameObject mainView, worldsView, levelsView, customizeView, settingsView, demoView, loadingView;
	protected GameObject levelDialog, rateDialog, powersDialog, exitDialog, ball, quality;
	/// <summary>
	/// Set through the PlayerLoop.SceneLoaded hook in Boot to the scene name that hook receives.
	/// </summary>
	protected string sceneLoaded;

	/// <summary>The child at the index path, making the missing children up to each index (named by index).</summary>
	protected static GameObject At (GameObject root, params int[] path) {
		Transform t = root.transform;
		foreach (int i in path) {
			while (t.childCount <= i) Make(t.childCount.ToString(), t);
			t = t.GetChild(i);
		}
		return t.gameObject;
	}

	protected static T Add<T> (GameObject root, params int[] path) where T : Component {
		GameObject go = At(root, path);
		// Reuses a component already there, so Localized can put Text and LeanLocalizedText on one
		// object and a repeated call adds nothing.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	protected static Text Label (GameObject root, params int[] path) { return Add<Text>(root, path); }

	protected static LeanLocalizedText Localized (GameObject root, params int[] path) {
		Label(root, path);
		return Add<LeanLocalizedText>(root, path);
	}

	protected static string Phrase (GameObject root, params int[] path) { return At(root, path).GetComponent<LeanLocalizedText>().PhraseName; }

	/// <summary>Boot: the save controller (with the localization) that lives on into the menu.</summary>
	protected void Boot (bool demo = false, params string[] scenes) {
		// MainMenu is listed first, then any scenes a test will load.
		PlayerLoop.SetScenesInBuild(new[] { "MainMenu" }.Concat(scenes).ToArray());
		PlayerLoop.SceneLoaded = s => sceneLoaded = s;
		GameObject go = Make("SaveController");
		WorldData data = go.AddComponent<WorldData>();
		for (int w = 0; w < 5; w++) {
			// Worlds 0 to 4 need 0, 10, 20, 30 and 40 stars, and each has three 65 s levels.
			WorldData.World world = new WorldData.World { worldID = w, starsToUnlock = 10 * w };
			for (int l = 0; l < 3; l++) world.levels.Add(new Level { levelID = l, timeInSeconds = 65 });
			data.worldsList.Add(world);
		}
		save = go.AddComponent<SaveController>();
		save.saveData = new SaveData();
		save.saveVersion = 2;
		save.audioMixer = mixer;
		save.demoVersion = demo;
		save.ballMaterials = Enumerable.Range(0, 6).Select(i => new Material { name = "Ball" + i }).ToArray();
		LeanLocalization loc = go.AddComponent<LeanLocalization>();
		// Two languages, with the selected phrase translated into both.
		loc.Languages.AddRange(new[] { "English", "Spanish" });
		LeanPhrase selected = new LeanPhrase { Name = "selected" };
		selected.AddTranslation("English").Text = "Selected";
		selected.AddTranslation("Spanish").Text = "Elegida";
		loc.Phrases.Add(selected);
		// The save object is switched on and stepped once before any menu object exists.
		Activate(go);
		Step();
	}

	/// <summary>
	/// Each view carries an Animation and an ElementSelected, and starts hidden unless on is set.
	/// </summary>
	GameObject Panel (Transform holder, string name, bool on = false) {
		GameObject p = Make(name, holder);
		p.AddComponent<Animation>();
		p.AddComponent<ElementSelected>();
		p.SetActive(on);
		return p;
	}

	GameObject Dialog (Transform canvas, string name) {
		GameObject d = Make(name, canvas);
		d.AddComponent<DialogManager>();
		d.SetActive(false);
		return d;
	}

	static void ScrollArea (GameObject go) {
		// The scrollbar becomes a new last child at index childCount, so this must run after the
		// content children are made, or a later At would take that index.
		go.AddComponent<ScrollRect>().horizontalScrollbar = Add<Scrollbar>(go, go.transform.childCount);
		go.AddComponent<ScrollBarArrowNav>();
	}

	static Sprite[] Sprites (string name) { return Enumerable.Range(0, 6).Select(i => new Sprite { name = name + i }).ToArray(); }

	/// <summary>The menu scene after Boot; its objects are switched on together and started.</summary>
	protected void Menu () {
		GameObject canvas = Make("Canvas");
		menu = canvas.AddComponent<MainMenuController>();
		canvas.AddComponent<ElementSelect>();
		GameObject holder = Make("Panels", canvas.transform);
		panels = holder.AddComponent<PanelManager>();
		panels.isMainMenu = true;
		panels.panelInTransition = panelIn; panels.panelOutTransition = panelOut;
		panels.panelInAltTransition = altIn; panels.panelOutAltTransition = altOut;
		// Only Main starts shown.
		menu.mainView = mainView = Panel(holder.transform, "Main", true);
		menu.worldsView = worldsView = Panel(holder.transform, "Worlds");
		menu.levelsView = levelsView = Panel(holder.transform, "Levels");
		menu.customizeView = customizeView = Panel(holder.transform, "Customize");
		menu.settingsView = settingsView = Panel(holder.transform, "Settings");
		menu.demoView = demoView = Panel(holder.transform, "Demo");
		menu.loadingView = loadingView = Panel(holder.transform, "Loading");

		// Main view children 0 to 7 are given in the order the fields list them; the demo button
		// starts hidden.
		menu.playButton = Add<Button>(mainView, 0);
		menu.playPlusButton = Add<Button>(mainView, 1);
		menu.removeAdsButton = Add<Button>(mainView, 2);
		menu.playDemoButton = Add<Button>(mainView, 3);
		menu.playDemoButton.gameObject.SetActive(false);
		menu.creditsButtonUp = At(mainView, 4);
		menu.creditsButtonDown = At(mainView, 5);
		menu.restorePurchasesButton = At(mainView, 6);
		menu.customizeViewBadge = At(mainView, 7);

		Label(worldsView, 0, 1, 0);
		for (int w = 0; w < 5; w++) {
			// World button w lives at 1/0/0/w, with children 0/0, the label at 1/1/0 and 1/1/2;
			// the demo view gets a matching button at the same index path.
			GameObject b = At(worldsView, 1, 0, 0, w);
			b.AddComponent<Button>();
			b.AddComponent<ScrollRectArrowNav>();
			At(b, 0, 0);
			Label(b, 1, 1, 0);
			At(b, 1, 1, 2);
			Add<Button>(demoView, 1, 0, 0, w);
		}
		// Called after the five buttons, so the scrollbar lands at index 1 beside the content.
		ScrollArea(At(worldsView, 1, 0));

		Label(levelsView, 0, 1, 0);
		Add<CanvasGroup>(levelsView, 1, 0);
		for (int l = 0; l < 3; l++) {
			GameObject b = At(levelsView, 1, 0, l);
			b.AddComponent<Button>();
			b.AddComponent<ScrollRectArrowNav>();
			// Three star images per level button, all in the light colour.
			for (int k = 0; k < 3; k++) Add<Image>(b, 0, 1, k).color = light;
			At(b, 1);
		}
		ScrollArea(At(levelsView, 1));

		Label(customizeView, 0, 1, 0);
		for (int i = 0; i < 6; i++) {
			GameObject slot = At(customizeView, 1, 1, 1, 0, i);
			slot.AddComponent<Button>();
			At(slot, 0, 0);
			// Slot 1 shows 30 and the other slots show 0.
			Label(slot, 1, 1, 0).text = i == 1 ? "30" : "0";
			Localized(slot, 1, 2);
		}
		GameObject powers = At(customizeView, 2);
		menu.normalPowerState = Localized(powers, 0);
		// After the normal power state at index 0, each power gets child 1 to 3, and its five
		// fields are set by names built from p; for example "armored" gives "buy" + 'A' + "rmored"
		// + "Button", that is buyArmoredButton.
		foreach (string p in new[] { "jumpy", "armored", "speedy" }) {
			GameObject g = Make(p, powers.transform);
			Set(menu, p + "Button", Add<Button>(g, 0));
			Set(menu, p + "Lock", At(g, 1));
			// Requirements is child 2 of g, reached as the parent of 2/2 so that children 2/0 to
			// 2/2 exist.
			Set(menu, p + "Requirements", At(g, 2, 2).transform.parent.gameObject);
			Set(menu, "buy" + char.ToUpper(p[0]) + p.Substring(1) + "Button", Add<Button>(g, 3));
			Set(menu, p + "PowerState", Localized(g, 4));
		}

		// Settings children 0 to 9 each go to one field.
		menu.controlsIcon = Add<Image>(settingsView, 0);
		menu.controlsSprites = Sprites("Control");
		menu.tiltView = At(settingsView, 1);
		menu.controlsView = At(settingsView, 2);
		menu.tiltText = Localized(settingsView, 3);
		menu.tiltPhrases = Enumerable.Range(1, 6).Select(i => "tilt" + i).ToArray();
		menu.languageText = Label(settingsView, 4);
		menu.batterySaverText = Localized(settingsView, 5);
		menu.batterySaverPhrases = new[] { "saver_on", "saver_off" };
		menu.musicToggle = Add<Toggle>(settingsView, 6);
		menu.soundToggle = Add<Toggle>(settingsView, 7);
		menu.graphicsIcon = Add<Image>(settingsView, 8);
		menu.graphicsSprites = Sprites("Graphics");
		menu.showTestControlls = Add<Toggle>(settingsView, 9);

		// The level dialog's parts sit under child 1; At makes child 0 as an empty object on the
		// way.
		menu.levelSelectDialog = levelDialog = Dialog(canvas.transform, "LevelSelect");
		Label(levelDialog, 1, 0, 0).text = "Level";
		Label(levelDialog, 1, 0, 1, 1);
		Add<Image>(levelDialog, 1, 1, 0, 0).color = gray;
		Label(levelDialog, 1, 1, 0, 1).text = "Target";
		Add<Image>(levelDialog, 1, 1, 1, 0);
		Add<Image>(levelDialog, 1, 1, 2, 0);
		Add<Image>(levelDialog, 1, 2, 0, 0).color = red;
		menu.rateDialog = rateDialog = Dialog(canvas.transform, "Rate");
		menu.rateDialogPositiveButton = Add<Button>(rateDialog, 0);
		menu.rateSecondaryText = Localized(rateDialog, 1);
		menu.powersDialog = powersDialog = Dialog(canvas.transform, "Powers");
		menu.powersDialogPositiveButton = Add<Button>(powersDialog, 0);
		exitDialog = Dialog(canvas.transform, "Exit");
		Add<Button>(exitDialog, 0);
		// The exit dialog goes to the PanelManager, not to the menu.
		panels.exitDialog = exitDialog.GetComponent<DialogManager>();

		menu.audioMixer = mixer;
		menu.ball = ball = Make("Ball");
		ball.transform.position = new Vector3(0, 0, 5);
		ball.AddComponent<MeshRenderer>();
		ball.AddComponent<SphereCollider>();
		ball.AddComponent<Rigidbody>();
		ball.AddComponent<AudioSource>();
		MainMenuBallController ballController = ball.AddComponent<MainMenuBallController>();
		// The ball controller reaches the panel manager through pm.
		ballController.pm = panels;
		ballController.chirps = new[] { new AudioClip("Chirp", 0.5f) };
		GameObject cam = Make("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<AmplifyColorEffect>();
		cam.AddComponent<OnTouchUtil>();
		GameObject events = Make("EventSystem");
		events.AddComponent<EventSystem>();
		quality = Make("Quality");
		quality.AddComponent<QualityController>();
		// Makes children 0, 1 and 2 under Quality.
		At(quality, 2);
		// All five roots are switched on in one call and then stepped once.
		Activate(canvas, ball, cam, events, quality);
		Step();
	}
}
