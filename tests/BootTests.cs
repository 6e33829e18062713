/*
 * Checks the boot sequence by building each boot scene in code and driving it with a simulated
 * player loop. There are three scenes: the developer-and-splash intro, the consent screen and the
 * expansion-file check. Each builder registers the scene names the code may load, creates the
 * controller, and wires its buttons and slider the way the scene would. It then activates the
 * root. Tests advance time with Step or PlayerLoop.Run, press keys or invoke button clicks, and
 * assert on controller fields, the active scene, saved prefs and opened URLs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BootTests : World {
	/// <summary>
	/// Registers Intro, Consent and MainMenu as loadable, then wires the Developer button to
	/// SwitchedToSplash and the Splash button to LoadMainMenu on the same controller.
	/// </summary>
	IntroController BuildIntro () {
		PlayerLoop.SetScenesInBuild("Intro", "Consent", "MainMenu");
		GameObject intro = Make("Intro");
		IntroController controller = intro.AddComponent<IntroController>();
		GameObject canvas = Make("Canvas", intro.transform);
		Make("Developer", canvas.transform).AddComponent<Button>().onClick.AddListener(controller.SwitchedToSplash);
		Make("Splash", canvas.transform).AddComponent<Button>().onClick.AddListener(controller.LoadMainMenu);
		controller.loadingSlider = Make("Slider", canvas.transform).AddComponent<Slider>();
		Activate(intro);
		return controller;
	}

	[Fact]
	public void StartScreensLoadConsentTheFirstTime () {
		IntroController controller = BuildIntro();
		// With no ConsentShown pref, the splash switch is expected by 3.1 s, and Consent is
		// expected to be the active scene after a further 5.2 s (8.3 s in all).
		PlayerLoop.Run(3.1f);
		Assert.True(Get<bool>(controller, "switchedToSplash"));
		PlayerLoop.Run(3f + 2f + 0.2f);
		Assert.Equal("Consent", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void KeyPressSkipsTheDeveloperScreenAndMainMenuLoadsOnceConsentWasShown () {
		// Consent already given, so the intro is expected to end on MainMenu instead of Consent.
		PlayerPrefs.SetInt("ConsentShown", 1);
		IntroController controller = BuildIntro();
		Step();
		// The key press lands between two steps, so the controller sees it in an update after it
		// has started.
		PlayerLoop.PressKey(KeyCode.Space);
		Step();
		Assert.True(Get<bool>(controller, "switchedToSplash"));
		PlayerLoop.Run(2.2f);
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
		// A full slider shows the loading progress reached 1 before the scene switched.
		Assert.Equal(1f, controller.loadingSlider.value);
	}

	[Fact]
	public void ConsentOpensThePrivacyPolicyQuitsOnBackAndLoadsMainMenu () {
		PlayerLoop.SetScenesInBuild("Consent", "MainMenu");
		GameObject consent = Make("Consent");
		ConsentController controller = consent.AddComponent<ConsentController>();
		controller.loadingSlider = Make("Slider", consent.transform).AddComponent<Slider>();
		Button accept = Make("Accept", consent.transform).AddComponent<Button>();
		accept.onClick.AddListener(controller.LoadMainMenu);
		GameObject privacy = Make("Privacy", consent.transform);
		privacy.AddComponent<Button>().onClick.AddListener(privacy.AddComponent<PrivacyPolicy>().OpenPrivacyPolicy);
		Activate(consent);
		Step();

		// The privacy button is expected to open exactly one URL.
		privacy.GetComponent<Button>().onClick.Invoke();
		Assert.Equal(new[] { "https://www.studio.example/privacy-policy/" }, Application.OpenedURLs);
		// Escape on the consent screen is expected to quit the application.
		PlayerLoop.PressKey(KeyCode.Escape);
		Step();
		Assert.True(Application.HasQuit);

		// Accepting stores ConsentShown = 1 and is expected to reach MainMenu within 0.2 s.
		accept.onClick.Invoke();
		PlayerLoop.Run(0.2f);
		Assert.Equal(1, PlayerPrefs.GetInt("ConsentShown"));
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
		Assert.Equal(1f, controller.loadingSlider.value);
	}

	// The scene: the controller, its canvas of panels (a logo shown first, the check view hidden
	// with its texts and download button).
	IntroOBBController BuildObb () {
		// Intro is the scene the check is expected to hand over to.
		PlayerLoop.SetScenesInBuild("IntroOBB", "Intro");
		GameObject root = Make("IntroOBB");
		IntroOBBController controller = root.AddComponent<IntroOBBController>();
		GameObject canvas = Make("Canvas", root.transform);
		PanelManager panels = canvas.AddComponent<PanelManager>();
		panels.panelInTransition = new AnimationClip("PanelIn", 0.5f);
		panels.panelOutTransition = new AnimationClip("PanelOut", 0.5f);
		Make("Logo", canvas.transform).AddComponent<Animation>();
		GameObject check = Make("Check", canvas.transform);
		check.AddComponent<Animation>();
		// Creation order fixes the child order, so Message is the fourth Text (index 3), which the
		// storage test reads.
		foreach (string text in new[] { "Title", "Info", "Progress", "Message" })
			Make(text, check.transform).AddComponent<Text>();
		Make("Download", check.transform).AddComponent<Button>().onClick.AddListener(controller.DownloadObb);
		// The check view starts hidden, so its activation can be asserted later.
		check.SetActive(false);
		controller.checkView = check;
		Activate(root);
		return controller;
	}

	[Theory]
	[InlineData(RuntimePlatform.LinuxPlayer)]
	[InlineData(RuntimePlatform.Android)]
	public void ExpansionCheckLoadsIntroAfterTheDelay (RuntimePlatform platform) {
		// Runs the same check on a desktop player and on Android, with the main file already
		// present.
		Application.platform = platform;
		GooglePlayDownloader.FetchOBB();	// the main file is on the device
		BuildObb();
		// The hand-over to Intro is bracketed: still IntroOBB at 1.9 s, Intro by 2.2 s.
		PlayerLoop.Run(1.9f);
		Assert.Equal("IntroOBB", SceneManager.GetActiveScene().name);
		PlayerLoop.Run(0.3f);
		Assert.Equal("Intro", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ExpansionCheckWithoutStorageShowsTheErrorAndHidesTheButton () {
		Application.platform = RuntimePlatform.Android;
		// Without storage the check is expected to stop on an error instead of loading Intro.
		GooglePlayDownloader.StorageAvailable = false;
		GameObject check = BuildObb().checkView;
		PlayerLoop.Run(3f);
		Assert.True(check.activeInHierarchy);
		Assert.Equal("External storage not available. Please contact support.", check.GetComponentsInChildren<Text>()[3].text);
		// Passing true includes inactive children, so the hidden Download button can still be
		// found.
		Assert.False(check.GetComponentInChildren<Button>(true).gameObject.activeSelf);
		Assert.Equal("IntroOBB", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void ExpansionDownloadLoadsIntroOnceTheMainFileIsThere () {
		Application.platform = RuntimePlatform.Android;
		GameObject check = BuildObb().checkView;
		// With no main file yet, the check view is expected to be showing after 3 s.
		PlayerLoop.Run(3f);
		Assert.True(check.activeInHierarchy);
		Assert.Equal("IntroOBB", SceneManager.GetActiveScene().name);

		check.GetComponentInChildren<Button>().onClick.Invoke();
		// The main file is expected to exist and Intro to be loaded within 1.7 s of the download
		// click.
		PlayerLoop.Run(1.7f);
		Assert.NotNull(GooglePlayDownloader.GetMainOBBPath(GooglePlayDownloader.GetExpansionFilePath()));
		Assert.Equal("Intro", SceneManager.GetActiveScene().name);
	}
}
