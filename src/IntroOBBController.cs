/*
 * Gates loading of the Intro scene on Android expansion (OBB) storage. Start records whether the
 * expansion path is missing (storage unavailable) or the main OBB file is absent (download
 * needed). Update calls LoadIntro once after delayToStartLoading seconds, which either loads the
 * scene asynchronously or shows checkView. DownloadObb starts the fetch and a coroutine that polls
 * every 0.5 s until the main OBB path exists, then loads the scene. On other platforms both flags
 * stay false and the scene loads after the delay.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IntroOBBController : MonoBehaviour {
	private float initialTime;
	public float delayToStartLoading = 1f;
	private bool loadIntro = false;

	private string expPath = "";
	private bool alreadyLogged = false;
	private bool downloadStarted = false;
	private bool storageNotAvailable = false;
	private bool downloadNeeded = false;
	/// <summary>
	/// Keeps DownloadObb from starting a second polling coroutine while one is active.
	/// </summary>
	private bool running = false;

	private PanelManager panelManager;
	public GameObject checkView;

	void Start () {
		initialTime = Time.time;
		panelManager = transform.GetChild(0).GetComponent<PanelManager>();


		if (Application.platform == RuntimePlatform.Android) {
			expPath = GooglePlayDownloader.GetExpansionFilePath ();
			// A null path marks storage unavailable; LoadIntro then shows an error message and
			// hides the button.
			if (expPath == null) {
				storageNotAvailable = true;
			} else {
				string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);

				if(!alreadyLogged){
					alreadyLogged = true;
					log("expPath = " + expPath);
					if(mainPath != null){
						log("Main = " + mainPath);
						// Logs the main file path relative to expPath.
						log("Main = " + mainPath.Substring(expPath.Length));
					}
				}

				if (mainPath == null){
					downloadNeeded = true;
					log("download needed!");
				}else{
					log("obb exists!");
				}
			}
		}

	}

	public void DownloadObb(){
		if(!storageNotAvailable && downloadNeeded){
			// Download the file!
			GooglePlayDownloader.FetchOBB ();
			if(running)
				return;

			StartCoroutine(DownloadObbAndLoad());
		}
	}
		
	public void ExitGame(){
		Application.Quit ();
	}

	protected IEnumerator DownloadObbAndLoad()
	{
		running = true;
		// Wait for download to be done

		int i = 0;
		string mainPath;
		// Polls twice a second with no attempt limit; the loop exits only when the main OBB path
		// resolves.
		do {
			yield return new WaitForSeconds(0.5f);
			mainPath = GooglePlayDownloader.GetMainOBBPath (expPath);
			i++;
			log (i+". waiting mainPath " + mainPath);
		} while (mainPath == null);

		running = false;

		// Load the scene!
		Invoke ("LoadScene", delayToStartLoading);
	}

	void Update () {
		// Load the scene in delayToStartLoading seconds
		if (!loadIntro && Time.time > initialTime + delayToStartLoading) {
			LoadIntro ();
		}
	}

	public void LoadIntro(){
		if(!loadIntro){
			loadIntro = true;

			// storageNotAvailable is only set on Android, so this branch is the Android path.
			if (storageNotAvailable || Application.platform == RuntimePlatform.Android) {
				if(storageNotAvailable){
					//Call check panel
					panelManager.SwitchToPanel(checkView);
					// Index 3 expects the panel's fourth Text, counting inactive ones, to hold the
					// message.
					checkView.GetComponentsInChildren<Text>(true)[3].text = "External storage not available. Please contact support.";
					checkView.GetComponentInChildren<Button>(true).gameObject.SetActive(false);
					return;
				}

				// A needed download shows checkView and waits for DownloadObb instead of loading.
				if(downloadNeeded){
					//Call check panel
					panelManager.SwitchToPanel(checkView);
				}else{
					Invoke ("LoadScene", delayToStartLoading);
				}
			} else {
				Invoke ("LoadScene", delayToStartLoading);
			}
		}
	}

	private void LoadScene(){
		// Load the scene!
		SceneManager.LoadSceneAsync ("Intro");
	}

	private void log(string t){
		AndroidDebugLogWindow.debug(t);
	}
}
