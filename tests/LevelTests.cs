/*
 * Drives a LevelScene through PlayerLoop to check how the ball answers each control scheme, hits,
 * checkpoints, pickups, the timer and the finish. Each test builds a fresh scene and takes one
 * Step. It then feeds input through PlayerLoop's touch, axis and acceleration setters or calls the
 * scene's Hit and Enter, and it steps or runs time before asserting on the rigidbody, the canvas
 * and the save data. Velocities are compared to three decimals because each one is a whole number
 * of fixed pushes added up in floats.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.ImageEffects;
using Xunit;

/// <summary>The ball's controls, damage and checkpoints, pickups, the timer and the save at the end.</summary>
public class LevelTests : World {
	/// <summary>
	/// Path prefixes under the canvas that match the objects BuildCanvas makes.
	/// </summary>
	const string Controls = "Panels/Game/Controls/", Hud = "Panels/Game/HUD/";

	/// <summary>
	/// A touch must be added before every step to count as still held; stopping the calls is how a
	/// test lifts the finger.
	/// </summary>
	static void HeldFrames (int frames) {
		for (int i = 0; i < frames; i++) { PlayerLoop.AddTouch(Vector2.zero, TouchPhase.Stationary); Step(); }
	}

	/// <summary>
	/// A root wall at (0, 0.5, 5); Hit passes it only as the other collider, so its tag is what the
	/// tests vary.
	/// </summary>
	static Collider Wall (string tag = "Untagged") {
		GameObject wall = new GameObject("Wall") { tag = tag };
		wall.transform.position = new Vector3(0, 0.5f, 5);
		return wall.AddComponent<BoxCollider>();
	}

	/// <summary>
	/// The saved record of Level 1-1: world index 0, level index 0.
	/// </summary>
	static Level Level1 (LevelScene s) { return s.save.saveData.worlds[0].levels[0]; }

	// Buttons: a held arrow pushes the ball each physics step (7 × 1.5 × 0.02 = 0.21 m/s);
	// lifting the finger releases it through the touch failsafe.
	[Fact]
	public void HeldArrowButtonRollsTheBallUntilTheFingerLifts () {
		LevelScene s = LevelScene.Build(control: 0);
		Step();
		Assert.True(s.ball.controls[0].activeSelf);
		Assert.False(s.At(Controls + "Buttons/Jump").activeSelf);
		s.At<MobileGUIController>(Controls + "Buttons/ArrowUp").PointerEnter();
		HeldFrames(10);
		// 10 held frames × 0.21 = 2.1 m/s.
		Assert.Equal(2.1f, s.body.velocity.z, 3);
		Assert.True(s.ball.startTimer);
		Step(4);
		// 2.31 is 11 pushes: the finger is gone after the tenth frame, yet one more step still
		// pushes before BallController.up is cleared.
		Assert.Equal(2.31f, s.body.velocity.z, 3);
		Assert.False(BallController.up);
	}

	[Fact]
	public void VirtualPadRollsTheBallBeyondItsDeadZone () {
		LevelScene s = LevelScene.Build(control: 2);
		Step();
		JoystickInstantMove pad = s.At<JoystickInstantMove>(Controls + "Pad");
		// A press at (5, 0) is inside the dead zone, so five steps add nothing.
		pad.OnPointerDown(new PointerEventData(null) { position = new Vector2(5, 0) });
		Step(5);
		Assert.Equal(Vector3.zero, s.body.velocity);
		pad.OnDrag(new PointerEventData(null) { position = new Vector2(50, 0) });
		Step(10);
		// A drag to (50, 0) gives 0.105 m/s a step: 10 × 0.105 = 1.05.
		Assert.Equal(1.05f, s.body.velocity.x, 3);
		pad.OnPointerUp(null);
		Step(3);
		// The velocity is unchanged after release, so the pad stops pushing at once.
		Assert.Equal(1.05f, s.body.velocity.x, 3);
	}

	// Tilt force: sensitivity 3 × 0.5 tilt × 7 × 0.5 × 1.5 × 0.02 = 0.1575 m/s a step.
	[Fact]
	public void TiltRollsTheBallOnlyAfterCalibrationAndResumeRecalibrates () {
		LevelScene s = LevelScene.Build(control: 4);
		Step();
		Vector3 tilted = new Vector3(0.5f, 0, -0.866f);
		PlayerLoop.SetAcceleration(tilted);
		PlayerLoop.SetAxis("Horizontal", 1);
		Step(5);
		// Before calibration, neither the tilt nor the keyboard axis moves a ball on the Tilt
		// scheme.
		Assert.Equal(Vector3.zero, s.body.velocity);
		PlayerLoop.SetAxis("Horizontal", 0);
		PlayerLoop.SetAcceleration(new Vector3(0, 0, -1));
		s.At<Button>(Controls + "Tilt/Calibrate").onClick.Invoke();
		// After calibrating flat, a 0.05 tilt is too small to move the ball.
		PlayerLoop.SetAcceleration(new Vector3(0.05f, 0, -0.9987f));
		Step(5);
		Assert.Equal(Vector3.zero, s.body.velocity);
		PlayerLoop.SetAcceleration(tilted);
		Step(10);
		// 10 × 0.1575 = 1.575.
		Assert.Equal(1.575f, s.body.velocity.x, 3);
		s.At<Button>("Panels/Game/Screens/CommandPanel/Bar/Pause").onClick.Invoke();
		PlayerLoop.Run(1f);
		s.At<Button>("Panels/Game/Screens/PausePanel/ResumeButton").onClick.Invoke();
		// Resume recalibrates to the tilt held at that moment, so the same tilt now reads as level
		// and the velocity stays put.
		float held = s.body.velocity.x;
		Step(5);
		Assert.Equal(held, s.body.velocity.x, 3);
		Assert.False(s.ball.controls[4].activeSelf);
	}

	[Fact]
	public void KeyboardAxesRollTheBallWhenTheSchemeGivesNothing () {
		// On the Pad scheme with the pad untouched, the keyboard axis takes over: 10 steps × 0.21
		// = 2.1 m/s to the left.
		LevelScene s = LevelScene.Build(control: 2);
		Step();
		PlayerLoop.SetAxis("Horizontal", -1);
		Step(10);
		Assert.Equal(-2.1f, s.body.velocity.x, 3);
		Assert.True(s.ball.startTimer);
	}

	// The cap is 7 × 0.65 = 4.55 m/s; only a grounded ball is held to it.
	[Fact]
	public void AboveTheSpeedCapOnlyAnAirborneBallIsPushed () {
		LevelScene s = LevelScene.Build();
		Step();
		s.body.velocity = new Vector3(0, 0, 5);
		PlayerLoop.SetAxis("Vertical", 1);
		Step();
		// 5 m/s is above the cap and the ball is grounded, so the push is dropped.
		Assert.Equal(5f, s.body.velocity.z, 3);
		s.ball.transform.position = new Vector3(0, 3, 0);
		Step(2); // the first step still uses the ground test of the step before
		// 5.21 is 5 plus a single push of 0.21.
		Assert.Equal(5.21f, s.body.velocity.z, 3);
	}

	[Fact]
	public void JumpyBallFromTheSaveJumpsOnlyWhenGrounded () {
		LevelScene s = LevelScene.Boot();
		s.save.saveData.ballType = BallController.BallType.Jumpy;
		s.Load();
		Step();
		// A Jumpy ball breaks at damage 6 rather than the Normal ball's 5.
		Assert.Equal(6f, s.ball.minDamageToBreak, 3);
		Assert.Same(s.ball.powersIcons[0], s.At<Image>(Hud + "BallType").sprite);
		MobileGUIController jump = s.At<MobileGUIController>(Controls + "Buttons/Jump");
		Assert.True(jump.gameObject.activeInHierarchy);
		s.ball.transform.position = new Vector3(0, 3, 0);
		jump.PointerEnter();
		HeldFrames(1);
		// At y 3 the ball is off the floor, so the held jump adds nothing; back at y 0.5 the jump
		// gives 5 m/s upward.
		Assert.Equal(0f, s.body.velocity.y);
		s.ball.transform.position = new Vector3(0, 0.5f, 0);
		HeldFrames(1);
		Assert.Equal(5f, s.body.velocity.y);
	}

	// Damage is the closing speed × 1.529; 8 m/s gives 12.2, over the 5 that breaks a
	// Normal ball and the 10 that flashes grayscale.
	[Fact]
	public void HardHitBreaksTheBallAndTheDefeatPanelFollowsAfterOneAndAHalfSeconds () {
		LevelScene s = LevelScene.Build();
		Step();
		FracturedChunk[] chunks = s.brokenBall.GetComponentsInChildren<FracturedChunk>(true);
		s.Hit(Wall(), new Vector3(0, 0, -8));
		Step();
		Assert.False(s.ball.GetComponent<Renderer>().enabled);
		Assert.True(s.brokenBall.activeSelf);
		// Every chunk has been detached from the broken ball.
		Assert.All(chunks, c => Assert.Null(c.transform.parent));
		Assert.True(Camera.main.GetComponent<FadingGrayscale>().enabled);
		Assert.False(s.At<Button>("Panels/Game/Screens/CommandPanel/Bar/Pause").interactable);
		// The defeat panel appears between 1.4 s and 1.6 s after the hit.
		PlayerLoop.Run(1.4f);
		Assert.False(s.At("Panels/Game/Screens/DefeatPanel").activeSelf);
		PlayerLoop.Run(0.2f);
		Assert.True(s.At("Panels/Game/Screens/DefeatPanel").activeSelf);
		// Source 3 is the Win Lose source.
		Assert.Contains(s.ball.loseSound, s.ball.GetComponents<AudioSource>()[3].Played);
		PlayerLoop.Run(1.1f);
		float volume;
		s.mixer.GetFloat("WorldVol", out volume);
		// After 2.7 s in all, the mixer's WorldVol is -80.
		Assert.Equal(-80f, volume);
	}

	[Fact]
	public void NoDamageObjectsNeverBreakTheBall () {
		LevelScene s = LevelScene.Build();
		Step();
		// 20 m/s would give 20 × 1.529 = 30.6 damage, far past any threshold, yet the No Damage
		// tag stops the break.
		s.Hit(Wall("No Damage"), new Vector3(0, 0, -20));
		Step(100);
		Assert.False(s.ball.finished);
		Assert.True(s.ball.GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void ArmoredBallBreaksOnlyOnTheFloor () {
		LevelScene s = LevelScene.Boot();
		s.save.saveData.ballType = BallController.BallType.Armored;
		s.Load();
		Step();
		// A 20 m/s wall hit leaves an Armored ball whole and turns no grayscale on, while the 0.1
		// m/s touch on a Floor-tagged collider below breaks it.
		s.Hit(Wall(), new Vector3(0, 0, -20));
		Step();
		Assert.False(s.ball.finished);
		Assert.False(Camera.main.GetComponent<FadingGrayscale>().enabled);
		s.Hit(Wall("Floor"), new Vector3(0, -0.1f, 0));
		Step();
		Assert.True(s.ball.finished);
	}

	// 2 m/s gives 3.06: under the threshold 5, over the reduced 5 × 5 / 10 = 2.5.
	[Fact]
	public void ReduceDamageLowersTheThresholdForItsSecondsOnly () {
		LevelScene s = LevelScene.Build();
		Step();
		Collider wall = Wall();
		s.ball.ReduceDamage(5, 2);
		// 2.05 s is just past the 2 s window, so the threshold is back to 5.
		PlayerLoop.Run(2.05f);
		s.Hit(wall, new Vector3(0, 0, -2));
		Step();
		Assert.False(s.ball.finished);
		// Reapplied with no time passing, the threshold is 2.5 and the same hit breaks the ball.
		s.ball.ReduceDamage(5, 2);
		s.Hit(wall, new Vector3(0, 0, -2));
		Step();
		Assert.True(s.ball.finished);
	}

	[Fact]
	public void FirstCheckpointShowsTheRestartButtonThatPutsTheBallBackThere () {
		LevelScene s = LevelScene.Build();
		Step();
		GameObject restart = s.At(Hud + "Checkpoint Restart");
		Assert.False(restart.activeSelf);
		foreach (CheckpointController checkpoint in s.checkpoints) {
			// Each trigger is exited after it is entered, as a rolling ball would do.
			s.Enter(checkpoint);
			checkpoint.gameObject.SendMessage("OnTriggerExit", s.ballCollider);
		}
		Assert.True(restart.activeSelf);
		// The first checkpoint's Animator, on the trigger's parent, received these three triggers
		// in this order.
		Assert.Equal(new[] { "Activate", "Active", "Idle" }, s.checkpoints[0].transform.parent.GetComponent<Animator>().Triggers);
		GameObject used = s.brokenBall;
		// The ball is placed past the second checkpoint, set moving and broken; 1.6 s is past the
		// defeat panel's delay.
		s.ball.transform.position = new Vector3(3, 0.5f, 45);
		s.body.velocity = new Vector3(0, 0, 4);
		s.Hit(Wall(), new Vector3(0, 0, -8));
		PlayerLoop.Run(1.6f);
		restart.GetComponent<Button>().onClick.Invoke();
		Step();
		// The ball is back at the second checkpoint's x and z, at y 0.1, stopped and whole.
		Assert.Equal(new Vector3(0, 0.1f, 40), s.ball.transform.position);
		Assert.Equal(Vector3.zero, s.body.velocity);
		Assert.True(s.ball.GetComponent<Renderer>().enabled);
		Assert.False(s.ball.finished);
		Assert.True(s.At<Button>("Panels/Game/Screens/CommandPanel/Bar/Pause").interactable);
		Assert.Empty(Object.FindObjectsOfType<FracturedChunk>());
		Assert.False(s.ball.brokenBall.activeSelf);
		// A new broken ball replaces the used one, and no chunk is left anywhere.
		Assert.NotSame(used, s.ball.brokenBall);
	}

	// Three gems, the puzzle piece and the star after 2 s of a 65 s level.
	[Fact]
	public void FinishingWithEveryPickupSavesThreeStarsTheBestTimeAndTheNextLevel () {
		LevelScene s = LevelScene.Build();
		Step();
		PlayerLoop.SetAxis("Vertical", 1);
		// One step of Vertical input starts the timer before the pickups.
		Step();
		PlayerLoop.SetAxis("Vertical", 0);
		foreach (PickupController gem in s.gems) s.Enter(gem);
		s.Enter(s.puzzle);
		PlayerLoop.Run(2f);
		Assert.All(s.gems, gem => Assert.True(gem == null));
		Assert.True(s.ball.gems[2].color.a > 0.9f && s.ball.puzzle.color.a > 0.9f);
		s.Enter(s.star);
		Step();
		Level level = Level1(s);
		SaveData data = s.save.saveData;
		Assert.True(level.timeReached && level.gemsCollected && level.puzzlePieceCollected);
		// bestTime is the 2 s run; the victory strings show 65 s as 1:05 and 2 s as 0:02.
		Assert.Equal(2, level.bestTime);
		Assert.Equal(3, data.starsCollected);
		Assert.True(data.worlds[0].levels[1].unlocked);
		Assert.Equal(1, data.heartsCollected);
		// levelID moves on to 1, the next level of world 0.
		Assert.Equal(1, SettingsData.levelID);
		VictoryData v = BallController.victoryData;
		Assert.True(v.star1 && v.star2 && v.star3 && v.newBest);
		Assert.Equal(new[] { "1:05", "0:02" }, new[] { v.targetTime, v.levelTime });
		Assert.Equal(-1, v.worldUnlocked);
		Assert.True(s.body.isKinematic);
		Assert.True(s.At("Panels/Game/Screens/VictoryPanel").activeSelf);
		// The finish is logged with the scene name as fb_level.
		Assert.Contains(PlayerLoop.Log, l => l.Contains("fb_mobile_level_achieved") && l.Contains("fb_level=Level 1-1"));
	}

	[Fact]
	public void PassingTheTargetTimeLosesTheTimeStar () {
		LevelScene s = LevelScene.Boot();
		// The target is cut to 3 s before Load, so the ball reads it when it starts.
		Level1(s).timeInSeconds = 3;
		s.Load();
		Step();
		Assert.Equal("· 0:03", s.ball.targetTime.text);
		PlayerLoop.SetAxis("Vertical", 1);
		Step();
		// The ticking sound on source 1 plays once the timer runs.
		Assert.NotEmpty(s.ball.GetComponents<AudioSource>()[1].Played);
		PlayerLoop.Run(4f);
		Assert.Equal("0:04", s.ball.levelTime.text);
		// After 4 s the timer reads 0:04, past the 3 s target, and its indicator has faded.
		Assert.True(s.ball.timeIndicator.color.a < 0.3f);
		s.Enter(s.star);
		Step();
		Assert.False(BallController.victoryData.star1);
		Assert.False(Level1(s).timeReached);
		Assert.Equal(0, s.save.saveData.starsCollected);
	}

	[Fact]
	public void EnoughStarsUnlockTheNextLockedWorld () {
		LevelScene s = LevelScene.Boot();
		// 5 saved stars plus the time star make 6, the threshold of world index 1.
		s.save.saveData.starsCollected = 5;
		s.Load();
		Step();
		s.Enter(s.star);
		Step();
		WorldData.World world2 = s.save.saveData.worlds[1];
		Assert.True(world2.unlocked && world2.levels[0].unlocked);
		Assert.Equal(1, BallController.victoryData.worldUnlocked);
	}

	[Fact]
	public void FinishingTheLastLevelOfTheLastWorldUnlocksThePowersAndPlayPlus () {
		// Level 2-2 is the last level of the last of the two worlds.
		LevelScene s = LevelScene.Build("Level 2-2");
		Step();
		s.Enter(s.star);
		Step();
		SaveData data = s.save.saveData;
		Assert.True(data.jumpyUnlocked && data.armoredUnlocked && data.speedyUnlocked);
		Assert.True(SettingsData.showPowersDialog && SettingsData.showPlayPlus);
		Assert.Equal(1, PlayerPrefs.GetInt("ShowPlayPlus"));
		Assert.Equal(12 / 3, data.heartsCollected);
		Assert.Equal(5, SettingsData.worldID);
	}

	[Fact]
	public void DemoModeSavesNothing () {
		LevelScene s = LevelScene.Boot(demo: true);
		s.Load();
		Step();
		// The save file must already exist after Boot; its bytes must be unchanged after the
		// finish.
		byte[] before = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "tlbtc.sav"));
		s.Enter(s.star);
		Step();
		Assert.False(Level1(s).timeReached);
		Assert.Equal(0, SettingsData.levelID);
		Assert.Equal(-1, BallController.victoryData.worldUnlocked);
		Assert.Equal(before, File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "tlbtc.sav")));
	}
}
