using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BootTests : World {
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
		PlayerLoop.Run(3.1f);
		Assert.True(Get<bool>(controller, "switchedToSplash"));
		PlayerLoop.Run(3f + 2f + 0.2f);
		Assert.Equal("Consent", SceneManager.GetActiveScene().name);
	}
}
