using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class MechanismTests : MechanismScene {
	static void Lit (bool on, params MeshRenderer[] indicators) {
		foreach (MeshRenderer i in indicators) {
			Assert.Equal(on ? On : Off, i.material.color);
			Assert.Equal(on, i.transform.GetChild(0).GetComponent<MeshRenderer>().enabled);
			Assert.True(i.gameObject.activeSelf);
		}
	}

	// A toggle button's Awake hands every mechanism its Transfer before their Start, so
	// none starts itself; each press flips them all, and a press within a second does nothing.
	[Fact]
	public void ToggleButtonSwitchesEveryMechanismOnAndOff () {
		GameObject ball = Ball();
		MainCamera(ball);
		SpinnerController spinner = Part<SpinnerController>(3, 2);
		DoorController door = Door();
		LaserController laser = Laser(new Vector3(30, 0, 0));
		TeleportController a = Teleport(new Vector3(-10, 0, 0), false), b = Teleport(new Vector3(-20, 0, 0), true);
		a.otherTeleport = Root(b); b.otherTeleport = Root(a);
		ElevatorController elevator = Elevator();
		PlatformController platform = Platform();
		ButtonController button = Button(true, false, door, Hatch(), spinner, Bouncer(), Accelerator(), elevator, platform,
			Piston<PusherController>(CrushingController.Mechanism.Pusher), Piston<SmasherController>(CrushingController.Mechanism.Smasher),
			Part<SpikeFieldController>(3, 2), laser, a, b);
		Activate(level);
		MeshRenderer[] indicators = level.GetComponentsInChildren<MeshRenderer>().Where(r => r.gameObject.name == "Indicator").ToArray();
		Assert.Equal(14, indicators.Length);
		Step(10);
		Lit(false, indicators);
		Assert.Equal(Quaternion.identity, spinner.transform.rotation);
		Assert.False(laser.GetComponent<LineRenderer>().enabled);

		Send(button, "OnTriggerEnter", ball);
		Step(10);
		Lit(true, indicators);
		Assert.True(door.transform.GetChild(0).GetComponent<Animation>().IsPlaying("door-1-open"));
		Assert.True(spinner.transform.rotation != Quaternion.identity);
		Assert.True(laser.GetComponent<LineRenderer>().enabled && a.GetComponent<MeshRenderer>().enabled);

		Send(button, "OnTriggerEnter", ball);
		Step();
		Lit(true, indicators);
		PlayerLoop.Run(1);
		Send(button, "OnTriggerEnter", ball);
		Step();
		Lit(false, indicators);
		Assert.True(door.transform.GetChild(1).GetComponent<Animation>().IsPlaying("door-2-close"));
		Assert.False(laser.GetComponent<LineRenderer>().enabled || a.GetComponent<MeshRenderer>().enabled);
		// Switched off before their start delay ran out, the lift and the platform stay put.
		PlayerLoop.Run(2);
		Assert.Equal(Vector3.zero, elevator.transform.position + platform.transform.position);
		Clean();
	}

	// A non-toggle button works once: a later press, even after a second, leaves its door open.
	[Fact]
	public void NonToggleButtonWorksOnce () {
		GameObject ball = Ball();
		DoorController door = Door();
		ButtonController button = Button(false, false, door);
		Activate(level);
		Step();
		Send(button, "OnTriggerEnter", ball);
		PlayerLoop.Run(1.5f);
		Send(button, "OnTriggerEnter", ball);
		Step();
		Assert.False(button.enabled);
		Lit(true, door.transform.GetChild(3).GetComponent<MeshRenderer>());
		// The first closed state was silent.
		Assert.Equal(new[] { "open" }, door.GetComponent<AudioSource>().Played.Select(c => c.name));
		Clean();
	}

	// Unbuttoned hazards start themselves and run their cycles; the elevator fails the ball
	// only on its way back, the spikes whenever they catch it.
	[Fact]
	public void MovingHazardsRunTheirCycles () {
		GameObject ball = Ball();
		ElevatorController elevator = Elevator();
		PlatformController platform = Platform();
		SpikeFieldController spikes = Part<SpikeFieldController>(3, 2);
		SpinnerController spinner = Part<SpinnerController>(3, 2);
		Activate(level);
		PlayerLoop.Run(1);
		foreach (Component m in new Component[] { elevator, platform, spikes, spinner })
			Assert.False(m.transform.parent.GetChild(2).gameObject.activeSelf);
		Assert.Equal(50, Quaternion.Angle(Quaternion.identity, spinner.transform.rotation), 0);
		Assert.Equal(Vector3.forward, spikes.transform.position);
		Send(spikes, "OnTriggerEnter", ball);
		Assert.True(Failed(ball));
		Send(elevator, "OnTriggerEnter", ball);
		Assert.False(Failed(ball));

		PlayerLoop.Run(2);
		Assert.True(Vector3.Distance(elevator.transform.position, Vector3.up) < 0.05f);
		Assert.InRange(elevator.transform.GetChild(0).localScale.z, 2.8f, 3);
		Assert.True(Vector3.Distance(platform.transform.position, Vector3.right) < 0.05f);
		Assert.Equal("stop", elevator.GetComponent<AudioSource>().clip.name);
		Send(elevator, "OnTriggerEnter", ball);
		Assert.True(Failed(ball));

		PlayerLoop.Run(2);
		Assert.Equal(Vector3.zero, spikes.transform.position);
		PlayerLoop.Run(3);
		Assert.True(elevator.transform.position.magnitude < 0.05f && platform.transform.position.magnitude < 0.05f);
		Clean();
	}

	static bool Crushes (PusherController pusher, SmasherController smasher, GameObject ball) {
		Send(pusher, "OnTriggerStay", ball);
		bool crushed = Failed(ball);
		Hit(smasher, "OnCollisionStay", ball);
		Assert.Equal(crushed, Failed(ball));
		return crushed;
	}

	// Pusher and smasher (buttoned, resting extended) crush the ball only while collapsing onto it on
	// the base; off, or stopped again at rest, they never do.
	[Fact]
	public void PistonsCrushOnlyWhileCollapsingOnTheBase () {
		GameObject ball = Ball();
		PusherController pusher = Piston<PusherController>(CrushingController.Mechanism.Pusher);
		SmasherController smasher = Piston<SmasherController>(CrushingController.Mechanism.Smasher);
		pusher.initialyExtended = smasher.initialyExtended = true;
		ButtonController button = Button(true, false, pusher, smasher);
		Activate(level);
		Step();
		Send(Crusher(pusher), "OnTriggerEnter", ball);
		Send(Crusher(smasher), "OnTriggerEnter", ball);
		Assert.Equal(Vector3.forward, pusher.transform.position);
		Assert.False(Crushes(pusher, smasher, ball));

		Send(button, "OnTriggerEnter", ball);
		Step(5);
		Assert.True(Crushes(pusher, smasher, ball));
		Send(Crusher(pusher), "OnTriggerExit", ball);
		Send(Crusher(smasher), "OnTriggerExit", ball);
		Assert.False(Crushes(pusher, smasher, ball));
		Send(Crusher(pusher), "OnTriggerEnter", ball);
		Send(Crusher(smasher), "OnTriggerEnter", ball);

		// Collapsed and waiting to extend: no crushing, and the pusher pushes.
		PlayerLoop.Run(2);
		Assert.Equal(Vector3.zero, smasher.transform.position);
		Assert.False(Crushes(pusher, smasher, ball));
		Hit(pusher, "OnCollisionStay", ball);
		Assert.Equal(0.06f, ball.GetComponent<Rigidbody>().velocity.z, 3);

		Send(button, "OnTriggerEnter", ball);
		PlayerLoop.Run(3);
		Assert.Equal(Vector3.forward, pusher.transform.position);
		Assert.False(Crushes(pusher, smasher, ball));
		PlayerLoop.Run(3);
		Assert.Equal(Vector3.forward, smasher.transform.position);
		Clean();
	}

	// An interval laser waits startDelay, shines onTime, rests offTime and
	// shines again; its beam ends on the ball and fails it, unless the ball has finished.
	[Fact]
	public void IntervalLaserFailsTheBallInItsBeam () {
		GameObject ball = Ball();
		ball.transform.position = new Vector3(0, 0, 5);
		LaserController laser = Laser(Vector3.zero);
		laser.intervalLaser = true;
		laser.startDelay = 0.5f;
		laser.onTime = laser.offTime = 1;
		LineRenderer beam = laser.GetComponent<LineRenderer>();
		Activate(level);
		PlayerLoop.Run(0.4f);
		Assert.False(beam.enabled || Failed(ball) || laser.transform.GetChild(3).gameObject.activeSelf);

		PlayerLoop.Run(0.2f);
		Assert.True(beam.enabled && Failed(ball));
		Assert.Equal(4.5f, beam.GetPosition(0).z, 3);
		Assert.Equal(new Vector3(0, 0, 4.5f), laser.hitParticles.transform.position);

		PlayerLoop.Run(1);
		Failed(ball);
		Step();
		Assert.False(beam.enabled || Failed(ball));
		PlayerLoop.Run(1);
		Assert.True(beam.enabled && Failed(ball));
		ball.GetComponent<BallController>().finished = true;
		Step();
		Assert.False(Failed(ball));
		Clean();
	}

	// A laser fence flickers on and off; touching it damages a real ball only while active.
	[Fact]
	public void LaserFenceDamagesOnlyWhileActive () {
		LevelScene s = LevelScene.Build();
		Step();
		LaserFenceController lasers = Fence(level.transform);
		GameObject fence = lasers.gameObject;
		MeshRenderer look = fence.GetComponent<MeshRenderer>();
		MeshCollider wall = fence.GetComponent<MeshCollider>();
		Activate(level);
		Step();
		FadingGrayscale grayscale = Camera.main.GetComponent<FadingGrayscale>();
		Assert.False(look.enabled || wall.enabled);
		Hit(lasers, "OnCollisionEnter", s.ball.gameObject);
		Assert.False(grayscale.enabled);

		lasers.ActivateLasers(true);
		Assert.True(wall.enabled && look.enabled);
		PlayerLoop.Run(0.15f);
		Assert.False(look.enabled);
		PlayerLoop.Run(0.5f);
		Assert.True(look.enabled);
		Hit(lasers, "OnCollisionEnter", s.ball.gameObject);
		Assert.True(grayscale.enabled);
		Assert.Equal(1, grayscale.effectAmount);
		Assert.Single(fence.GetComponent<AudioSource>().Played);

		lasers.ActivateLasers(false);
		grayscale.enabled = false;
		Hit(lasers, "OnCollisionEnter", s.ball.gameObject);
		Assert.False(grayscale.enabled);
		PlayerLoop.Run(0.35f);
		Assert.False(look.enabled || wall.enabled);
		Clean();
	}

	// An accelerator boosts the ball along its prefab's forward after activationDelay and
	// again while it stays; a ball that leaves before the delay gets no boost.
	[Fact]
	public void AcceleratorBoostsUnlessTheBallLeavesFirst () {
		GameObject ball = Ball();
		Rigidbody body = ball.GetComponent<Rigidbody>();
		AcceleratorController pad = Accelerator();
		Transform prefab = pad.transform.parent;
		prefab.rotation = Quaternion.Euler(0, 90, 0);
		Activate(level);
		Step();
		Assert.False(prefab.GetChild(5).gameObject.activeSelf);
		Assert.True(prefab.GetChild(1).GetComponent<Animation>().IsPlaying("accelerator-1"));
		Assert.Equal(0.5f, prefab.GetChild(3).GetComponent<Animation>()["accelerator-3"].speed);
		Send(pad, "OnTriggerEnter", ball);
		PlayerLoop.Run(0.4f);
		Send(pad, "OnTriggerExit", ball);
		PlayerLoop.Run(1);
		Assert.Equal(Vector3.zero, body.velocity);

		Send(pad, "OnTriggerEnter", ball);
		PlayerLoop.Run(0.6f);
		Assert.Equal(6, body.velocity.x, 3);
		PlayerLoop.Run(1.1f);
		Assert.Equal(12, body.velocity.x, 3);
		Assert.Equal(2, pad.GetComponents<AudioSource>()[0].Played.Count);
		Clean();
	}

	// Switched on by its button while the ball already sits on it, the pad pushes the ball.
	[Fact]
	public void AcceleratorSwitchedOnUnderTheBallPushesIt () {
		GameObject ball = Ball();
		AcceleratorController pad = Accelerator();
		ButtonController button = Button(true, false, pad);
		Activate(level);
		Step();
		Send(pad, "OnTriggerEnter", ball);
		Send(button, "OnTriggerEnter", ball);
		Send(pad, "OnTriggerStay", ball);
		Assert.True(ball.GetComponent<Rigidbody>().velocity.z > 0);
		Clean();
	}

	// A bouncer kicks the ball along its forward once per burst of contacts, a pipe pushes
	// it along its -right 0.2 s after contact, and a no-bounce zone takes the ball's material while
	// the ball is inside.
	[Fact]
	public void BouncerPipeAndNoBounceZoneActOnTheBall () {
		GameObject ball = Ball();
		Rigidbody body = ball.GetComponent<Rigidbody>();
		SphereCollider shape = ball.GetComponent<SphereCollider>();
		shape.sharedMaterial = new PhysicMaterial("Bouncy");
		BouncerController bouncer = Bouncer();
		PipeController pipe = Make("Pipe", level.transform).AddComponent<PipeController>();
		BallBounceController zone = Make("Zone", level.transform).AddComponent<BallBounceController>();
		Activate(level);
		Step(10);
		Hit(bouncer, "OnCollisionEnter", ball);
		Hit(bouncer, "OnCollisionEnter", ball);
		Assert.Equal(0.06f, body.velocity.z, 4);
		Assert.True(bouncer.GetComponent<Animation>().IsPlaying("bouncer"));
		Assert.Single(bouncer.GetComponent<AudioSource>().Played);

		body.velocity = Vector3.zero;
		Hit(pipe, "OnCollisionStay", ball);
		Step(9);
		Assert.Equal(Vector3.zero, body.velocity);
		Step(2);
		Assert.Equal(new Vector3(-0.1f, 0, 0), body.velocity);

		Send(zone, "OnTriggerStay", ball);
		Assert.Null(shape.sharedMaterial);
		Send(zone, "OnTriggerExit", ball);
		Assert.Equal("Bouncy (Instance)", shape.sharedMaterial.name);
		Clean();
	}

	// A buttoned teleport pair whose far side links nowhere carries the ball
	// once, stopped, then switches both sides off; a portal keeps the entry speed along the exit's
	// forward. Each jump speeds the camera up for a second.
	[Fact]
	public void TeleportsAndPortalsCarryTheBall () {
		GameObject ball = Ball();
		Rigidbody body = ball.GetComponent<Rigidbody>();
		CameraController cam = MainCamera(ball);
		TeleportController a = Teleport(new Vector3(10, 0, 0), false), b = Teleport(new Vector3(20, 0, 0), true);
		a.otherTeleport = Root(b);
		Button(true, true, a, b);
		TeleportController c = Teleport(new Vector3(-10, 0, 0), false), d = Teleport(new Vector3(-20, 0, 0), true);
		c.otherTeleport = Root(d); d.otherTeleport = Root(c);
		c.teleportType = d.teleportType = TeleportController.TeleportType.Portal;
		Root(d).transform.rotation = Quaternion.Euler(0, 90, 0);
		Activate(level);
		Step();
		body.velocity = new Vector3(0, 0, 3);
		Send(a, "OnTriggerEnter", ball);
		Assert.Equal(new Vector3(20, 0, 0.5f), ball.transform.position);
		Assert.Equal(Vector3.zero, body.velocity);
		Assert.True(b.particles.isPlaying && !b.enabled);
		Assert.False(a.activated || b.activated || a.GetComponent<MeshRenderer>().enabled || b.GetComponent<MeshRenderer>().enabled);
		Assert.Equal(4, Get<float>(cam, "cameraMoveFactor"));
		PlayerLoop.Run(1.1f);
		Assert.Equal(2, Get<float>(cam, "cameraMoveFactor"));
		Send(a, "OnTriggerEnter", ball);
		Assert.Equal(new Vector3(20, 0, 0.5f), ball.transform.position);

		body.velocity = new Vector3(0, 0, 3);
		Send(c, "OnTriggerEnter", ball);
		Assert.True(Vector3.Distance(new Vector3(-19.5f, 0, 0), ball.transform.position) < 1e-4f);
		Assert.True(Vector3.Distance(new Vector3(3, 0, 0), body.velocity) < 1e-4f);
		Assert.Equal(4, Get<float>(cam, "cameraMoveFactor"));
		Assert.False(d.enabled);
		Send(d, "OnTriggerExit", ball);
		Assert.True(d.enabled && c.activated);
		Clean();
	}

	// The ball breaking into the cell plays its opening once, switches the fence off and the
	// AI tunnel on; the caged friend chirps and hops, and a fall to the floor puts it back.
	[Fact]
	public void PrisonOpensAndTheFriendHops () {
		GameObject ball = Ball();
		PrisonController prison = Prison(level.transform);
		FriendController friend = Friend(level.transform, Vector3.up);
		GameObject floor = Make("Floor", level.transform);
		floor.tag = "Floor";
		floor.AddComponent<BoxCollider>();
		Activate(level);
		Step();
		Hit(prison, "OnCollisionEnter", ball);
		Hit(prison, "OnCollisionEnter", ball);
		Assert.Single(prison.GetComponent<AudioSource>().Played);
		Assert.True(prison.GetComponent<Animation>().isPlaying && prison.aiTunnels[0].activated);
		PlayerLoop.Run(0.35f);
		Assert.False(prison.lasers.active || prison.lasers.GetComponent<MeshCollider>().enabled);

		AudioSource voice = friend.GetComponent<AudioSource>();
		Rigidbody body = friend.GetComponent<Rigidbody>();
		PlayerLoop.Run(3);
		Assert.Equal(new[] { "chirp" }, voice.Played.Select(c => c.name));
		PlayerLoop.Run(3);
		Assert.True(body.velocity.y > 0 && friend.transform.position.y > 1);
		Hit(friend, "OnCollisionEnter", floor);
		Assert.Equal(Vector3.up, friend.transform.position);
		Assert.Equal(Vector3.zero, body.velocity);
		Assert.Equal("reset", voice.clip.name);
		Clean();
	}

	// The scanner lets the friend go only while the friend is in and the player
	// is not; SaveGame stores the rescue, and the next visit opens the cell and the scanner at once.
	// A scan left unsaved in another level does not count here.
	[Fact]
	public void ScannerSavesTheFriendOnlyWithoutThePlayer () {
		BallController.friendSaved = true;
		LevelScene s = LevelScene.Build();
		GameObject ball = s.ball.gameObject;
		ScannerController scanner = Scanner(level.transform);
		FriendController friend = Friend(level.transform, Vector3.zero);
		Animator anim = scanner.GetComponent<Animator>();
		Activate(level);
		Step();
		foreach (string m in new[] { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit" }) Send(scanner, m, ball);
		Send(scanner, "OnTriggerEnter", friend.gameObject);
		Send(scanner, "OnTriggerStay", friend.gameObject);
		Send(scanner, "OnTriggerEnter", ball);
		Send(scanner, "OnTriggerStay", ball);
		PlayerLoop.Run(1.1f);
		Assert.False(friend.scanned || BallController.friendSaved);
		Assert.Equal(new[] { "Scanner - Negative", "Scanner - Negative" }, anim.PlayedStates);

		Send(scanner, "OnTriggerExit", ball);
		Assert.True(friend.scanned && BallController.friendSaved);
		Assert.Equal("Scanner - Positive", anim.PlayedStates.Last());
		Assert.Equal("ok", scanner.GetComponent<AudioSource>().clip.name);
		PlayerLoop.Run(4.1f);
		Assert.Equal(new[] { "bye" }, friend.GetComponent<AudioSource>().Played.Select(c => c.name));
		PlayerLoop.Run(6);
		Assert.True(friend == null);

		s.Enter(s.star);
		Step();
		Assert.True(s.save.saveData.worlds[0].friendSaved);
		Assert.False(BallController.friendSaved);

		GameObject next = Make("Next Visit");
		PrisonController prison = Prison(next.transform);
		scanner = Scanner(next.transform);
		friend = Friend(next.transform, Vector3.zero);
		Activate(next);
		PlayerLoop.Run(0.4f);
		Assert.True(prison.GetComponent<Animation>().isPlaying);
		Assert.Empty(prison.GetComponent<AudioSource>().Played);
		Assert.False(prison.lasers.GetComponent<MeshCollider>().enabled || friend.gameObject.activeSelf);
		Assert.Equal(new[] { "Scanner - Positive" }, scanner.GetComponent<Animator>().PlayedStates);
		Clean();
	}

	// The camera follows the ball at its starting offset and widens with the ball's speed;
	// the blob shadow sits above the ball facing down; the loading screen hides itself for good once
	// its clip ends; SetRenderQueue orders the materials; QualityController switches effects by level.
	[Fact]
	public void CameraAndLooksFollowTheBallAndSettings () {
		SettingsData.graphicsLevel = 1;
		GameObject ball = Ball();
		Rigidbody body = ball.GetComponent<Rigidbody>();
		body.isKinematic = true;
		CameraController cam = MainCamera(ball);
		cam.transform.position = new Vector3(0, 5, -5);
		AmplifyColorEffect grading = cam.gameObject.AddComponent<AmplifyColorEffect>();
		Transform shadow = Make("Shadow", ball.transform).transform;
		shadow.gameObject.AddComponent<BlobShadowController>();
		GameObject loading = Make("Loading", level.transform);
		CanvasGroup group = loading.AddComponent<CanvasGroup>();
		group.alpha = 0.3f;
		Animation fade = loading.AddComponent<Animation>();
		fade.clip = new AnimationClip("fade", 1);
		loading.AddComponent<LoadingScreenController>();
		Material first = new Material(), second = new Material();
		GameObject glass = Make("Glass", level.transform);
		glass.AddComponent<MeshRenderer>().sharedMaterials = new[] { first, second };
		glass.AddComponent<SetRenderQueue>().queues = new[] { 3001, 3002 };
		Transform effects = Prefab("Effects", 3);
		QualityController quality = effects.gameObject.AddComponent<QualityController>();
		Activate(level);
		Step();
		Assert.False(effects.GetChild(0).gameObject.activeSelf || grading.enabled);
		Assert.True(effects.GetChild(2).gameObject.activeSelf && loading.activeSelf);
		Assert.Equal(new[] { 3001, 3002 }, new[] { first.renderQueue, second.renderQueue });
		SettingsData.graphicsLevel = 4;
		quality.SetQualityLevel();
		Assert.True(effects.GetChild(0).gameObject.activeSelf);

		ball.transform.position = new Vector3(10, 0, 0);
		body.velocity = new Vector3(0, 0, 10);
		PlayerLoop.Run(5);
		Assert.True(Vector3.Distance(new Vector3(10, 5, -5), cam.transform.position) < 0.01f);
		Assert.Equal(55, Camera.main.fieldOfView, 2);
		Assert.Equal(new Vector3(10, 0.6f, 0), shadow.position);
		Assert.True(Vector3.Distance(Vector3.down, shadow.forward) < 1e-4f);
		Assert.False(loading.activeSelf);
		Assert.Equal(1, group.alpha);
		Assert.True(fade.GetClipCount() == 0 && fade.clip == null);
		Clean();
	}

	static void Strike (LevelScene s, Collider other, float speed) {
		s.body.velocity = new Vector3(0, 0, speed);
		Step();
		s.body.velocity = Vector3.zero;
		s.Hit(other, new Vector3(0, 0, -1));
	}

	// A hard enough hit plays the sound MaterialImpactManager lists for the struck material,
	// or the ball's wallHit for an unlisted one; a soft one plays nothing.
	[Fact]
	public void HitSoundFollowsTheStruckMaterial () {
		LevelScene s = LevelScene.Build();
		PhysicMaterial metal = new PhysicMaterial("Metal");
		Object.FindObjectOfType<MaterialImpactManager>().materialImpacts = new[] {
			new MaterialImpact { physicMaterial = metal, playerSounds = new[] { new AudioClip("Clang", 0.2f) } } };
		BoxCollider pipe = Make("Pipe", level.transform).AddComponent<BoxCollider>();
		pipe.sharedMaterial = metal;
		BoxCollider wall = Make("Wall", level.transform).AddComponent<BoxCollider>();
		wall.sharedMaterial = new PhysicMaterial("Rubber");
		Activate(level);
		Step();
		Strike(s, pipe, 4);
		Strike(s, wall, 4);
		Strike(s, pipe, 1);
		Assert.Equal(new[] { "Clang", "Wall Hit" }, s.ball.GetComponent<AudioSource>().Played.Select(c => c.name));
		Clean();
	}
}
