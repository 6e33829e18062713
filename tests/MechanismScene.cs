/*
 * Supplies level tests with hand-built mechanism prefabs and the objects they interact with.
 * Prefab makes a named root with numbered children, and Part places the indicator on one child and
 * the mechanism, with a "move" sound, on another. The per-mechanism builders then add the
 * animations, clips and child objects each script reads. Button links a ButtonController to
 * mechanisms through their prefab roots. Send and Hit deliver trigger and collision messages from
 * the ball, while Failed and Clean read the outcome.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>Builds level mechanisms as their prefabs are laid out: the parts each one finds by child
/// index, under one inactive level root that a test switches on with Activate(level).</summary>
public abstract class MechanismScene : World {
	/// <summary>
	/// Colours given to buttons; Off is a dark red.
	/// </summary>
	protected static readonly Color On = Color.green, Glow = Color.yellow, Off = new Color(0.4f, 0, 0);
	/// <summary>
	/// Each test instance gets its own level root, so prefabs from different tests never share a
	/// parent.
	/// </summary>
	protected readonly GameObject level = Make("Level");

	protected Transform Prefab (string name, int children) {
		Transform root = Make(name, level.transform).transform;
		// Children are named after the root plus their index, so a door gets Door…0 to Door…3 in
		// order.
		for (int i = 0; i < children; i++) Make(name + i, root);
		return root;
	}

	/// <summary>Turns a part into a button indicator: a renderer with a glow renderer as child 0.</summary>
	protected static MeshRenderer Indicator (Transform part) {
		part.gameObject.name = "Indicator";
		// The glow child is made before the part's own renderer, so it sits at child 0 as the
		// summary requires.
		Make("Glow", part).AddComponent<MeshRenderer>();
		return part.gameObject.AddComponent<MeshRenderer>();
	}

	protected static AudioSource Sound (GameObject go, string clip = "fx") {
		AudioSource a = go.AddComponent<AudioSource>();
		// playOnAwake is off so activating the level plays nothing, and any sound a test sees
		// comes from the mechanism.
		a.playOnAwake = false;
		a.clip = new AudioClip(clip, 1);
		return a;
	}

	protected static Animation Anim (GameObject go, params string[] clips) {
		Animation a = go.AddComponent<Animation>();
		a.playAutomatically = false;
		// Each clip is registered under its own name. The default clip is a separate new object
		// named after the first one, so at least one name is needed or clips[0] throws.
		foreach (string c in clips) a.AddClip(new AnimationClip(c, 1), c);
		a.clip = new AnimationClip(clips[0], 1);
		return a;
	}

	/// <summary>A mechanism of type T on part self (the root when negative) of a prefab whose part
	/// indicator is the button indicator.</summary>
	protected T Part<T> (int children, int indicator, int self = 0) where T : MonoBehaviour {
		// For example, Part of Door with (4, 3, -1) makes four children, makes child 3 the
		// indicator and puts the script on the root. Elevator with (4, 2) puts the script on child
		// 0 and the indicator on child 2.
		Transform root = Prefab(typeof(T).Name, children);
		Indicator(root.GetChild(indicator));
		GameObject go = self < 0 ? root.gameObject : root.GetChild(self).gameObject;
		Sound(go, "move");
		return go.AddComponent<T>();
	}

	/// <summary>What a button lists as the mechanism: the prefab root.</summary>
	protected GameObject Root (Component m) {
		// A part placed on the root is itself the prefab root. Any other part reports its parent.
		return m.transform.parent == level.transform ? m.gameObject : m.transform.parent.gameObject;
	}

	protected ButtonController Button (bool toggle, bool activated, params Component[] mechanisms) {
		// Child 0 becomes the pressable plate with its animation, click sound and script, child 2
		// the indicator, and child 1 stays bare.
		Transform root = Prefab("Button", 3);
		Indicator(root.GetChild(2));
		GameObject plate = root.GetChild(0).gameObject;
		Anim(plate, "button-in", "button-out");
		Sound(plate, "click");
		ButtonController b = plate.AddComponent<ButtonController>();
		b.toggle = toggle; b.activated = activated; b.colorOn = On; b.glowColor = Glow;
		b.symbol = ButtonController.Symbol.Star;
		// Ten symbol materials, each with a red channel of i/10, so tests can tell which one was
		// applied.
		b.symbolMaterials = Enumerable.Range(0, 10).Select(i => new Material { name = "Symbol" + i, color = new Color(i / 10f, 0, 0) }).ToList();
		b.mechanisms = mechanisms.Select(Root).ToList();
		return b;
	}

	/// <summary>A ball the mechanisms can read: tag, collider, rigidbody and an unstarted BallController.</summary>
	protected GameObject Ball () {
		GameObject ball = Make("Ball", level.transform);
		ball.tag = "Player";
		ball.AddComponent<SphereCollider>();
		ball.AddComponent<Rigidbody>();
		// The controller is disabled so its update code never runs, but mechanisms can still find
		// and flag it.
		ball.AddComponent<BallController>().enabled = false;
		return ball;
	}

	protected CameraController MainCamera (GameObject ball) {
		GameObject cam = Make("Main Camera", level.transform);
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		CameraController c = cam.AddComponent<CameraController>();
		c.ball = ball;
		c.audioMixer = new AudioMixer();
		return c;
	}

	protected static void Send (Component target, string message, GameObject ball) {
		// Passes the ball's Collider as the message argument, as trigger handlers take it.
		target.gameObject.SendMessage(message, ball.GetComponent<Collider>());
	}
	protected static void Hit (Component target, string message, GameObject ball) {
		// Wraps the ball's collider in a Collision for handlers that expect one.
		target.gameObject.SendMessage(message, new Collision(ball.GetComponent<Collider>(), Vector3.zero));
	}
	protected static bool Failed (GameObject ball) {
		BallController b = ball.GetComponent<BallController>();
		bool failed = b.fail;
		// Reading the flag also clears it, so each check sees only failures since the last one.
		b.fail = false;
		return failed;
	}
	protected static void Clean () {
		// Any log line beginning with Exception or Error fails the test.
		Assert.DoesNotContain(PlayerLoop.Log, l => l.StartsWith("Exception") || l.StartsWith("Error"));
	}

	// The prefabs, with the parts each mechanism looks up.
	protected DoorController Door () {
		DoorController d = Part<DoorController>(4, 3, -1);
		// Children 0 and 1 are the two door leaves with open and close clips. Child 2 stays plain,
		// and child 3 is the indicator.
		Anim(d.transform.GetChild(0).gameObject, "door-1-open", "door-1-close");
		Anim(d.transform.GetChild(1).gameObject, "door-2-open", "door-2-close");
		d.openSound = new AudioClip("open", 1); d.closeSound = new AudioClip("close", 1);
		return d;
	}
	protected HatchController Hatch () {
		HatchController h = Part<HatchController>(6, 5, -1);
		// Children 0 to 3 are the hatch leaves with clips numbered 1 to 4, and child 5 is the
		// indicator.
		for (int i = 0; i < 4; i++) Anim(h.transform.GetChild(i).gameObject, "hatch-" + (i + 1) + "-open", "hatch-" + (i + 1) + "-close");
		return h;
	}
	protected BouncerController Bouncer () {
		BouncerController b = Part<BouncerController>(3, 2);
		Anim(b.gameObject, "bouncer");
		return b;
	}
	protected AcceleratorController Accelerator () {
		// The script on child 0 gets a second sound, "hum", beside "move". Children 1 to 3 are
		// arrows with a renderer and clips accelerator-1 to -3, and child 5 is the indicator.
		AcceleratorController a = Part<AcceleratorController>(6, 5);
		Sound(a.gameObject, "hum");
		for (int i = 1; i < 4; i++) {
			GameObject arrow = a.transform.parent.GetChild(i).gameObject;
			arrow.AddComponent<MeshRenderer>();
			Anim(arrow, "accelerator-" + i);
		}
		return a;
	}
	protected ElevatorController Elevator () {
		ElevatorController e = Part<ElevatorController>(4, 2);
		Make("Cylinder", e.transform);
		// Child 3 sits one unit up from the prefab root.
		e.transform.parent.GetChild(3).localPosition = Vector3.up;
		e.stopSound = new AudioClip("stop", 0.5f); e.movementSound = new AudioClip("move", 1);
		return e;
	}
	protected PlatformController Platform () {
		PlatformController p = Part<PlatformController>(4, 2);
		// An End object one unit to the right goes under child 3.
		Make("End", p.transform.parent.GetChild(3)).transform.localPosition = Vector3.right;
		p.stopSound = new AudioClip("stop", 0.5f); p.movementSound = new AudioClip("move", 1);
		return p;
	}
	/// <summary>A pusher or smasher prefab: the piston with its cylinder, the base, the indicator and
	/// the crushing trigger on the base.</summary>
	protected T Piston<T> (CrushingController.Mechanism kind) where T : MonoBehaviour {
		T p = Part<T>(4, 2);
		Make("Cylinder", p.transform);
		// The CrushingController goes on child 3 and records whether the prefab is a pusher or a
		// smasher.
		p.transform.parent.GetChild(3).gameObject.AddComponent<CrushingController>().mechanism = kind;
		return p;
	}
	protected static CrushingController Crusher (Component piston) {
		// Finds the first CrushingController anywhere in the prefab the piston belongs to.
		return piston.transform.parent.GetComponentInChildren<CrushingController>();
	}
	protected LaserController Laser (Vector3 position) {
		LaserController l = Part<LaserController>(4, 3, -1);
		l.transform.position = position;
		l.gameObject.AddComponent<LineRenderer>();
		// The hit particles live on child 0, and child 3 is the indicator.
		l.hitParticles = l.transform.GetChild(0).gameObject.AddComponent<ParticleSystem>();
		return l;
	}
	/// <summary>A teleport prefab: the plate (with the script) as child 0, the particles as child 1.</summary>
	protected TeleportController Teleport (Vector3 position, bool b) {
		TeleportController t = Part<TeleportController>(3, 2);
		// The whole prefab is moved, and teleportB marks which end of the pair this is.
		t.transform.parent.position = position;
		t.gameObject.AddComponent<MeshRenderer>();
		Sound(t.gameObject, "hum");
		t.transform.parent.GetChild(1).gameObject.AddComponent<ParticleSystem>();
		t.teleportB = b;
		return t;
	}

	protected LaserFenceController Fence (Transform parent) {
		GameObject fence = Make("Fence", parent);
		fence.AddComponent<MeshRenderer>();
		fence.AddComponent<MeshCollider>();
		Sound(fence, "zap");
		LaserFenceController f = fence.AddComponent<LaserFenceController>();
		// Marked as a plain fence, not the outro one.
		f.isOutro = false;
		return f;
	}
	/// <summary>The cell, its laser fence (on) and an AI tunnel it opens.</summary>
	protected PrisonController Prison (Transform parent) {
		GameObject cell = Make("Prison", parent);
		Sound(cell, "open");
		Anim(cell, "prison-open");
		PrisonController p = cell.AddComponent<PrisonController>();
		p.lasers = Fence(parent);
		// The cell starts with its fence on and its AI tunnel off.
		p.lasers.active = true;
		p.aiTunnels = new[] { Make("Tunnel", parent).AddComponent<AITunnelController>() };
		p.aiTunnels[0].activated = false;
		return p;
	}
	protected FriendController Friend (Transform parent, Vector3 position) {
		GameObject go = Make("Friend", parent);
		go.tag = "Friend";
		go.transform.position = position;
		go.AddComponent<SphereCollider>();
		go.AddComponent<Rigidbody>();
		Sound(go, "chirp");
		FriendController f = go.AddComponent<FriendController>();
		f.chirps = new[] { new AudioClip("chirp", 1) };
		f.friendReset = new AudioClip("reset", 1); f.friendBye = new AudioClip("bye", 1);
		return f;
	}
	protected ScannerController Scanner (Transform parent) {
		GameObject go = Make("Scanner", parent);
		go.AddComponent<Animator>();
		Sound(go, "scan");
		ScannerController s = go.AddComponent<ScannerController>();
		s.scanOKSound = new AudioClip("ok", 1); s.scanFailedSound = new AudioClip("failed", 1);
		return s;
	}
}
