/*
 * Tests for the ads, Facebook, analytics, debug-window, test-control and triangulation services,
 * run against a simulated player loop. Each test builds GameObjects with Make, attaches components
 * and enables them with Activate. Time is moved forward with PlayerLoop.Run or Step. Results are
 * checked through PlayerLoop.Log lines, static fields and the active scene.
 */
using System.Linq;
using Facebook.Unity;
using Poly2Tri;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ServicesTests : World {
	/// <summary>
	/// Activating the object runs the controller's startup, but no ad is loaded until time passes
	/// in the loop.
	/// </summary>
	static GoogleAdsController BuildAds () {
		GameObject go = Make("GoogleAds");
		GoogleAdsController ads = go.AddComponent<GoogleAdsController>();
		Activate(go);
		return ads;
	}

	/// <summary>
	/// The log keeps growing through a test, so the asserts compare running totals.
	/// </summary>
	static int Shows () {
		return PlayerLoop.Log.Count(l => l.StartsWith("Interstitial shown"));
	}

	[Fact]
	public void AdLoadsShowsAndTheClosedAdRequestsTheNext () {
		GoogleAdsController ads = BuildAds();
		// After only 0.5 seconds no ad is ready, so the show is ignored rather than queued: the
		// total is still 1 at the later check.
		PlayerLoop.Run(0.5f);
		ads.ShowInterstitial();
		Assert.Equal(0, Shows());
		PlayerLoop.Run(0.6f);
		// By 1.1 seconds of loop time the first ad has loaded.
		Assert.True(ads.adLoaded);
		ads.ShowInterstitial();
		Assert.Equal(1, Shows());
		// Closing the shown ad requests the next one at once, so a second show works straight
		// away.
		Assert.True(ads.adLoaded);
		ads.ShowInterstitial();
		Assert.Equal(2, Shows());
	}

	[Fact]
	public void CancelSwallowsOnlyTheNextShow () {
		GoogleAdsController ads = BuildAds();
		PlayerLoop.Run(1.1f);
		// The cancel is used up by the next show, which shows nothing but keeps the loaded ad for
		// the show after it.
		ads.CancelInterstitial();
		ads.ShowInterstitial();
		Assert.Equal(0, Shows());
		Assert.True(ads.adLoaded);
		ads.ShowInterstitial();
		Assert.Equal(1, Shows());
	}

	[Fact]
	public void OnlyTheFirstAdsControllerSurvivesSceneLoads () {
		PlayerLoop.SetScenesInBuild("MainMenu", "Level 1-1");
		GoogleAdsController first = BuildAds();
		GameObject copy = Make("GoogleAds");
		copy.AddComponent<GoogleAdsController>();
		Activate(copy);
		// Five steps let the async load finish; the copy is gone by then, which Unity's overloaded
		// null comparison reports.
		SceneManager.LoadSceneAsync("Level 1-1");
		Step(5);
		Assert.Equal("Level 1-1", SceneManager.GetActiveScene().name);
		Assert.True(copy == null);
		Assert.True(first != null);
		Assert.Same(first, GoogleAdsController.googleAdsController);
	}

	[Fact]
	public void FacebookStartsLogsActivationOnResumeAndLevels () {
		// This call comes before any FBManager exists, so no entry for Level 1-1 is expected.
		FBManager.LogAchievedLevelEvent("Level 1-1");
		GameObject go = Make("FBManager");
		go.AddComponent<FBManager>();
		Activate(go);
		Step();
		// A pause followed by a resume logs a second ActivateApp.
		PlayerLoop.SendApplicationPause(true);
		PlayerLoop.SendApplicationPause(false);
		FBManager.LogAchievedLevelEvent("Level 1-2");
		Assert.Equal(new[] { "FB.Init", "FB.ActivateApp", "FB.ActivateApp", "FB.LogAppEvent: fb_mobile_level_achieved  fb_level=Level 1-2" },
			PlayerLoop.Log.Where(l => l.StartsWith("FB.")));
	}

	[Fact]
	public void IntroEndSendsTheAnalyticsEventOnce () {
		GameObject end = Make("LevelEnd");
		end.AddComponent<BoxCollider>().isTrigger = true;
		end.AddComponent<IntroLevelEnd>();
		GameObject ball = Make("Ball");
		ball.tag = "Player";
		SphereCollider ballCollider = ball.AddComponent<SphereCollider>();
		GameObject hedrie = Make("Hedrie");
		SphereCollider hedrieCollider = hedrie.AddComponent<SphereCollider>();
		Activate(end, ball, hedrie);
		// A collider that is not tagged Player is destroyed, which shows after the next Step; the
		// ball entering twice still gives a single analytics event.
		end.SendMessage("OnTriggerEnter", hedrieCollider);
		end.SendMessage("OnTriggerEnter", ballCollider);
		end.SendMessage("OnTriggerEnter", ballCollider);
		Step();
		Assert.True(hedrie == null);
		Assert.True(BallController.levelDone);
		Assert.Single(PlayerLoop.Log, l => l.StartsWith("Analytics.CustomEvent: Intro Scene Completed"));
	}

	[Fact]
	public void DebugWindowPutsNewLinesOnTopAndClearDebugEmptiesIt () {
		GameObject go = Make("DebugWindow");
		AndroidDebugLogWindow window = go.AddComponent<AndroidDebugLogWindow>();
		window.debugIsOn = true;
		Activate(go);
		// Lines are queued before the Step, and each new one goes above the older ones with its
		// own newline.
		AndroidDebugLogWindow.debug("Controller attached");
		AndroidDebugLogWindow.debug("Controller detached");
		Step();
		Assert.Equal("Controller detached\nController attached\n", Get<string>(window, "windowText"));
		PlayerLoop.ClickGUI("Clear Debug");
		Step();
		Assert.Equal("", Get<string>(window, "windowText"));
	}

	[Fact]
	public void TestControlsSetTheChosenBallAndCycleSchemesAndBallTypes () {
		// Scheme 3 is labelled "Virtual Pad 2" and scheme 4 is "Tilt", as the asserts below show.
		LevelScene s = LevelScene.Build(control: 3);
		SettingsData.showTestControls = true;
		SettingsData.ballType = BallController.BallType.Jumpy;
		TempControllerChanger scheme = Changer(TempControllerChanger.TempControlType.Control);
		TempControllerChanger type = Changer(TempControllerChanger.TempControlType.BallType);
		Step();
		Assert.Equal(BallController.BallType.Jumpy, s.ball.ballType);
		Assert.True(s.ball.jumpEnabled);
		// A Jumpy ball breaks at 6 damage and can jump; switching to Speedy turns jumping off and
		// sets the speed to 8.75.
		Assert.Equal(6f, s.ball.minDamageToBreak, 3);
		Assert.True(s.At("Panels/Game/Controls/Pad Alt/Jump").activeSelf);
		Assert.Equal("Virtual Pad 2", scheme.GetComponent<Text>().text);
		scheme.ChangeControlScheme();
		Assert.Equal(4, SettingsData.control);
		Assert.Equal(4, PlayerPrefs.GetInt("ControlScheme"));
		Assert.False(s.ball.controls[3].activeSelf);
		Assert.True(s.ball.controls[4].activeSelf);
		Assert.Equal("Tilt", scheme.GetComponent<Text>().text);
		type.ChangeBallType();
		Assert.Equal(BallController.BallType.Speedy, SettingsData.ballType);
		Assert.Equal("Speedy", type.GetComponent<Text>().text);
		Assert.False(s.ball.jumpEnabled);
		Assert.Equal(8.75f, s.ball.ballSpeed, 3);
		Assert.False(s.At("Panels/Game/Controls/Tilt/Jump").activeSelf);
		Assert.Equal("Speedy (Instance)", s.ball.GetComponent<Renderer>().material.name);
		Assert.All(s.ball.brokenBall.GetComponentsInChildren<MeshRenderer>(true), r => Assert.Equal("Speedy (Instance)", r.sharedMaterial.name));
		// Tilt, left with the Speedy ball, shows its Jump button when it comes back round with a Jumpy one.
		scheme.ChangeControlScheme();
		SettingsData.ballType = BallController.BallType.Jumpy;
		type.SetTestBall();
		// One change away from Tilt and then five more bring it back, so the cycle has six
		// schemes.
		for (int i = 0; i < 5; i++) scheme.ChangeControlScheme();
		Assert.Equal("Tilt", scheme.GetComponent<Text>().text);
		Assert.True(s.At("Panels/Game/Controls/Tilt/Jump").activeSelf);
	}

	[Fact]
	public void TriangulateSweepsEachPolygonOfASet () {
		PolygonSet set = new PolygonSet();
		set.Polygons.Add(new Polygon());
		set.Polygons.Add(new Polygon());
		// Swept is shared and static, so only the entries added by this call are compared, in
		// polygon order.
		int before = DTSweep.Swept.Count;
		P2T.Triangulate(set);
		Assert.Equal(set.Polygons.Cast<ITriangulatable>(), DTSweep.Swept.Skip(before));
	}
}
