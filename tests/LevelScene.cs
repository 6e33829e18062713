/*
 * Builds, from plain objects, the scene a level test drives. Boot makes the boot objects as roots
 * that start switched off, fills in the save, the world list and the unlockables, switches all
 * four on and steps one 0.02 s frame, then sets the chosen world and level from the scene name.
 * Load adds the level, the ball and its canvas to the same LevelScene and switches them on, after
 * which a test steps the loop. Every object comes from Make, so a tree stays off until its root is
 * switched on. The public fields keep the parts the tests poke and assert on.
 */
using System.Collections.Generic;
using System.Linq;
using Lean;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.ImageEffects;
using Keys = PauseGUIController.PauseKeys;

/// <summary>A level as the game has it: Boot makes the boot scene's persistent objects (save with two
/// worlds of two levels, unlockables, ads, Facebook, localization) and runs their first frame; Load
/// builds the level scene (ball on a floor, camera, gems, puzzle piece, star, two checkpoints and the
/// canvas with its controls, pause, victory and defeat panels) and switches it on. Build does both.
/// The ball's Start runs on the next step.</summary>
public class LevelScene {
	/// <summary>
	/// Filled by Boot; its saveData is the object the tests read back as the saved progress.
	/// </summary>
	public SaveController save;
	/// <summary>
	/// One mixer handed to the save controller, the ball and every PauseGUIController, so a test
	/// can read any of their mixer settings from this one field.
	/// </summary>
	public AudioMixer mixer = new AudioMixer();
	public BallController ball;
	public Rigidbody body;
	public SphereCollider ballCollider;
	public GameObject canvas, brokenBall;
	/// <summary>
	/// Filled by Load in order of x position: gem i sits at (2i, 0.5, 10).
	/// </summary>
	public readonly List<PickupController> gems = new List<PickupController>();
	public PickupController puzzle;
	public LevelEnd star;
	/// <summary>
	/// The trigger components of the checkpoints at z 20 and z 40, in that order; their Animator
	/// and AudioSource sit on each trigger's parent.
	/// </summary>
	public readonly List<CheckpointController> checkpoints = new List<CheckpointController>();

	/// <summary>
	/// The scene name must have the form "Level W-L" with whole numbers, since Boot parses it.
	/// </summary>
	public static LevelScene Build (string scene = "Level 1-1", int control = 0, params string[] alsoInBuild) {
		return Boot(scene, false, alsoInBuild).Load(control);
	}

	public static LevelScene Boot (string scene = "Level 1-1", bool demo = false, params string[] alsoInBuild) {
		LevelScene s = new LevelScene();
		// The level scene is listed first, followed by any extra scenes a test will load.
		PlayerLoop.SetScenesInBuild(new[] { scene }.Concat(alsoInBuild).ToArray());
		GameObject game = Make("Game");
		s.save = game.AddComponent<SaveController>();
		s.save.audioMixer = s.mixer;
		s.save.saveData = new SaveData();
		s.save.saveVersion = 2;
		s.save.demoVersion = demo;
		// Eight ball materials, named Ball 0 to Ball 7.
		s.save.ballMaterials = Enumerable.Range(0, 8).Select(i => new Material { name = "Ball " + i }).ToArray();
		WorldData worlds = game.AddComponent<WorldData>();
		worlds.worldsList = new List<WorldData.World>();
		for (int w = 0; w < 2; w++) {
			// starsToUnlock is w × 6: world index 0 needs 0 stars and index 1 needs 6.
			var world = new WorldData.World { worldID = w, starsToUnlock = w * 6, levels = new List<Level>() };
			// Every level has a 65 s target, which the finish test expects as "1:05".
			for (int l = 0; l < 2; l++) world.levels.Add(new Level { levelID = l, timeInSeconds = 65 });
			worlds.worldsList.Add(world);
		}
		game.AddComponent<LeanLocalization>().Languages = new List<string> { "English" };
		GameObject unlockables = Make("Unlockables");
		UnlockableInfoData u = unlockables.AddComponent<UnlockableInfoData>();
		// Two skin thresholds paired by index with the two ball names and icons; the three
		// special-ball arrays share one length in the same way.
		u.skinUnlockTresholds = new[] { 1, 5 };
		u.ballNames = new[] { "Ball Red", "Ball Blue" };
		u.ballIcons = new[] { new Sprite { name = "Red" }, new Sprite { name = "Blue" } };
		u.specialBallNames = new[] { "Gold White", "Gold Rose", "Gold Yellow" };
		u.specialBallIcons = new[] { new Sprite(), new Sprite(), new Sprite() };
		u.specialBallRequirementIcons = new[] { new Sprite(), new Sprite(), new Sprite() };
		u.worldNames = new[] { "World Two" };
		u.worldIcons = new[] { new Sprite { name = "World Two" } };
		GameObject ads = Make("Ads");
		ads.AddComponent<GoogleAdsController>();
		GameObject fb = Make("Facebook");
		fb.AddComponent<FBManager>();
		// All four roots are switched on before the single step, so that first frame runs with
		// every boot object present.
		foreach (GameObject go in new[] { game, unlockables, ads, fb }) go.SetActive(true);
		PlayerLoop.Step(0.02f);
		// The menu chose this level before loading its scene.
		string[] wl = scene.Split(' ')[1].Split('-');
		// Example: "Level 2-2" splits to "2-2" and then to "2" and "2", giving worldID 1 and
		// levelID 1; a name without a space or a dash throws here.
		SettingsData.worldID = int.Parse(wl[0]) - 1;
		SettingsData.levelID = int.Parse(wl[1]) - 1;
		return s;
	}

	public LevelScene Load (int control = 0) {
		// Set before anything is switched on; the tests pass 0 for Buttons, 2 for Pad and 4 for
		// Tilt, the indices of ball.controls built in BuildCanvas.
		SettingsData.control = control;
		GameObject level = Make("Level");
		level.AddComponent<MaterialImpactManager>().materialImpacts = new MaterialImpact[0];
		GameObject cam = Make("Main Camera", level.transform);
		// Tagged MainCamera so Camera.main finds it; the break test expects the FadingGrayscale on
		// it to be switched on.
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		cam.AddComponent<FadingGrayscale>();
		GameObject floor = Make("Floor", level.transform);
		floor.AddComponent<BoxCollider>();
		// A 200 × 1 × 200 box centred at y -0.5, so its top is at y 0 and the ball placed at y 0.5
		// rests on it; tests lift the ball to y 3 to make it airborne.
		floor.transform.position = new Vector3(0, -0.5f, 0);
		floor.transform.localScale = new Vector3(200, 1, 200);

		GameObject b = Make("Ball", level.transform);
		b.tag = "Player";
		b.transform.position = new Vector3(0, 0.5f, 0);
		ballCollider = b.AddComponent<SphereCollider>();
		body = b.AddComponent<Rigidbody>();
		b.AddComponent<MeshRenderer>();
		// Four sources in this fixed order; tests index them, reading 1 for the ticking sound and
		// 3 for the lose sound.
		foreach (string clip in new[] { "Impact", "Ticking", "Rolling", "Win Lose" }) {
			AudioSource a = b.AddComponent<AudioSource>();
			a.playOnAwake = false;
			a.clip = new AudioClip(clip, 1);
		}
		Make("Shadow", b.transform);
		Make("Fall Target", b.transform).AddComponent<MeshRenderer>();
		ball = b.AddComponent<BallController>();
		ball.audioMixer = mixer;
		ball.wallHit = new AudioClip("Wall Hit", 0.3f);
		ball.victorySound = new AudioClip("Victory", 2);
		ball.loseSound = new AudioClip("Lose", 2);
		ball.ballBreakingSound = new AudioClip("Break", 1);
		ball.powersIcons = new[] { new Sprite { name = "Jumpy" }, new Sprite { name = "Armored" }, new Sprite { name = "Speedy" } };

		// The ball's broken form: tests expect it shown with its chunks unparented after a hard
		// hit, and a fresh one in its place after a checkpoint restart.
		brokenBall = Make("Broken Ball", level.transform);
		brokenBall.AddComponent<Rigidbody>();
		brokenBall.AddComponent<FracturedObject>();
		for (int i = 0; i < 3; i++) {
			GameObject chunk = Make("Chunk " + i, brokenBall.transform);
			chunk.AddComponent<MeshRenderer>();
			chunk.AddComponent<FracturedChunk>();
			// Chunks sit at local x -0.2, 0 and 0.2.
			chunk.transform.localPosition = new Vector3(i - 1, 0, 0) * 0.2f;
		}
		ball.brokenBall = brokenBall;

		for (int i = 0; i < 4; i++) {
			// i 0 to 2 make gems at x 0, 2 and 4, and i 3 makes the puzzle piece at x 6, all at z
			// 10; Pickup tags each object with its name.
			PickupController p = Pickup(level.transform, i < 3 ? "Gem" : "Puzzle Piece", new Vector3(i * 2, 0.5f, 10)).AddComponent<PickupController>();
			p.pickupType = i < 3 ? PickupController.PickupType.Gem : PickupController.PickupType.PuzzlePiece;
			// true includes inactive children, so the Sparkle particle system is found while the
			// level is still switched off.
			p.particleEffect = p.GetComponentInChildren<ParticleSystem>(true);
			if (i < 3) gems.Add(p); else puzzle = p;
		}
		// The star sits at z 60, beyond both checkpoints.
		star = Pickup(level.transform, "Star", new Vector3(0, 0.5f, 60)).AddComponent<LevelEnd>();
		for (int i = 0; i < 2; i++) {
			GameObject cp = Make("Checkpoint " + i, level.transform);
			// z 20 and z 40; the checkpoint restart test expects the ball back at (0, 0.1, 40),
			// the second one.
			cp.transform.position = new Vector3(0, 0, 20 * (i + 1));
			cp.AddComponent<Animator>();
			cp.AddComponent<AudioSource>().clip = new AudioClip("Checkpoint", 1);
			GameObject trigger = Make("Trigger", cp.transform);
			trigger.AddComponent<BoxCollider>().isTrigger = true;
			checkpoints.Add(trigger.AddComponent<CheckpointController>());
		}
		// The canvas is its own root, built after the ball because it stores its timer, panels,
		// controls and HUD references into the ball.
		BuildCanvas();
		level.SetActive(true);
		canvas.SetActive(true);
		return this;
	}

	/// <summary>
	/// The path is relative to the canvas, for example "Panels/Game/HUD/Victory"; with a wrong path
	/// Find gives null and this throws.
	/// </summary>
	public GameObject At (string path) { return canvas.transform.Find(path).gameObject; }
	public T At<T> (string path) { return At(path).GetComponent<T>(); }

	/// <summary>Sends the ball a hit as the physics engine would: a contact against the other collider.</summary>
	public void Hit (Collider other, Vector3 relativeVelocity) {
		// The contact point is the ball's own position and the normal is the velocity's direction;
		// a zero velocity gives a zero normal.
		ball.gameObject.SendMessage("OnCollisionEnter", new Collision(other, relativeVelocity, new ContactPoint(ball.transform.position, relativeVelocity.normalized)));
	}

	/// <summary>The ball rolls into a trigger.</summary>
	public void Enter (Component trigger) { trigger.gameObject.SendMessage("OnTriggerEnter", ballCollider); }

	/// <summary>
	/// Builds Canvas/Panels/Game with Screens, Controls and HUD under it, the paths the tests pass
	/// to At.
	/// </summary>
	void BuildCanvas () {
		canvas = Make("Canvas");
		canvas.AddComponent<SFXFade>();
		Transform game = Make("Game", Make("Panels", canvas.transform).transform).transform;
		game.gameObject.AddComponent<ElementSelect>();
		Transform screens = Make("Screens", game).transform;

		GameObject command = Make("CommandPanel", screens);
		Transform bar = Make("Bar", command.transform).transform;
		ball.timeIndicator = Make("Timer", bar).AddComponent<Image>();
		ball.levelTime = Add<Text>(ball.timeIndicator.transform, "Level Time");
		ball.targetTime = Add<Text>(ball.timeIndicator.transform, "Target Time");
		// The target time text starts as a faint red.
		ball.targetTime.color = new Color(1, 0, 0, 0.2f);
		Button pause = Add<Button>(bar, "Pause");
		// The PauseGUIController sits on a Key child of the button; its OnClick is added first, so
		// it runs before the panel swap added below.
		Key(Make("Key", pause.transform).transform, Keys.PauseGame, pause);
		GameObject pausePanel = Make("PausePanel", screens);
		GameObject victory = Make("VictoryPanel", screens);
		GameObject defeat = Make("DefeatPanel", screens);
		// A bare button whose click only shows the ball's loading view.
		Button loading = Add<Button>(screens, "Loading");
		pause.onClick.AddListener(() => { command.SetActive(false); pausePanel.SetActive(true); });

		Button resume = Add<Button>(pausePanel.transform, "ResumeButton");
		Key(resume.transform, Keys.ResumeGame, resume);
		resume.onClick.AddListener(() => { pausePanel.SetActive(false); command.SetActive(true); });
		// Restart and Exit each get a button named after the key, wired to its own
		// PauseGUIController.
		foreach (Keys key in new[] { Keys.RestartLevel, Keys.Exit }) {
			Button button = Add<Button>(pausePanel.transform, key.ToString());
			Key(button.transform, key, button);
		}
		// The toggles get controllers with no button, so no click is wired here.
		Key(Add<Toggle>(pausePanel.transform, "Music").transform, Keys.MusicOff, null);
		Key(Add<Toggle>(pausePanel.transform, "Sound").transform, Keys.SoundOff, null);
		Transform tilt = Make("Tilt", pausePanel.transform).transform;
		Make("Label", tilt);
		Transform tiltPanel = Make("Tilt Panel", tilt).transform;
		Make("Minus", tiltPanel);
		Transform value = Make("Value", tiltPanel).transform;
		Make("Label", value);
		Add<Text>(value, "Text").gameObject.AddComponent<LeanLocalizedText>();
		Key(tilt, Keys.TiltSensitivity, null).tiltPhrases = Enumerable.Range(1, 6).Select(i => "Tilt " + i).ToArray();
		// Hidden once built, so only the pause button's click shows it.
		pausePanel.SetActive(false);

		BuildVictoryPanel(victory.transform);
		victory.SetActive(false);
		defeat.SetActive(false);

		Transform controls = Make("Controls", game).transform;
		controls.gameObject.AddComponent<CanvasGroup>();
		// Index i of ball.controls is scheme i: 0 Buttons, 1 Buttons Alt, 2 Pad, 3 Pad Alt, 4
		// Tilt; all five start hidden.
		ball.controls = new GameObject[5];
		for (int i = 0; i < 5; i++) {
			GameObject c = ball.controls[i] = Make(new[] { "Buttons", "Buttons Alt", "Pad", "Pad Alt", "Tilt" }[i], controls);
			// Only the two pads get a JoystickInstantMove with a Joystick stick.
			if (i == 2 || i == 3) {
				c.AddComponent<JoystickInstantMove>();
				Make("Stick", c.transform).AddComponent<Joystick>();
			}
			if (i == 0)
				for (int a = 0; a < 4; a++) {
					// The four arrow buttons are named after the Arrow values 0 to 3, which gives
					// the ArrowUp path the tests use.
					Button arrow = Add<Button>(c.transform, ((MobileGUIController.Arrow)a).ToString());
					arrow.gameObject.AddComponent<MobileGUIController>().arrow = (MobileGUIController.Arrow)a;
				}
			if (i == 4) {
				c.AddComponent<Animator>();
				// Calibrate calls the ball's SetupAccelerometer directly; the tilt test shows that
				// tilt does nothing until it is pressed.
				Add<Button>(c.transform, "Calibrate").onClick.AddListener(ball.SetupAccelerometer);
			}
			// Every scheme has its own Jump button; tests expect it hidden for a Normal ball and
			// shown for a Jumpy one.
			Add<Button>(c.transform, "Jump").gameObject.AddComponent<MobileGUIController>().jumpKey = true;
			c.SetActive(false);
		}

		Transform hud = Make("HUD", game).transform;
		ball.victoryButton = Add<Button>(hud, "Victory");
		Key(ball.victoryButton.transform, Keys.Victory, ball.victoryButton);
		// As with Pause, the controller's OnClick runs before this swap from the command panel to
		// the victory panel.
		ball.victoryButton.onClick.AddListener(() => { command.SetActive(false); victory.SetActive(true); });
		ball.defeatButton = Add<Button>(hud, "Defeat");
		Key(ball.defeatButton.transform, Keys.Fail, ball.defeatButton);
		ball.defeatButton.onClick.AddListener(() => { command.SetActive(false); defeat.SetActive(true); });
		Add<Image>(hud, "BallType");
		ball.gems = new[] { Add<Image>(hud, "Gem 1"), Add<Image>(hud, "Gem 2"), Add<Image>(hud, "Gem 3") };
		ball.puzzle = Add<Image>(hud, "Puzzle");
		// Gem and puzzle icons start at alpha 0.2; the pickup test expects them above 0.9 once
		// collected.
		foreach (Image i in ball.gems.Concat(new[] { ball.puzzle })) i.color = new Color(1, 1, 1, 0.2f);
		ball.recordIcon = Make("Record", hud);
		ball.recordIcon.SetActive(false);
		ball.loadingView = Make("Loading View", hud);
		ball.loadingView.SetActive(false);
		loading.onClick.AddListener(() => ball.loadingView.SetActive(true));
		ball.commandPanel = command;
		ball.pausePanel = pausePanel;
		// The AdsController gets its restart button, a sibling in the HUD, through a field; tests
		// expect that button hidden until a checkpoint is reached.
		AdsController ads = Make("Checkpoint Ads", hud).AddComponent<AdsController>();
		ads.checkpointRestartButton = Add<Button>(hud, "Checkpoint Restart");
	}

	// Child indices are the ones VictoryPanelController reads; standard parts start shown, the rest hidden.
	void BuildVictoryPanel (Transform panel) {
		VictoryPanelController v = panel.gameObject.AddComponent<VictoryPanelController>();
		v.vicoryElementInAnim = new AnimationClip("In", 0.5f);
		v.vicoryElementOutAnim = new AnimationClip("Out", 0.5f);
		Make("Background", panel);
		Transform content = Make("Content", panel).transform;
		Button menu = Add<Button>(panel, "Menu");
		Key(menu.transform, Keys.Exit, menu);
		// Headers, Cores and Controls each hold a Standard, a World and a Ball element in that
		// order, except that Cores starts with Stars.
		Transform headers = Make("Headers", content).transform, cores = Make("Cores", content).transform, buttons = Make("Controls", content).transform;

		Transform std = Element(headers, "Standard", true);
		Make("Label", Make("Level Row", std).transform);
		// std's child 0 is Level Row, so the Level text sits beside that row's Label.
		Add<Text>(std.GetChild(0), "Level");
		Transform timeRow = Make("Time Row", std).transform;
		Make("Label", timeRow);
		Add<Text>(timeRow, "Time");
		Make("New Best", timeRow);
		Transform world = Element(headers, "World", false);
		Add<Text>(world, "Name").gameObject.AddComponent<LeanLocalizedText>();
		Add<Text>(Make("Req", Make("Requirement", world).transform).transform, "Stars");
		Transform ballHeader = Element(headers, "Ball", false);
		Add<Text>(ballHeader, "Name").gameObject.AddComponent<LeanLocalizedText>();
		Transform req = Make("Requirement", ballHeader).transform;
		Add<Text>(Make("Standard", req).transform, "Stars");
		Transform special = Make("Special", req).transform;
		for (int i = 0; i < 4; i++) Add<Image>(special, "Icon " + i);

		Transform stars = Element(cores, "Stars", true);
		for (int i = 0; i < 3; i++) {
			Transform s = Make("Star " + (i + 1), stars).transform;
			s.gameObject.AddComponent<CanvasGroup>();
			Add<Image>(s, "Icon");
			// Only the first star gets the A and B parts and the Target text.
			if (i == 0) { Make("A", s); Make("B", s); Add<Text>(s, "Target"); }
		}
		Transform worldCore = Element(cores, "World", false), ballCore = Element(cores, "Ball", false);
		Make("Frame", worldCore);
		Add<Image>(worldCore, "Icon");
		Make("Frame", ballCore);
		Add<Image>(Make("Holder", ballCore).transform, "Icon");

		Transform stdButtons = Element(buttons, "Standard", false);
		Add<Image>(Make("Done", stdButtons).transform, "Color").color = Color.red;
		Button next = Add<Button>(stdButtons, "Next Level");
		Key(next.transform, Keys.NextLevel, next);
		Transform worldButtons = Element(buttons, "World", false);
		// The World buttons call GoToWorld and ContinueWorld on the panel's controller; the Ball
		// buttons below do the same with SetBall and ContinueBall.
		Add<Button>(worldButtons, "Go").onClick.AddListener(v.GoToWorld);
		Add<Button>(worldButtons, "Continue").onClick.AddListener(v.ContinueWorld);
		Transform ballButtons = Element(buttons, "Ball", false);
		Add<Button>(ballButtons, "Select").onClick.AddListener(v.SetBall);
		Add<Button>(ballButtons, "Continue").onClick.AddListener(v.ContinueBall);
	}

	/// <summary>
	/// Each element carries an Animation and starts shown or hidden according to shown.
	/// </summary>
	static Transform Element (Transform parent, string name, bool shown) {
		GameObject e = Make(name, parent);
		e.AddComponent<Animation>();
		e.SetActive(shown);
		return e.transform;
	}

	/// <summary>
	/// Adds a PauseGUIController for key that shares the scene's mixer, wires it to the button when
	/// there is one, and returns it so callers can set more fields.
	/// </summary>
	PauseGUIController Key (Transform on, Keys key, Button button) {
		PauseGUIController p = on.gameObject.AddComponent<PauseGUIController>();
		p.key = key;
		p.audioMixer = mixer;
		if (button != null) button.onClick.AddListener(p.OnClick);
		return p;
	}

	/// <summary>
	/// The object's tag and name are both tag, and its pickup sound is a 0.5 s clip of that name
	/// that waits to be played; the trigger sphere is what Enter stands in for.
	/// </summary>
	static GameObject Pickup (Transform parent, string tag, Vector3 position) {
		GameObject p = Make(tag, parent);
		p.tag = tag;
		p.transform.position = position;
		p.AddComponent<MeshRenderer>();
		p.AddComponent<SphereCollider>().isTrigger = true;
		AudioSource a = p.AddComponent<AudioSource>();
		a.playOnAwake = false;
		a.clip = new AudioClip(tag, 0.5f);
		Make("Shadow", p.transform).AddComponent<Projector>();
		Make("Sparkle", p.transform).AddComponent<ParticleSystem>();
		return p;
	}

	static T Add<T> (Transform parent, string name) where T : Component { return Make(name, parent).AddComponent<T>(); }
	/// <summary>
	/// Passing false keeps the local transform values; the child stays switched on itself and
	/// follows its root.
	/// </summary>
	static GameObject Make (string name, Transform parent) {
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}
	/// <summary>
	/// Roots start switched off, so nothing in a tree runs until Boot, Load or a test switches the
	/// root on.
	/// </summary>
	static GameObject Make (string name) {
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}
}
