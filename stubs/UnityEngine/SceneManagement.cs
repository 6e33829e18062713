// Engine stand-in: scene loading. LoadSceneAsync's progress climbs to 0.9 over frames; on activation
// the old scene's objects go and the host is told to build the new scene's objects.
namespace UnityEngine {
	public class AsyncOperation : YieldInstruction {
		internal string scene;
		public float progress { get; private set; }
		public bool isDone { get; private set; }
		public bool allowSceneActivation = true;
		internal void Progress () {
			progress = Mathf.Min(0.9f, progress + 0.3f);
			if (progress < 0.9f || !allowSceneActivation) return;
			PlayerLoop.loading = null;
			PlayerLoop.LoadScene(scene);
			progress = 1;
			isDone = true;
		}
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name { get; internal set; }
	}

	public static class SceneManager {
		public static Scene GetActiveScene () { return new Scene { name = PlayerLoop.activeScene }; }
		public static AsyncOperation LoadSceneAsync (string sceneName) {
			if (!Application.CanStreamedLevelBeLoaded(sceneName)) {
				Debug.LogError("Scene '" + sceneName + "' is not in the build");
				return null;
			}
			Debug.Log("Loading scene " + sceneName);
			return PlayerLoop.loading = new AsyncOperation { scene = sceneName };
		}
	}
}
