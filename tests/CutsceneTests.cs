/*
 * Checks the intro, outro and ending cutscene behaviours through a simulated player loop. Static
 * builders assemble each piece of a scene (bodies, pressure plates, tunnels, machines, the intro
 * camera and its panels). Roots then passes the distinct root objects to Activate. Each test
 * advances time with Step or PlayerLoop.Run, delivers trigger and collision events with
 * SendMessage, and asserts on animator triggers, played clips, kinematic flags, loaded scenes and
 * saved settings. Timings are checked by bracketing: one state is asserted just before an expected
 * moment and the next just after it. Shared state such as SettingsData, PlayerPrefs and
 * Time.timeScale is set at the start of each test that relies on it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Phase = OutroController.Phase;

public class CutsceneTests : World {
	/// <summary>
	/// One mixer is shared by the outro and ending builders; the ending test reads SFXVol back from
	/// it.
	/// </summary>
	readonly AudioMixer mixer = new AudioMixer();

	static AudioClip Clip (string name) { return new AudioClip(name, 1); }

	// A root body as the scene has it: a sphere collider on a rigidbody, and a renderer.
	static Collider Body (string name, string tag = "Untagged") {
		// Each body is its own root, so Roots can activate it directly; tests reach its rigidbody
		// through attachedRigidbody.
		GameObject go = Make(name);
		go.tag = tag;
		go.AddComponent<MeshRenderer>();
		go.AddComponent<Rigidbody>();
		return go.AddComponent<SphereCollider>();
	}

	static AudioSource Source (GameObject go) {
		AudioSource a = go.AddComponent<AudioSource>();
		// Sources are built silent on awake, so the clip lists asserted later hold only what the
		// cutscene code plays.
		a.playOnAwake = false;
		return a;
	}

	// A pressure plate with the indicator at its parent's child 2, as ButtonController reads it.
	static ButtonController Plate (bool activated = false) {
		// The Plate is child 0 of the root, Base child 1 and Indicator child 2, with Glow under
		// Indicator. The plate gets one symbol material and no mechanisms.
		GameObject root = Make("Button");
		ButtonController b = Make("Plate", root.transform).AddComponent<ButtonController>();
		b.gameObject.AddComponent<Animation>();
		Source(b.gameObject);
		b.activated = activated;
		b.symbolMaterials = new List<Material> { new Material() };
		b.mechanisms = new List<GameObject>();
		Make("Base", root.transform);
		Make("Glow", Make("Indicator", root.transform).AddComponent<MeshRenderer>().transform).AddComponent<MeshRenderer>();
		return b;
	}

	static AITunnelController Tunnel () {
		AITunnelController t = Make("Tunnel").AddComponent<AITunnelController>();
		// Tunnels start off, so tests can assert that a cutscene switches them on.
		t.activated = false;
		return t;
	}

	/// <summary>
	/// Builds one WorldData entry per flag: Save(true, true, false) gives three worlds with the
	/// first two friends saved.
	/// </summary>
	static SaveController Save (params bool[] friendsSaved) {
		GameObject game = Make("Game");
		SaveController save = game.AddComponent<SaveController>();
		save.audioMixer = new AudioMixer();
		save.saveData = new SaveData();
		save.saveVersion = 2;
		game.AddComponent<WorldData>().worldsList = friendsSaved.Select(f => new WorldData.World { friendSaved = f }).ToList();
		Activate(game);
		return save;
	}

	static void Roots (params Component[] parts) {
		// Distinct keeps a root that several passed components share from being activated twice.
		Activate(parts.Select(p => p.transform.root.gameObject).Distinct().ToArray());
	}

	// ---- Intro cutscenes ----

	// The game intro on a level's ball: the intro camera, its panels (command view, control picker)
	// and the mega door.
	static IntroCameraController Intro (LevelScene s) {
		s.ball.cutscene = true;
		GameObject canvas = Make("Intro Canvas");
		PanelManager panels = Make("Panels", canvas.transform).AddComponent<PanelManager>();
		panels.panelInTransition = new AnimationClip("In", 0.5f);
		panels.panelOutTransition = new AnimationClip("Out", 0.5f);
		panels.panelInAltTransition = new AnimationClip("In Alt", 0.5f);
		panels.panelOutAltTransition = new AnimationClip("Out Alt", 0.5f);
		// The command view gets Pause, Spacer and Test Controls in that order. The picker holds a
		// Title and a Body with the icon, the name, a row with the Set button, and the
		// description.
		GameObject command = Make("Command", panels.transform), picker = Make("Controls", panels.transform);
		foreach (string n in new[] { "Pause", "Spacer", "Test Controls" }) Make(n, command.transform);
		command.AddComponent<Animation>();
		picker.AddComponent<Animation>();
		Make("Title", picker.transform);
		Transform body = Make("Body", picker.transform).transform;
		IntroCameraController intro = Camera.main.gameObject.AddComponent<IntroCameraController>();
		intro.controlsIcon = Make("Icon", body).AddComponent<Image>();
		intro.controlTypeText = Make("Name", body).AddComponent<Text>().gameObject.AddComponent<Lean.LeanLocalizedText>();
		Make("Set", Make("Row", body).transform).AddComponent<Button>().onClick.AddListener(intro.SetControls);
		intro.controlDescriptionText = Make("Description", body).AddComponent<Text>().gameObject.AddComponent<Lean.LeanLocalizedText>();
		// The picker starts hidden, so tests can see whether the intro brings it up.
		picker.SetActive(false);
		// Six entries per array, each named by its index, so a test reads the chosen scheme from
		// the names shown.
		intro.controlsSprites = Enumerable.Range(0, 6).Select(i => new Sprite { name = "Scheme " + i }).ToArray();
		intro.controlNamePhrases = Enumerable.Range(0, 6).Select(i => "Name " + i).ToArray();
		intro.controlDescritionPhrases = Enumerable.Range(0, 6).Select(i => "Description " + i).ToArray();
		intro.ball = s.ball.gameObject;
		intro.audioMixer = s.mixer;
		intro.introCameraTarget = Make("Camera Target", canvas.transform).transform;
		// The pan target sits at (0, 3, -4); the game-intro test expects the camera to settle half
		// a unit above it.
		intro.introCameraTarget.position = new Vector3(0, 3, -4);
		intro.megaDoor = Make("Mega Door", canvas.transform).AddComponent<Animator>();
		intro.introStartView = Make("Start View", canvas.transform);
		intro.introCommandView = command;
		intro.introControlsView = picker;
		intro.transform.position = new Vector3(0, 10, -10);
		Activate(canvas);
		return intro;
	}

	[Fact]
	public void IntroOpensTheDoorsPansToTheBallHandsOverAndStopsTrackingAtTheTrigger () {
		// ControlsSet = 1 skips the control picker, so the full game intro plays.
		PlayerPrefs.SetInt("ControlsSet", 1);
		LevelScene s = LevelScene.Build(control: 1);
		IntroCameraController intro = Intro(s);
		IntroDeactivateCameraTracking stop = Make("Stop Tracking").AddComponent<IntroDeactivateCameraTracking>();
		Activate(stop.gameObject);
		// The door trigger is bracketed: none at 3.9 s, exactly one OpenDoors by 4.1 s, with the
		// ball held kinematic until then.
		PlayerLoop.Run(3.9f);
		Assert.Empty(intro.megaDoor.Triggers);
		Assert.True(s.body.isKinematic);
		PlayerLoop.Run(0.2f);
		Assert.Equal("OpenDoors", intro.megaDoor.Triggers.Single());
		PlayerLoop.Run(1f);
		Vector3 atBall = intro.transform.position;
		// One second later the camera should be within 0.05 of (0, 3.5, -4), the sequence marked
		// skippable, the ball freed and control scheme 1 shown.
		Assert.True(Vector3.Distance(new Vector3(0, 3.5f, -4), atBall) < 0.05f);
		Assert.True(SettingsData.skipSequence);
		Assert.False(s.body.isKinematic);
		Assert.True(s.ball.controls[1].activeSelf);
		// After the stop-tracking trigger, moving the ball and running ten steps must leave the
		// camera where it was.
		s.Enter(stop);
		s.ball.transform.position = new Vector3(0, 0.5f, 5);
		Step(10);
		Assert.False(intro.trackBall);
		Assert.Equal(atBall, intro.transform.position);
	}

	[Fact]
	public void WorldIntroFreesTheBallThenOpensItsDoorsAndShowsTheControls () {
		LevelScene s = LevelScene.Build(control: 0);
		IntroCameraController intro = Intro(s);
		// A world intro rather than the game intro, with a pressure plate standing in for the
		// cutscene doors.
		intro.isGameIntro = false;
		intro.cutsceneDoors = Plate();
		Roots(intro.cutsceneDoors);
		// The ball is expected to be freed between 1.9 and 2.1 s, and the doors and scheme-0
		// controls to follow by 4.1 s.
		PlayerLoop.Run(1.9f);
		Assert.True(s.body.isKinematic);
		PlayerLoop.Run(0.2f);
		Assert.False(s.body.isKinematic);
		Assert.False(intro.cutsceneDoors.activated);
		Assert.False(s.ball.controls[0].activeSelf);
		PlayerLoop.Run(2f);
		Assert.True(intro.cutsceneDoors.activated);
		Assert.True(s.ball.controls[0].activeSelf);
	}

	[Fact]
	public void WithNoControlsSetThePickerStopsTimeUntilSetControlsSavesTheScheme () {
		LevelScene s = LevelScene.Build(control: 1);
		// No ControlsSet pref plus a skippable sequence takes the control-picker path.
		SettingsData.skipSequence = true;
		IntroCameraController intro = Intro(s);
		Step();
		Assert.True(s.ball.controlChoiceShown);
		Assert.Equal("Scheme 1", intro.controlsIcon.sprite.name);
		// Time keeps running at 0.7 s and is stopped by 0.9 s, with the picker shown and the ball
		// held.
		PlayerLoop.Run(0.7f);
		Assert.Equal(1f, Time.timeScale);
		PlayerLoop.Run(0.2f);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(intro.introControlsView.activeSelf);
		Assert.True(s.body.isKinematic);
		// Next moves the scheme from 1 to 2; Set is expected to save 2 to both PlayerPrefs and
		// SettingsData, restart time and free the ball.
		intro.ChangeControl(true);
		intro.introControlsView.GetComponentInChildren<Button>().onClick.Invoke();
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1, PlayerPrefs.GetInt("ControlsSet"));
		Assert.Equal(2, PlayerPrefs.GetInt("ControlScheme"));
		Assert.Equal(2, SettingsData.control);
		Assert.False(s.ball.controlChoiceShown);
		Assert.False(s.body.isKinematic);
		Assert.True(s.ball.controls[2].activeSelf);
		// About 0.6 s later the picker is expected to have given way to the command view.
		PlayerLoop.Run(0.6f);
		Assert.True(intro.introCommandView.activeSelf);
		Assert.False(intro.introControlsView.activeSelf);
	}

	[Fact]
	public void ChangeControlSkipsTiltWithoutAnAccelerometerAndWrapsBothWays () {
		// The test starts on scheme 3 with no accelerometer, so scheme 4 has to be skipped.
		LevelScene s = LevelScene.Build(control: 3);
		SettingsData.skipSequence = true;
		SystemInfo.supportsAccelerometer = false;
		IntroCameraController intro = Intro(s);
		Step();
		List<string> shown = new List<string>();
		foreach (bool next in new[] { true, true, false, false }) {
			intro.ChangeControl(next);
			shown.Add(intro.controlsIcon.sprite.name + "/" + intro.controlTypeText.PhraseName + "/" + intro.controlDescriptionText.PhraseName);
		}
		// Trace: next from 3 skips 4 to give 5, next wraps to 0, previous wraps to 5, previous
		// skips 4 back to 3. Icon, name and description must all agree each time.
		Assert.Equal(new[] { 5, 0, 5, 3 }.Select(i => "Scheme " + i + "/Name " + i + "/Description " + i), shown);
	}

	static IntroConveyorController Conveyor (float introDelay) {
		GameObject cam = Make("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// The belt reads only the camera script's delay; the camera script itself is tested below.
		IntroCameraController intro = cam.AddComponent<IntroCameraController>();
		intro.introDelay = introDelay;
		// Disabled, so only the introDelay field is live for the belt to read.
		intro.enabled = false;
		GameObject belt = Make("Belt");
		belt.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "Belt" };
		Source(belt).clip = Clip("Belt");
		IntroConveyorController c = belt.AddComponent<IntroConveyorController>();
		c.mainConveyor = true;
		c.tubie = Body("Tubie").attachedRigidbody;
		c.pyramidie = Body("Pyramidie").attachedRigidbody;
		c.lastBall = Body("Last").attachedRigidbody;
		// The three scripted balls start held, so their release can be timed.
		foreach (Rigidbody r in new[] { c.tubie, c.pyramidie, c.lastBall }) r.isKinematic = true;
		Collider bot = Body("Bot");
		// The bot starts marked as riding the conveyor, so the belt has a passenger to carry.
		bot.gameObject.AddComponent<AIBallsController>().onConveyor = true;
		c.introAIBalls = new[] { bot.gameObject };
		Activate(cam, belt, bot.gameObject, c.tubie.gameObject, c.pyramidie.gameObject, c.lastBall.gameObject);
		return c;
	}

	[Fact]
	public void MainConveyorRunsItsCycleCarryingTheBotsAndReleasingTheBalls () {
		IntroConveyorController c = Conveyor(2);
		GameObject bot = c.introAIBalls[0];
		// With introDelay 2 the belt is off at 1.9 s and on at 2.1 s, playing its sound, moving
		// the bot toward negative x and scrolling its texture.
		PlayerLoop.Run(1.9f);
		Assert.False(c.active);
		PlayerLoop.Run(0.2f);
		Assert.True(c.active);
		Assert.True(c.GetComponent<AudioSource>().isPlaying);
		Assert.True(bot.transform.position.x < 0);
		Assert.True(c.GetComponent<MeshRenderer>().materials[0].GetTextureOffset("_MainTex").x > 0);
		// Further checkpoints: off at 4.1 s, on again at 9.1 s with the last ball released, Tubie
		// and Pyramidie released by 18.1 s, and off with the last ball hidden by 40.1 s.
		PlayerLoop.Run(2f);
		Assert.False(c.active);
		PlayerLoop.Run(5f);
		Assert.True(c.active);
		Assert.False(c.lastBall.isKinematic);
		Assert.True(c.tubie.isKinematic);
		PlayerLoop.Run(9f);
		Assert.False(c.tubie.isKinematic);
		Assert.False(c.pyramidie.isKinematic);
		PlayerLoop.Run(22f);
		Assert.False(c.active);
		Assert.False(c.lastBall.gameObject.activeSelf);
	}

	[Fact]
	public void ReplayedIntroHidesTheScriptedBallsAndKeepsTheBeltOff () {
		// With the sequence skippable, the scripted balls and bot are expected to be hidden and
		// the belt never to start.
		SettingsData.skipSequence = true;
		IntroConveyorController c = Conveyor(2);
		PlayerLoop.Run(3f);
		Assert.False(c.active);
		Assert.All(new[] { c.tubie.gameObject, c.pyramidie.gameObject, c.lastBall.gameObject, c.introAIBalls[0] }, g => Assert.False(g.activeSelf));
	}

	[Fact]
	public void ScannerPassesTheBallItEjectsAndFailsTheOther () {
		GameObject scanner = Make("Scanner");
		Animator anim = scanner.AddComponent<Animator>();
		AudioSource audio = Source(scanner);
		IntroScannerController scan = scanner.AddComponent<IntroScannerController>();
		scan.scanOKSound = Clip("OK");
		scan.scanFailedSound = Clip("Failed");
		Collider player = Body("Ball", "Player"), friend = Body("Friend", "Friend");
		Roots(scan, player, friend);
		Step();
		// Trigger events are delivered by message with the entering collider, so the tag decides
		// the outcome.
		scanner.SendMessage("OnTriggerEnter", player);
		Assert.True(anim.GetBool("ScanOK"));
		scanner.SendMessage("OnTriggerExit", player);
		scanner.SendMessage("OnTriggerEnter", friend);
		// A Friend clears ScanOK and sets ScanFailed, and the OK and Failed clips play in that
		// order.
		Assert.False(anim.GetBool("ScanOK"));
		Assert.True(anim.GetBool("ScanFailed"));
		Assert.Equal(new[] { "OK", "Failed" }, audio.Played.Select(p => p.name));
	}

	[Fact]
	public void CageDisarmsForThePlayerAndArmsItsPusherForTheFriend () {
		GameObject cage = Make("Cage");
		Animator anim = cage.AddComponent<Animator>();
		Source(cage);
		IntroCageController c = cage.AddComponent<IntroCageController>();
		// Three filler parts put Mechanism at child index 3, holding the Pusher (with its
		// Cylinder) and then Base.
		for (int i = 0; i < 3; i++) Make("Part", cage.transform);
		Transform mechanism = Make("Mechanism", cage.transform).transform;
		GameObject pusher = Make("Pusher", mechanism);
		Source(pusher);
		Make("Cylinder", pusher.transform);
		Make("Base", mechanism);
		c.movementSound = Clip("Move");
		Collider player = Body("Ball", "Player"), friend = Body("Friend", "Friend");
		// The friend starts rotation-locked, so the cage can be seen to free it.
		friend.attachedRigidbody.freezeRotation = true;
		Roots(c, player, friend);
		Step();
		cage.SendMessage("OnTriggerEnter", player);
		Assert.True(anim.GetBool("cageDisarmed"));
		cage.SendMessage("OnTriggerExit", player);
		Assert.False(anim.GetBool("cageDisarmed"));
		cage.SendMessage("OnTriggerEnter", friend);
		Assert.True(anim.GetBool("cageArmed"));
		Assert.False(friend.attachedRigidbody.freezeRotation);
		PlayerLoop.Run(1f);
		// Checked to two decimals: the pusher reaches z = 1 with its cylinder scaled to 3 after 1
		// s.
		Assert.Equal(1f, pusher.transform.position.z, 2);
		Assert.Equal(3f, pusher.transform.GetChild(0).localScale.z, 2);
		// The pusher is back at z = 0 after another 4.2 s.
		PlayerLoop.Run(4.2f);
		Assert.Equal(0f, pusher.transform.position.z, 2);
		// extendDelay later it extends again: the pusher loops.
		PlayerLoop.Run(2.2f);
		Assert.Equal(1f, pusher.transform.position.z, 2);
	}

	// A machine with its snap point at child `center` and its light (with a glow) right after it.
	static T Machine<T> (string name, int center, float x) where T : Component {
		GameObject m = Make(name);
		m.transform.position = new Vector3(x, 0, 0);
		m.AddComponent<Animator>();
		Source(m);
		// With `center` filler parts first, Center lands at child index `center` and Light at
		// `center` + 1: for the stamper that is 5 and 6.
		for (int i = 0; i < center; i++) Make("Part", m.transform);
		Make("Center", m.transform);
		Make("Glow", Make("Light", m.transform).AddComponent<MeshRenderer>().transform).AddComponent<MeshRenderer>();
		return m.AddComponent<T>();
	}

	[Fact]
	public void StamperDrainsTheHeartAndTheExtractorRestartsIt () {
		GameObject container = Make("Heart Container");
		Make("Glass", container.transform);
		Transform fill = Make("Fill", container.transform).transform;
		Animator heart = Make("Heart", container.transform).AddComponent<Animator>();
		// The stamper sits at x = 1 and the extractor at x = 4; the ball is expected to end at the
		// extractor's x.
		IntroStamperController stamper = Machine<IntroStamperController>("Stamper", 5, 1);
		stamper.mode = IntroStamperController.Mode.Malfunction;
		stamper.isIntro = true;
		stamper.HeartContainer = container;
		stamper.colorOn = Color.green;
		IntroExtractorController extractor = Machine<IntroExtractorController>("Extractor", 4, 4);
		extractor.isIntro = true;
		extractor.HeartContainer = container;
		// The extractor is set to fill the heart from 0.75 back to 1.
		extractor.currentLevel = 0.75f;
		extractor.newLevel = 1f;
		Collider ball = Body("Ball", "Player");
		Roots(stamper, extractor, ball, heart);
		Step();
		stamper.SendMessage("OnTriggerEnter", ball);
		// Within 3.5 s of the stamper, the heart gets Move then Stop, the fill drains below 0.05,
		// the indicator turns colorOn and the extractor's glow lights.
		PlayerLoop.Run(3.5f);
		Assert.Equal(new[] { "Move", "Stop" }, heart.Triggers);
		Assert.True(fill.localScale.z < 0.05f);
		Assert.Equal(Color.green, stamper.indicator.material.color);
		Assert.True(Get<MeshRenderer>(extractor, "glow").enabled);
		extractor.SendMessage("OnTriggerEnter", ball);
		// Within 3.5 s of the extractor, the heart moves again, the fill passes 0.95, both glows
		// go out and the ball is left free at x ≈ 4.
		PlayerLoop.Run(3.5f);
		Assert.Equal("Move", heart.Triggers.Last());
		Assert.True(fill.localScale.z > 0.95f);
		Assert.False(stamper.glow.enabled);
		Assert.False(Get<MeshRenderer>(extractor, "glow").enabled);
		Assert.Equal(4f, ball.transform.position.x, 1);
		Assert.False(ball.attachedRigidbody.isKinematic);
	}

	[Fact]
	public void BotsTriggerSendsTheBotsInOpensBothTunnelsAndClosesTheDoors () {
		IntroActivateAI ai = Make("Trigger").AddComponent<IntroActivateAI>();
		ai.affectedAI = IntroActivateAI.AffectedAI.Bots;
		ai.ballsTunnel = Tunnel();
		ai.ballsTunnel2 = Tunnel();
		ai.ballsDoors = Make("Doors").AddComponent<Animator>();
		Collider bot = Body("Bot 1"), player = Body("Ball", "Player");
		AudioSource sad = Source(bot.gameObject);
		AIBallsController botAI = bot.gameObject.AddComponent<AIBallsController>();
		botAI.onConveyor = true;
		botAI.sadSound = Clip("Sad");
		ai.aiBalls = new[] { botAI };
		Roots(ai, ai.ballsTunnel, ai.ballsTunnel2, ai.ballsDoors, bot, player);
		Step();
		ai.SendMessage("OnTriggerEnter", player);
		// After 2.1 s the bot jumps with one Sad clip and only the first tunnel is on. The second
		// tunnel follows by 3.1 s and the doors get a single CloseDoors by 5.1 s.
		PlayerLoop.Run(2.1f);
		Assert.True(botAI.jumping);
		Assert.Equal("Sad", sad.Played.Single().name);
		Assert.True(ai.ballsTunnel.activated);
		Assert.False(ai.ballsTunnel2.activated);
		PlayerLoop.Run(1f);
		Assert.True(ai.ballsTunnel2.activated);
		Assert.Empty(ai.ballsDoors.Triggers);
		PlayerLoop.Run(2f);
		Assert.Equal("CloseDoors", ai.ballsDoors.Triggers.Single());
		// Enter then stay on the tunnel is expected to take the bot off the conveyor and push it
		// toward positive x.
		ai.ballsTunnel.SendMessage("OnCollisionEnter", new Collision(bot, Vector3.zero));
		ai.ballsTunnel.SendMessage("OnCollisionStay", new Collision(bot, Vector3.zero));
		Assert.True(botAI.offConveyor);
		Assert.True(bot.attachedRigidbody.velocity.x > 0);
	}

	[Fact]
	public void HedrieIsReleasedOpensTheHatchAlertsAndShattersOnTheFloor () {
		IntroActivateAI ai = Make("Trigger").AddComponent<IntroActivateAI>();
		Collider hedrie = Body("Hedrie"), player = Body("Ball", "Player"), floor = Body("Ground", "Floor");
		ai.hedrieRigidbody = hedrie.attachedRigidbody;
		// Hedrie starts held, so its release by the trigger is visible.
		hedrie.attachedRigidbody.isKinematic = true;
		AudioSource voice = Source(hedrie.gameObject);
		IntroFriendController friend = hedrie.gameObject.AddComponent<IntroFriendController>();
		friend.hedrieAlert = Clip("Alert");
		friend.friendBreaking = Clip("Breaking");
		friend.brokenFriend = Make("Broken Hedrie");
		friend.brokenFriend.AddComponent<Rigidbody>();
		friend.brokenFriend.AddComponent<FracturedObject>();
		GameObject chunk = Make("Chunk", friend.brokenFriend.transform);
		chunk.AddComponent<MeshRenderer>();
		chunk.AddComponent<FracturedChunk>();
		IntroAIPlayerRelease release = Make("Release").AddComponent<IntroAIPlayerRelease>();
		release.hatchButton = Plate();
		IntroAIEscapeController escape = Make("Escape").AddComponent<IntroAIEscapeController>();
		escape.affectedTunnelFloor = Tunnel();
		escape.affectedFriend = friend;
		Roots(ai, player, floor, friend.brokenFriend.transform, release, release.hatchButton, escape, escape.affectedTunnelFloor, hedrie);
		Step();
		// Hedrie is expected to be hidden after the first step, until the player reaches the
		// trigger.
		Assert.False(hedrie.gameObject.activeSelf);
		ai.SendMessage("OnTriggerEnter", player);
		Step();
		Assert.True(hedrie.gameObject.activeSelf);
		Assert.False(hedrie.attachedRigidbody.isKinematic);
		// The hatch must stay shut for the first two entries and open only on the third.
		for (int i = 0; i < 3; i++) {
			Assert.False(release.hatchButton.activated);
			release.SendMessage("OnTriggerEnter", hedrie);
		}
		Assert.True(release.hatchButton.activated);
		escape.SendMessage("OnCollisionEnter", new Collision(hedrie, Vector3.zero));
		Assert.True(escape.affectedTunnelFloor.activated);
		// Hitting the Floor is expected to hide Hedrie's renderer, detach the chunk, and play
		// Alert then Breaking. By 7.1 s Hedrie is destroyed, which Unity's == null reports.
		hedrie.SendMessage("OnCollisionEnter", new Collision(floor, Vector3.down));
		Assert.False(hedrie.GetComponent<MeshRenderer>().enabled);
		Assert.Null(chunk.transform.parent);
		Assert.Equal(new[] { "Alert", "Breaking" }, voice.Played.Select(p => p.name));
		PlayerLoop.Run(7.1f);
		Assert.True(hedrie == null);
	}

	[Fact]
	public void FriendsSavedSoFarShowAndTheLastWorldsFriendJumpsIn () {
		PlayerLoop.SetScenesInBuild("World 3 Intro");
		// First two friends saved, third not.
		Save(true, true, false);
		IntroActivateFriend trigger = Make("Trigger").AddComponent<IntroActivateFriend>();
		trigger.friends = new[] { Make("Friend 1"), Make("Friend 2"), Make("Friend 3") };
		Collider friend = Body("Friend", "Friend"), player = Body("Ball", "Player");
		trigger.friend = friend.attachedRigidbody;
		friend.attachedRigidbody.isKinematic = true;
		AudioSource voice = Source(friend.gameObject);
		friend.gameObject.AddComponent<FriendController>().friendBye = Clip("Bye");
		Roots(trigger, friend, player);
		Step();
		// Friend 2 is shown and Friend 3 hidden, and the friend body stays hidden until the player
		// enters.
		Assert.True(trigger.friends[1].activeSelf);
		Assert.False(trigger.friends[2].activeSelf);
		Assert.False(friend.gameObject.activeSelf);
		trigger.SendMessage("OnTriggerEnter", player);
		Assert.True(friend.gameObject.activeSelf);
		Assert.False(friend.attachedRigidbody.isKinematic);
		// On entry the friend is freed, spun and says Bye once.
		Assert.NotEqual(Vector3.zero, friend.attachedRigidbody.angularVelocity);
		Assert.Equal("Bye", voice.Played.Single().name);
	}

	[Fact]
	public void IntroPropsPushResetAndKeepBodiesAwake () {
		Collider heart = Body("Heart"), end = Body("End"), crate = Body("Crate"), player = Body("Ball", "Player");
		heart.gameObject.AddComponent<IntroHeartReseter>();
		heart.gameObject.AddComponent<IntroPreventSleep>();
		IntroSlopeController slope = Make("Slope").AddComponent<IntroSlopeController>();
		IntroPipeController pipe = Make("Pipe").AddComponent<IntroPipeController>();
		// The heart's start height, to which the reset is expected to return it with zero
		// velocity.
		heart.transform.position = new Vector3(0, 2, 0);
		Roots(heart, end, crate, player, slope, pipe);
		Step();
		heart.attachedRigidbody.velocity = Vector3.one;
		heart.transform.position = Vector3.zero;
		heart.SendMessage("OnTriggerEnter", end);
		Assert.Equal(new Vector3(0, 2, 0), heart.transform.position);
		Assert.Equal(Vector3.zero, heart.attachedRigidbody.velocity);
		// A sleeping heart is expected to be woken within one step.
		heart.attachedRigidbody.Sleep();
		Step();
		Assert.False(heart.attachedRigidbody.IsSleeping());
		slope.SendMessage("OnTriggerStay", crate);
		// Expected speeds are products with 0.02: 0.1 × 0.02 = 0.002 on the slope, and on the pipe
		// 0.2 × 0.02 = 0.004 for a crate versus 20 × 0.02 = 0.4 for the player.
		Assert.Equal(0.1f * 0.02f, crate.attachedRigidbody.velocity.z, 5);
		pipe.SendMessage("OnCollisionStay", new Collision(crate, Vector3.zero));
		pipe.SendMessage("OnCollisionStay", new Collision(player, Vector3.zero));
		Assert.Equal(0.2f * 0.02f, crate.attachedRigidbody.velocity.x, 5);
		Assert.Equal(20f * 0.02f, player.attachedRigidbody.velocity.x, 5);
	}

	// ---- Outro and endings ----

	OutroController Outro (Phase phase, int tunnels) {
		OutroController o = Make("Outro " + phase).AddComponent<OutroController>();
		o.phase = phase;
		o.affectedAITunnels = Enumerable.Range(0, tunnels).Select(i => Tunnel()).ToArray();
		// The door plate starts activated only for the bots-leaving phase, which is expected to
		// close it.
		o.doorButton = Plate(phase == Phase.Ending2BotsLeave);
		o.endingButton = Make("Ending Button").AddComponent<Button>();
		Roots(new Component[] { o, o.doorButton, o.endingButton }.Concat(o.affectedAITunnels).ToArray());
		return o;
	}

	[Fact]
	public void ConveyorAccessOpensOnceAndTheLastStepClosesTheDoor () {
		OutroController open = Outro(Phase.OpenConveyorAccess, 2);
		OutroController close = Outro(Phase.CloseConveyorDoor, 0);
		// Both phases share one door plate, so the close step acts on the door the open step
		// raised.
		close.doorButton = open.doorButton;
		Collider player = Body("Ball", "Player");
		Roots(player);
		Step();
		open.SendMessage("OnTriggerEnter", player);
		Assert.True(open.doorButton.activated);
		Assert.All(open.affectedAITunnels, t => Assert.True(t.activated));
		// Switching a tunnel off and re-entering shows the opening happens only once.
		open.affectedAITunnels[0].activated = false;
		open.SendMessage("OnTriggerEnter", player);
		Assert.False(open.affectedAITunnels[0].activated);
		close.SendMessage("OnTriggerEnter", player);
		Assert.False(open.doorButton.activated);
		Assert.False(open.doorButton.glow.enabled);
	}

	[Fact]
	public void FinalDoorsWithFewerThanThreeFriendsOpenTheFirstTunnelAndTheLasers () {
		// Two friends saved out of five, which is fewer than three.
		Save(true, true, false, false, false);
		OutroController o = Outro(Phase.OpenFinalDoors, 2);
		o.megaDoor = Make("Mega Door").AddComponent<Animator>();
		GameObject laser = Make("Laser");
		laser.AddComponent<MeshRenderer>();
		BoxCollider fence = laser.AddComponent<BoxCollider>();
		Source(laser);
		o.lasers = new[] { laser };
		laser.AddComponent<LaserFenceController>();
		Collider player = Body("Ball", "Player");
		Roots(o.megaDoor, laser.transform, player);
		Step();
		// The laser fence's collider is expected to start disabled and be enabled by the
		// final-doors trigger.
		Assert.False(fence.enabled);
		o.SendMessage("OnTriggerEnter", player);
		Assert.Equal("OpenDoors", o.megaDoor.Triggers.Single());
		Assert.True(o.doorButton.activated);
		Assert.True(o.affectedAITunnels[0].activated);
		Assert.False(o.affectedAITunnels[1].activated);
		Assert.True(laser.GetComponent<LaserFenceController>().active);
		Assert.True(fence.enabled);
	}

	[Fact]
	public void BotsLeavingCloseTheDoorOnceAllSavedFriendsHaveLeft () {
		// Two friends saved: the first leaving friend keeps the door up, and the second closes it.
		Save(true, false, true, false, false);
		OutroController o = Outro(Phase.Ending2BotsLeave, 0);
		Collider friend = Body("Friend", "Friend");
		Roots(friend);
		Step();
		o.SendMessage("OnTriggerEnter", friend);
		Assert.True(o.doorButton.activated);
		o.SendMessage("OnTriggerEnter", friend);
		Assert.False(o.doorButton.activated);
	}

	[Fact]
	public void FirstEndingStopsTheBallAndLoadsEnding1 () {
		PlayerLoop.SetScenesInBuild("Outro", "Ending 1");
		OutroController o = Outro(Phase.Ending1, 0);
		int clicks = 0;
		o.endingButton.onClick.AddListener(() => clicks++);
		Collider player = Body("Ball", "Player"), friend = Body("Friend", "Friend");
		Roots(player, friend);
		Step();
		// Given a speed, so the ending can be seen to zero it.
		player.attachedRigidbody.velocity = Vector3.forward;
		o.SendMessage("OnTriggerEnter", player);
		o.SendMessage("OnTriggerEnter", friend);
		// Within 0.12 s the friend is destroyed, the ball held still and the ending button clicked
		// once; Ending 1 loads 2 s later.
		PlayerLoop.Run(0.12f);
		Assert.True(friend == null);
		Assert.True(player.attachedRigidbody.isKinematic);
		Assert.Equal(Vector3.zero, player.attachedRigidbody.velocity);
		Assert.Equal(1, clicks);
		PlayerLoop.Run(2f);
		Assert.Equal("Ending 1", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void SecondEndingSendsTheBotInStopsTrackingAndLoadsEnding2 () {
		PlayerLoop.SetScenesInBuild("Outro", "Ending 2");
		OutroController o = Outro(Phase.Ending2, 1);
		int clicks = 0;
		o.endingButton.onClick.AddListener(() => clicks++);
		o.aiBall = Body("Bot").gameObject.AddComponent<AIBallsController>();
		Collider player = Body("Ball", "Player");
		GameObject cam = Make("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		IntroCameraController intro = cam.AddComponent<IntroCameraController>();
		// Set up as an ending camera, not the game intro, so the ball is free by 4.1 s.
		intro.isEnding = true;
		intro.isGameIntro = false;
		intro.ball = player.gameObject;
		intro.audioMixer = mixer;
		intro.introCameraTarget = Make("Offset", cam.transform).transform;
		Roots(o.aiBall, player, cam.transform);
		PlayerLoop.Run(4.1f);
		Assert.False(player.attachedRigidbody.isKinematic);
		o.SendMessage("OnTriggerEnter", player);
		Assert.True(o.affectedAITunnels[0].activated);
		Assert.True(o.aiBall.jumping);
		Assert.False(intro.trackBall);
		// About 2 s after the trigger the ball is held and the button clicked while still in
		// Outro; Ending 2 follows within 1.1 s.
		PlayerLoop.Run(2.02f);
		Assert.True(player.attachedRigidbody.isKinematic);
		Assert.Equal(1, clicks);
		Assert.Equal("Outro", SceneManager.GetActiveScene().name);
		PlayerLoop.Run(1.1f);
		Assert.Equal("Ending 2", SceneManager.GetActiveScene().name);
	}

	EndingController Ending (bool isEnding1, Collider ball) {
		EndingController e = Make("Ending").AddComponent<EndingController>();
		e.isEnding1 = isEnding1;
		e.audioMixer = mixer;
		Source(e.gameObject).clip = new AudioClip("Credits", 60);
		e.creditsButton = Make("Credits").AddComponent<Button>();
		// Two friend slots, matched against the worlds list given to Save.
		e.friends = new[] { Make("Friend 1"), Make("Friend 2") };
		Roots(new Component[] { e, e.creditsButton, ball, e.friends[0].transform, e.friends[1].transform });
		return e;
	}

	[Fact]
	public void EndingMarksTheOutroShownShowsCreditsFadesAndGoesBackToMenu () {
		PlayerLoop.SetScenesInBuild("Ending 1", "MainMenu");
		// One of two friends saved, so only Friend 1 is expected to show, and the outro is marked
		// shown on the first step.
		SaveController save = Save(true, false);
		Collider ball = Body("Ball", "Player");
		EndingController e = Ending(true, ball);
		int clicks = 0;
		e.creditsButton.onClick.AddListener(() => clicks++);
		Step();
		Assert.True(save.saveData.outroShown);
		Assert.True(e.friends[0].activeSelf);
		Assert.False(e.friends[1].activeSelf);
		e.SendMessage("OnTriggerEnter", ball);
		// The credits click is bracketed between 3.9 and 4.1 s. After 8.3 s more the mixer's
		// SFXVol is expected at -80.
		PlayerLoop.Run(3.9f);
		Assert.Equal(0, clicks);
		PlayerLoop.Run(0.2f);
		Assert.Equal(1, clicks);
		Assert.True(e.GetComponent<AudioSource>().isPlaying);
		PlayerLoop.Run(8.3f);
		float volume;
		Assert.True(mixer.GetFloat("SFXVol", out volume));
		Assert.Equal(-80f, volume);
		e.BackToMenu();
		// BackToMenu is expected to reach MainMenu within 2.1 s and reset worldID to -1.
		PlayerLoop.Run(2.1f);
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
		Assert.Equal(-1, SettingsData.worldID);
	}

	[Fact]
	public void SecondEndingPullsTheBallIntoPlaceBeforeTheCredits () {
		Collider ball = Body("Ball", "Player");
		// Starts one unit from the origin, so the pull into place can be measured.
		ball.transform.position = new Vector3(0, 0, 1);
		EndingController e = Ending(false, ball);
		int clicks = 0;
		e.creditsButton.onClick.AddListener(() => clicks++);
		Step();
		e.SendMessage("OnTriggerEnter", ball);
		Assert.True(ball.attachedRigidbody.isKinematic);
		// The ball is held and pulled to within 0.01 of the origin by 5 s, and the credits click
		// comes between 5 and 9 s.
		PlayerLoop.Run(5f);
		Assert.True(ball.transform.position.magnitude <= 0.01f);
		Assert.Equal(0, clicks);
		PlayerLoop.Run(4f);
		Assert.Equal(1, clicks);
	}
}
