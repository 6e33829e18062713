/*
 * Drives the main menu scene. On Start it loads saved settings into the settings widgets and fills
 * the world, level, ball and power panels from SaveController.saveController.saveData. When the
 * player comes back from a level, it also reopens the panels they left. The public methods are UI
 * event targets: each changes SettingsData or saveData, then redraws the affected panel through
 * fixed child-index paths into the hierarchy. OpenWorld and SetLevel store the chosen ids in
 * SettingsData.worldID and levelID, and LoadScene later turns those ids into a scene name.
 * Initialize, InitializePowers, SelectPower and RescueAllFriends check saveController for null;
 * the panel and loading methods expect it to exist.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Lean;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
 using System;

public class MainMenuController :MonoBehaviour {

	[Header("Main references")]
	public GameObject ball;
	public UnityEngine.Audio.AudioMixer audioMixer;
	/// <summary>
	/// When false, purchase UI is hidden. Start hides the restore and remove-ads buttons and swaps
	/// the credits buttons. PowersUIUnlocked hides every buy button and labels powers that are
	/// still locked "locked".
	/// </summary>
	public bool useIAP;

	[Header("UI references ------------------------------------------------------------------------------")]
	[Header("- Main")]
	public Button playButton;
	public Button playPlusButton;
	public Button removeAdsButton;
	public GameObject mainView;
	public GameObject loadingView;
	public GameObject worldsView;
	public GameObject levelsView;
	public GameObject customizeView;
	public GameObject customizeViewBadge;
	public GameObject settingsView;

	[Header("- Dialogs")]
	public GameObject powersDialog;
	public Button powersDialogPositiveButton;
	public GameObject rateDialog;
	public Button rateDialogPositiveButton;
	public LeanLocalizedText rateSecondaryText;
	/// <summary>
	/// Set by Rate1_3 and read by RateSecondaryOK to choose between the store listing and the
	/// feedback mail.
	/// </summary>
	bool negativeRating;
	/// <summary>
	/// Number of ball tiles in the customize grid, counted in Initialize; the last four tiles
	/// follow special unlock rules.
	/// </summary>
	int noOfBalls;
	public GameObject levelSelectDialog;

	[Header("- Powers")]
	public LeanLocalizedText normalPowerState;
	public Button jumpyButton;
	public GameObject jumpyLock;
	public GameObject jumpyRequirements;
	public Button buyJumpyButton;
	public LeanLocalizedText jumpyPowerState;
	public Button armoredButton;
	public GameObject armoredLock;
	public GameObject armoredRequirements;
	public Button buyArmoredButton;
	public LeanLocalizedText armoredPowerState;
	public Button speedyButton;
	public GameObject speedyLock;
	public GameObject speedyRequirements;
	public Button buySpeedyButton;
	public LeanLocalizedText speedyPowerState;

	[Header("- Settings")]
	public Image controlsIcon;
	public Sprite[] controlsSprites;
	public GameObject tiltView;
	public GameObject controlsView;
	public string[] tiltPhrases;
	public LeanLocalizedText tiltText;
	public Text languageText;
	public string[] languageNamesPhrases;
	public string[] batterySaverPhrases;
	public LeanLocalizedText batterySaverText;
	public Toggle musicToggle;
	public Toggle soundToggle;
	public Image graphicsIcon;
	public Sprite[] graphicsSprites;
	public ReflectionProbe[] reflectionProbes;
	public Toggle showTestControlls;
	/// <summary>
	/// Collected in Start, inactive ones included, and only when a SaveController exists;
	/// UseController and DontUseController enable or disable them.
	/// </summary>
	ScrollBarArrowNav[] scrollBarArrowNavs;

	public GameObject creditsButtonUp;
	public GameObject creditsButtonDown;
	public GameObject restorePurchasesButton;

	[Header("- Demo")]
	public Button playDemoButton;
	public GameObject demoView;
	
	QualityController qualityController;
	/// <summary>
	/// Localized prefixes of the level dialog's title and target-time texts. They are read from the
	/// UI once, before SetLevel appends numbers. SetLanguageUp clears them so they are read again
	/// in the new language.
	/// </summary>
	string initialLevelText = string.Empty;
	string initialTimeText = string.Empty;
	Color redColor = Color.red;
	Color grayColor = Color.gray;
	Color lightGrayColor = Color.gray;
	/// <summary>
	/// Frame rate used by the battery saver. Application.targetFrameRate equal to this value is
	/// what counts as battery saver on.
	/// </summary>
	int framerateLimit = 45;

	/// <summary>
	/// Runs once when the menu scene loads. Steps run in order: colors, panel contents, settings
	/// widgets, restored navigation, dialogs, badges, audio, controller mode and demo UI.
	/// </summary>
	private void Start () {
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		loadingView.SetActive (true);
		// The highlight colors are sampled from existing dialog images before Initialize runs,
		// because Initialize and SelectPower paint labels with redColor and grayColor. Changing
		// these prefab paths changes every highlight color in the menu.
		redColor = levelSelectDialog.transform.GetChild(1).GetChild(2).GetChild(0).GetChild(0).GetComponent<Image>().color;
		grayColor = levelSelectDialog.transform.GetChild(1).GetChild(1).GetChild(0).GetChild(0).GetComponent<Image>().color;
		lightGrayColor = levelsView.transform.GetChild(1).GetChild(0).GetChild(0).GetChild(0).GetChild(1).GetChild(0).GetComponent<Image>().color;
		Initialize ();
		// The control index selects the icon. Index 4 shows the tilt sensitivity view and 5 shows
		// controlsView, the same rule SetControlType uses.
		controlsIcon.sprite = controlsSprites [SettingsData.control];
		if (SettingsData.control == 4) {
			tiltView.SetActive (true);
		} else {
			tiltView.SetActive (false);
		}
		if (SettingsData.control == 5) {
			controlsView.SetActive (true);
		} else {
			controlsView.SetActive (false);
		}
		// SetTiltSensitivityUp keeps sensitivity in 1..6, so subtracting one gives an index into
		// tiltPhrases; for example, sensitivity 3 uses tiltPhrases[2].
		int sensIndex = SettingsData.sensitivity - 1;
		tiltText.PhraseName = tiltPhrases [sensIndex];

		LeanLocalization.GetInstance().SetLanguage(SettingsData.languageName);
		languageText.text = SettingsData.languageName.ToUpper ();

		// Stored volumes are 0 (on) or -80 (off) as written by SetMusic and SetSound, so any
		// nonzero value turns the toggle off.
		if (SettingsData.music != 0) {
			musicToggle.isOn = false;
		}
		if (SettingsData.sound != 0) {
			soundToggle.isOn = false;
		}

		graphicsIcon.sprite = graphicsSprites [SettingsData.graphicsLevel];
		if (!useIAP) {
			creditsButtonUp.SetActive (false);
			creditsButtonDown.SetActive (true);
			restorePurchasesButton.SetActive (false);
			removeAdsButton.gameObject.SetActive (false);
		}
		if (Application.targetFrameRate == framerateLimit) {
			batterySaverText.PhraseName = batterySaverPhrases [0];
		} else {
			batterySaverText.PhraseName = batterySaverPhrases [1];
		}

		// Restores where the player was when coming back from a level. A worldID other than -1
		// means a world was open, so the worlds panel is pushed onto the PanelManager stack above
		// the main panel and that world's button is focused. This is skipped while the powers
		// dialog is due, which keeps the player on the main panel.
		if (!SaveController.demo) {
			ElementSelected es = transform.GetChild (0).GetChild (0).GetComponent<ElementSelected> ();
			if (es.previousSelected == null) {
				es.previousSelected = playButton;
			}
			if (!SettingsData.showPowersDialog) {
				if (SettingsData.worldID != -1) {
					es = worldsView.GetComponent<ElementSelected> ();
					es.previousSelected = worldsView.transform.GetChild (1).GetChild (0).GetChild (0).GetChild (SettingsData.worldID).GetComponent<Button> ();
					es.SelectPrevious ();
					PanelManager pms = transform.GetChild (0).GetComponent<PanelManager> ();
					pms.AddPanelToStack (transform.GetChild (0).GetChild (0).gameObject, worldsView);

					// Unless the return was from a cutscene, the levels panel is pushed too. It
					// focuses the button for levelID when that id is in 0..23, and the first level
					// button otherwise.
					if (!SettingsData.cutScene) {
						es = levelsView.GetComponent<ElementSelected> ();
						if (SettingsData.levelID > -1 && SettingsData.levelID < 24) {
							es.previousSelected = levelsView.transform.GetChild (1).GetChild (0).GetChild (SettingsData.levelID).GetComponent<Button> ();
						} else {
							es.previousSelected = levelsView.transform.GetChild (1).GetChild (0).GetChild (0).GetComponent<Button> ();
						}
						es.SelectPrevious ();
						pms.AddPanelToStack (worldsView, levelsView);
					} else {
						// OpenWorld sets cutScene before loading an intro. Clearing it here means
						// only the worlds panel is restored this time, and later returns restore
						// the levels panel again.
						SettingsData.cutScene = false;
					}
					// SetWorld paints the levels panel for SettingsData.worldID; the argument is
					// the 1-based world number.
					SetWorld (SettingsData.worldID + 1);
				}
			}
		}



		// At most one dialog opens per visit, and the rate dialog takes priority. Each flag is
		// cleared right away so the dialog is shown once. Main UI focus is disabled first so that
		// input goes to the dialog's positive button.
		if (SettingsData.showRateDialog) {
			MainUIDisableFocus ();
			GetComponent<ElementSelect> ().SelectElement (rateDialogPositiveButton);
			rateDialog.GetComponent<DialogManager> ().OpenDialog ();
			DisableRateDialog ();
		} else if (SettingsData.showPowersDialog) {
			MainUIDisableFocus ();
			GetComponent<ElementSelect> ().SelectElement (powersDialogPositiveButton);
			powersDialog.GetComponent<DialogManager> ().OpenDialog ();
			SettingsData.DisablePowersDialog ();
		}

		// The customize badge follows the saved flag; ShowCustomizeBadge(false) also clears that
		// flag if it was still set.
		if (SettingsData.showPowersBadge) {
			ShowCustomizeBadge (true);
		} else {
			ShowCustomizeBadge (false);
		}

		if (SettingsData.showPlayPlus) {
			playPlusButton.gameObject.SetActive (true);
		} else {
			playPlusButton.gameObject.SetActive (false);
		}

		SetSound ();
		showTestControlls.isOn = SettingsData.showTestControls;

		// Without a SaveController, inGame is not reset and the controller or touch navigation
		// setup is skipped.
		if (SaveController.saveController != null) {
			SaveController.saveController.inGame = false;
			scrollBarArrowNavs = GetComponentsInChildren<ScrollBarArrowNav> (true);
			if (SaveController.saveController.controllerAttached) {
				UseController ();
			} else {
				DontUseController ();
			}
		}

		SettingsData.skipSequence = false;

		qualityController = FindObjectOfType<QualityController> ();

		// Demo mode is handled last, so its button swap overrides the play button state set above.
		if (SaveController.demo) {
			ShowDemoUI ();
		}
	}

	/// <summary>
	/// Sets automatic navigation on every Selectable under this menu, inactive ones included, so
	/// panels shown later can be navigated too. It then enables the scroll arrow helpers and
	/// focuses the play button. It relies on scrollBarArrowNavs having been collected in Start.
	/// </summary>
	public void UseController () {
		Navigation nav = new Navigation ();
		nav.mode = Navigation.Mode.Automatic;
		
		Selectable[] selectables = GetComponentsInChildren<Selectable> (true);
		foreach (Selectable sel in selectables) {
			sel.navigation = nav;
		}

		foreach (ScrollBarArrowNav sban in scrollBarArrowNavs) {
			sban.enabled = true;
		}

		EventSystem.current.SetSelectedGameObject (playButton.gameObject);
		EventSystem.current.sendNavigationEvents = true;
	}

	/// <summary>
	/// Reverses UseController: turns navigation off on every Selectable, disables the arrow
	/// helpers, clears the selection and stops navigation events.
	/// </summary>
	public void DontUseController () {
		Navigation nav = new Navigation ();
		nav.mode = Navigation.Mode.None;
		
		Selectable[] selectables = GetComponentsInChildren<Selectable> (true);
		foreach (Selectable sel in selectables) {
			sel.navigation = nav;
		}

		foreach (ScrollBarArrowNav sban in scrollBarArrowNavs) {
			sban.enabled = false;
		}

		EventSystem.current.SetSelectedGameObject (null);
		EventSystem.current.sendNavigationEvents = false;
	}

	/// <summary>
	/// Rebuilds the worlds and customize panels from saveData. ResetData, UnlockAllLevels and
	/// UnlockAllBalls also call it, so the panels match the changed flags. It returns without
	/// changes when there is no SaveController.
	/// </summary>
	void Initialize () {
		if (SaveController.saveController == null) {
			return;
		}

		// Customize
		ball.GetComponent<Renderer> ().material = SaveController.saveController.ballMaterials [SaveController.saveController.saveData.ballSelected];
		// Each button under the worlds grid needs a matching entry in saveData.worlds. A locked
		// world disables its button, shows its lock and requirement icons, and prints
		// starsToUnlock. An unlocked world shows collected stars against three per level; for
		// example, 10 stars in a 24-level world prints "10/72". unlockAllLevels treats every world
		// as unlocked.
		for (int i = 0; i < worldsView.transform.GetChild (1).GetChild (0).GetChild (0).childCount; i++) {
			if (!SaveController.saveController.saveData.worlds [i].unlocked && !SettingsData.unlockAllLevels) {
				worldsView.transform.GetChild (1).GetChild (0).GetChild (0).GetChild (i).GetComponent<Button> ().enabled = false;
				worldsView.transform.GetChild (1).GetChild (0).GetChild (0).GetChild (i).GetChild (0).GetChild (0).gameObject.SetActive (true);
				worldsView.transform.GetChild (1).GetChild (0).GetChild (0).GetChild (i).GetChild (1).GetChild (1).GetChild (2).gameObject.SetActive (true);
				worldsView.transform.GetChild (1).GetChild (0).GetChild (0).GetChild (i).GetChild (1).GetChild (1).GetChild (0).GetComponent<Text> ().text=SaveController.saveController.saveData.worlds[i].starsToUnlock.ToString();
			} else {
				worldsView.transform.GetChild (1).GetChild (0).GetChild (0).GetChild (i).GetComponent<Button> ().enabled = true;
				worldsView.transform.GetChild (1).GetChild (0).GetChild (0).GetChild (i).GetChild (0).GetChild (0).gameObject.SetActive (false);
				worldsView.transform.GetChild (1).GetChild (0).GetChild (0).GetChild (i).GetChild (1).GetChild (1).GetChild (2).gameObject.SetActive (false);
				int starsCollected = SaveController.saveController.saveData.worlds[i].starsCollected;
				string starsCollectedStr = starsCollected.ToString () + "/" + (SaveController.saveController.saveData.worlds [i].levels.Count * 3).ToString();
				worldsView.transform.GetChild (1).GetChild (0).GetChild (0).GetChild (i).GetChild (1).GetChild (1).GetChild (0).GetComponent<Text> ().text=starsCollectedStr;
			}
		}
		// The worlds header shows the overall total, collected against saveData.totalStars.
		string starsCollectedStr0 = SaveController.saveController.saveData.starsCollected.ToString () + "/" + SaveController.saveController.saveData.totalStars.ToString();
		worldsView.transform.GetChild (0).GetChild (1).GetChild (0).GetComponent<Text> ().text = starsCollectedStr0;


		InitializePowers ();


		// Puzzle-piece stars are shown against a third of totalStars; for example, 216 total stars
		// prints "x/72".
		starsCollectedStr0 = SaveController.saveController.saveData.starsForPuzzlePiecesCollected.ToString () + "/" + (SaveController.saveController.saveData.totalStars / 3).ToString ();
		customizeView.transform.GetChild (0).GetChild (1).GetChild (0).GetComponent<Text> ().text = starsCollectedStr0;
		noOfBalls = customizeView.transform.GetChild (1).GetChild (1).GetChild (1).GetChild (0).childCount;
		// Tiles before the last four unlock by puzzle-piece stars, with the threshold taken from
		// the number printed in the tile's own requirement text. int.TryParse leaves requirement
		// at 0 if that text is not a number, which unlocks the tile. The fourth tile from the end
		// needs 120 hearts, and each of the last three depends on its own saved flag. With 12
		// tiles, 0..7 use stars, 8 uses hearts and 9..11 use flags. unlockAllBalls opens them all.
		for (int i = 0; i < noOfBalls; i++) {
			int requirement = -1;

			if (  i < noOfBalls-4) {
				int.TryParse (customizeView.transform.GetChild (1).GetChild (1).GetChild (1).GetChild (0).GetChild (i).GetChild (1).GetChild (1).GetChild (0).GetComponent<Text> ().text, out requirement);
				if (SaveController.saveController.saveData.starsForPuzzlePiecesCollected < requirement && !SettingsData.unlockAllBalls) {
					UIUnlocked (i, false);
				} else {
					UIUnlocked (i, true);
				}
			} else if (i == noOfBalls-4) {
				requirement = 120;
				if (SaveController.saveController.saveData.heartsCollected < requirement && !SettingsData.unlockAllBalls) {
					UIUnlocked (i, false);
				} else {
					UIUnlocked (i, true);
				}
			} else if (i == noOfBalls-3) {
				if (!SaveController.saveController.saveData.goldWhiteUnlocked && !SettingsData.unlockAllBalls) {
					UIUnlocked (i, false);
				} else {
					UIUnlocked (i, true);
				}
			} else if (i == noOfBalls-2) {
				if (!SaveController.saveController.saveData.goldRoseUnlocked && !SettingsData.unlockAllBalls) {
					UIUnlocked (i, false);
				} else {
					UIUnlocked (i, true);
				}
			} else if (i == noOfBalls-1) {
				if (!SaveController.saveController.saveData.goldYellowUnlocked && !SettingsData.unlockAllBalls) {
					UIUnlocked (i, false);
				} else {
					UIUnlocked (i, true);
				}
			}
			// The saved ball gets the red "selected" label; every other tile gets the gray
			// "taptoselect" label.
			if (SaveController.saveController.saveData.ballSelected == i) {
				customizeView.transform.GetChild (1).GetChild (1).GetChild (1).GetChild (0).GetChild (i).GetChild (1).GetChild (2).GetComponent<LeanLocalizedText>().SetPhraseName("selected");
				customizeView.transform.GetChild (1).GetChild (1).GetChild (1).GetChild (0).GetChild (i).GetChild (1).GetChild (2).GetComponent<Text> ().color = redColor;
			} else {
				customizeView.transform.GetChild (1).GetChild (1).GetChild (1).GetChild (0).GetChild (i).GetChild (1).GetChild (2).GetComponent<LeanLocalizedText> ().SetPhraseName("taptoselect");
				customizeView.transform.GetChild (1).GetChild (1).GetChild (1).GetChild (0).GetChild (i).GetChild (1).GetChild (2).GetComponent<Text> ().color = grayColor;
			}
		}
	}

	/// <summary>
	/// Redraws the three power entries from their saved unlock flags, then highlights the saved
	/// ball type through SelectPower, which also saves.
	/// </summary>
	public void InitializePowers () {
		if (SaveController.saveController == null) {
			return;
		}

		// Powers
		PowersUIUnlocked (0, SaveController.saveController.saveData.jumpyUnlocked);
		PowersUIUnlocked (1, SaveController.saveController.saveData.armoredUnlocked);
		PowersUIUnlocked (2, SaveController.saveController.saveData.speedyUnlocked);
		// The saved ballType is passed as an int into SelectPower's switch, where 0 is Normal, 1
		// Armored, 2 Jumpy and 3 Speedy.
		SelectPower ((int)SaveController.saveController.saveData.ballType);
	}

	/// <summary>
	/// Handler for the play button. A worldID of -1 or 5 is reset to the first world. If the intro
	/// for the current worldID has not been shown, worldID is set back to -1 and "World 1 Intro"
	/// loads; otherwise the worlds panel opens.
	/// </summary>
	public void Play () {
		if (SettingsData.worldID == -1 || SettingsData.worldID == 5) {
			SettingsData.worldID = 0;
		}
		if (!SaveController.saveController.saveData.worlds [SettingsData.worldID].cutSceneShown) {
			SettingsData.worldID = -1;
			LoadCutscene ("World 1 Intro");
		} else {
			PanelManager pms = transform.GetChild (0).GetComponent<PanelManager> ();
			pms.SwitchToPanel (worldsView);
		}
	}

	/// <summary>
	/// worldNo is 1-based, and 0 is treated as the first world. For an unseen intro, "World N
	/// Intro" loads when that scene is in the build, with cutScene set so Start skips the levels
	/// panel on return. For example, worldNo 3 gives worldID 2 and "World 3 Intro". If the scene
	/// cannot be loaded, the intro is skipped and the levels panel opens directly.
	/// </summary>
	public void OpenWorld(int worldNo) {
		SettingsData.worldID = worldNo - 1;
		if (SettingsData.worldID == -1) {
			SettingsData.worldID = 0;
		}
		if (!SaveController.saveController.saveData.worlds [SettingsData.worldID].cutSceneShown) {
			if (Application.CanStreamedLevelBeLoaded ("World " + (SettingsData.worldID + 1).ToString () + " Intro")) {
				SettingsData.cutScene = true;
				LoadCutscene ("World " + (SettingsData.worldID + 1).ToString () + " Intro");
			} else {
				Debug.Log ("World " + (SettingsData.worldID + 1).ToString () + " Intro can't load");
				SetWorld (worldNo);
				PanelManager pms = transform.GetChild (0).GetComponent<PanelManager> ();
				pms.SwitchToPanel (levelsView);
			}
		} else {
			SetWorld (worldNo);
			PanelManager pms = transform.GetChild (0).GetComponent<PanelManager> ();
			pms.SwitchToPanel (levelsView);
		}
	}

	/// <summary>
	/// Paints every level button for SettingsData.worldID, which needs a levels entry per button.
	/// Locked levels are disabled with their lock shown. Each of the three marker images turns red
	/// when timeReached, gemsCollected or puzzlePieceCollected is set, and light gray otherwise.
	/// </summary>
	void SetWorld (int worldNo) {
		for (int i = 0; i < levelsView.transform.GetChild (1).GetChild (0).childCount; i++) {
			if (!SaveController.saveController.saveData.worlds [SettingsData.worldID].levels [i].unlocked && !SettingsData.unlockAllLevels) {
				levelsView.transform.GetChild (1).GetChild (0).GetChild (i).GetComponent<Button> ().enabled = false;
				levelsView.transform.GetChild (1).GetChild (0).GetChild (i).GetChild (1).gameObject.SetActive (true);
			} else {
				levelsView.transform.GetChild (1).GetChild (0).GetChild (i).GetComponent<Button> ().enabled = true;
				levelsView.transform.GetChild (1).GetChild (0).GetChild (i).GetChild (1).gameObject.SetActive (false);
			}
			if (SaveController.saveController.saveData.worlds [SettingsData.worldID].levels [i].timeReached) {
				levelsView.transform.GetChild (1).GetChild (0).GetChild (i).GetChild (0).GetChild (1).GetChild (0).GetComponent<Image>().color = redColor;
			} else  {
				levelsView.transform.GetChild (1).GetChild (0).GetChild (i).GetChild (0).GetChild (1).GetChild (0).GetComponent<Image>().color = lightGrayColor;
			}
			if (SaveController.saveController.saveData.worlds [SettingsData.worldID].levels [i].gemsCollected) {
				levelsView.transform.GetChild (1).GetChild (0).GetChild (i).GetChild (0).GetChild (1).GetChild (1).GetComponent<Image>().color = redColor;
			} else {
				levelsView.transform.GetChild (1).GetChild (0).GetChild (i).GetChild (0).GetChild (1).GetChild (1).GetComponent<Image>().color = lightGrayColor;
			}
			if (SaveController.saveController.saveData.worlds [SettingsData.worldID].levels [i].puzzlePieceCollected) {
				levelsView.transform.GetChild (1).GetChild (0).GetChild (i).GetChild (0).GetChild (1).GetChild (2).GetComponent<Image>().color = redColor;
			} else {
				levelsView.transform.GetChild (1).GetChild (0).GetChild (i).GetChild (0).GetChild (1).GetChild (2).GetComponent<Image>().color = lightGrayColor;
			}
			int starsCollected = SaveController.saveController.saveData.worlds [SettingsData.worldID].starsCollected;
			// The header shows the world's stars against three per level, in the same format as
			// the worlds panel.
			string starsCollectedStr = starsCollected.ToString () + "/" + (SaveController.saveController.saveData.worlds [SettingsData.worldID].levels.Count * 3).ToString();
			levelsView.transform.GetChild (0).GetChild (1).GetChild(0).GetComponent<Text> ().text = starsCollectedStr;
		}
	}

	/// <summary>
	/// Fills the level dialog for the 1-based levelNo and stores the zero-based levelID that
	/// LoadScene uses. The title and target-time labels keep the prefix first read from the UI and
	/// append to it, so repeated calls don't stack numbers.
	/// </summary>
	public void SetLevel (int levelNo) {
		SettingsData.levelID = levelNo - 1;
		if (initialLevelText.Equals (string.Empty)) {
			initialLevelText = levelSelectDialog.transform.GetChild (1).GetChild (0).GetChild (0).GetComponent<Text> ().text;
		}
		levelSelectDialog.transform.GetChild (1).GetChild (0).GetChild (0).GetComponent<Text> ().text = initialLevelText + " " + levelNo.ToString ();
		int bestTime = SaveController.saveController.saveData.worlds [SettingsData.worldID].levels [SettingsData.levelID].bestTime;
		// A bestTime of 0 means no time is recorded, so the best-time row is hidden.
		if (bestTime == 0) {
			levelSelectDialog.transform.GetChild (1).GetChild (0).GetChild (1).gameObject.SetActive (false);
		} else {
			levelSelectDialog.transform.GetChild (1).GetChild (0).GetChild (1).gameObject.SetActive (true);
			string timeStr = string.Empty;
			// Seconds are split into minutes and zero-padded seconds: 125 gives 2 and 5, printed
			// "2:05", while 130 prints "2:10".
			if (bestTime % 60 < 10) {
				timeStr = (bestTime / 60).ToString () + ":0" + (bestTime % 60).ToString ();
			} else {
				timeStr = (bestTime / 60).ToString () + ":" + (bestTime % 60).ToString ();
			}
			levelSelectDialog.transform.GetChild (1).GetChild (0).GetChild (1).GetChild (1).GetComponent<Text> ().text = timeStr;
		}
		if (initialTimeText.Equals (string.Empty)) {
			initialTimeText = levelSelectDialog.transform.GetChild (1).GetChild (1).GetChild (0).GetChild (1).GetComponent<Text> ().text;
		}
		string targetTimeStr = string.Empty;
		int timeInSeconds = SaveController.saveController.saveData.worlds [SettingsData.worldID].levels [SettingsData.levelID].timeInSeconds;
		// The target time uses the same minutes and seconds format, for example 90 prints "1:30".
		if (timeInSeconds % 60 < 10) {
			targetTimeStr = (timeInSeconds / 60).ToString () + ":0" + (timeInSeconds % 60).ToString ();
		} else {
			targetTimeStr = (timeInSeconds / 60).ToString () + ":" + (timeInSeconds % 60).ToString ();
		}
		levelSelectDialog.transform.GetChild (1).GetChild (1).GetChild (0).GetChild (1).GetComponent<Text> ().text = initialTimeText + " " + targetTimeStr;
		// Uses the same three flags as SetWorld, but unmet ones turn gray rather than light gray.
		if (SaveController.saveController.saveData.worlds [SettingsData.worldID].levels [SettingsData.levelID].timeReached) {
			levelSelectDialog.transform.GetChild (1).GetChild (1).GetChild (0).GetChild (0).GetComponent<Image>().color = redColor;
		} else {
			levelSelectDialog.transform.GetChild (1).GetChild (1).GetChild (0).GetChild (0).GetComponent<Image>().color = grayColor;
		}
		if (SaveController.saveController.saveData.worlds [SettingsData.worldID].levels [SettingsData.levelID].gemsCollected) {
			levelSelectDialog.transform.GetChild (1).GetChild (1).GetChild (1).GetChild (0).GetComponent<Image>().color = redColor;
		} else {
			levelSelectDialog.transform.GetChild (1).GetChild (1).GetChild (1).GetChild (0).GetComponent<Image>().color = grayColor;
		}
		if (SaveController.saveController.saveData.worlds [SettingsData.worldID].levels [SettingsData.levelID].puzzlePieceCollected) {
			levelSelectDialog.transform.GetChild (1).GetChild (1).GetChild (2).GetChild (0).GetComponent<Image>().color = redColor;
		} else {
			levelSelectDialog.transform.GetChild (1).GetChild (1).GetChild (2).GetChild (0).GetComponent<Image>().color = grayColor;
		}
	}

	/// <summary>
	/// Blocks the level grid through its CanvasGroup and also makes the first Button found under
	/// levelsView non-interactable; LevelEnableFocus restores both.
	/// </summary>
	public void LevelDisableFocus () {
		CanvasGroup group = levelsView.transform.GetChild (1).GetChild (0).GetComponent<CanvasGroup> ();
		group.interactable = false;
		levelsView.GetComponentInChildren<Button> ().interactable = false;
	}

	public void LevelEnableFocus () {
		CanvasGroup group = levelsView.transform.GetChild (1).GetChild (0).GetComponent<CanvasGroup> ();
		group.interactable = true;
		levelsView.GetComponentInChildren<Button> ().interactable = true;
	}

	/// <summary>
	/// LoadScene builds the scene name from SettingsData.worldID and levelID set earlier. Invoke
	/// calls it by name after one second, so renaming LoadScene breaks this call.
	/// </summary>
	public void LoadLevel (string levelName) {
		Invoke("LoadScene", 1f);
	}

	/// <summary>
	/// Shows the loading panel first; the coroutine then waits two seconds before marking inGame
	/// and starting the async load.
	/// </summary>
	public void LoadCutscene (string levelName) {
		PanelManager pms = transform.GetChild (0).GetComponent<PanelManager> ();
		pms.SwitchToPanelAlt (loadingView);
		StartCoroutine (LoadCutsceneDelayed (2, levelName));
	}

	IEnumerator LoadCutsceneDelayed (float secToWait, string levelName) {
		yield return new WaitForSeconds (secToWait);
		SaveController.saveController.inGame = true;
		SceneManager.LoadSceneAsync (levelName);
	}

	/// <summary>
	/// Builds "Level W-L" from the zero-based ids; for example, worldID 1 and levelID 4 give "Level
	/// 2-5". A name that is not in the build falls back to "MainMenu".
	/// </summary>
	private void LoadScene () {
		SaveController.saveController.inGame = true;
		string nextLevelName = "Level " + (SettingsData.worldID + 1).ToString () + "-" + (SettingsData.levelID + 1).ToString ();
		if (!Application.CanStreamedLevelBeLoaded (nextLevelName)) {
			nextLevelName = "MainMenu";
		}
		SceneManager.LoadSceneAsync (nextLevelName);
	}

	/// <summary>
	/// Here index 0 is jumpy, 1 armored and 2 speedy, unlike SelectPower. An unlocked power gets an
	/// interactable button with its lock and requirements hidden. Without IAP, or once the power is
	/// owned, the buy button and requirements child 2 are hidden and the state label is shown; it
	/// reads "locked" when IAP is off and the power is still locked. With IAP and a locked power,
	/// the buy button shows instead of the label.
	/// </summary>
	private void PowersUIUnlocked (int i, bool unlocked) {
		// Icons, lock and requirement state
		switch (i) {
		case 0:
			jumpyButton.interactable = unlocked;
			jumpyLock.SetActive (!unlocked);
			jumpyRequirements.SetActive (!unlocked);
			if (!useIAP || SaveController.saveController.saveData.jumpyUnlocked) {
				buyJumpyButton.gameObject.SetActive (false);
				jumpyPowerState.gameObject.SetActive (true);
				jumpyRequirements.transform.GetChild (2).gameObject.SetActive (false);
				if (!useIAP && !SaveController.saveController.saveData.jumpyUnlocked) {
					jumpyPowerState.SetPhraseName ("locked");
					jumpyPowerState.UpdateLocalization ();
				}
			} else {
				buyJumpyButton.gameObject.SetActive (!unlocked);
				jumpyPowerState.gameObject.SetActive (unlocked);
			}
			break;
		case 1:
			armoredButton.interactable = unlocked;
			armoredLock.SetActive (!unlocked);
			armoredRequirements.SetActive (!unlocked);
			if (!useIAP || SaveController.saveController.saveData.armoredUnlocked) {
				buyArmoredButton.gameObject.SetActive (false);
				armoredPowerState.gameObject.SetActive (true);
				armoredRequirements.transform.GetChild (2).gameObject.SetActive (false);
				if (!useIAP && !SaveController.saveController.saveData.armoredUnlocked) {
					armoredPowerState.SetPhraseName ("locked");
					armoredPowerState.UpdateLocalization ();
				}
			} else {
				buyArmoredButton.gameObject.SetActive (!unlocked);
				armoredPowerState.gameObject.SetActive (unlocked);
			}
			break;
		case 2:
			speedyButton.interactable = unlocked;
			speedyLock.SetActive (!unlocked);
			speedyRequirements.SetActive (!unlocked);
			if (!useIAP || SaveController.saveController.saveData.speedyUnlocked) {
				buySpeedyButton.gameObject.SetActive (false);
				speedyPowerState.gameObject.SetActive (true);
				speedyRequirements.transform.GetChild (2).gameObject.SetActive (false);
				if (!useIAP && !SaveController.saveController.saveData.speedyUnlocked) {
					speedyPowerState.SetPhraseName ("locked");
					speedyPowerState.UpdateLocalization ();
				}
			} else {
				buySpeedyButton.gameObject.SetActive (!unlocked);
				speedyPowerState.gameObject.SetActive (unlocked);
			}
			break;
		}
	}

	/// <summary>
	/// First resets the normal label and every unlocked power's label to gray "taptoselect",
	/// leaving locked ones with their "locked" text. It then paints the chosen type red, stores it
	/// in ballType and saves. A type outside 0..3 leaves all labels gray and keeps the old
	/// ballType, but still saves.
	/// </summary>
	public void SelectPower (int type) {
		normalPowerState.SetPhraseName ("taptoselect");
		normalPowerState.UpdateLocalization ();
		normalPowerState.GetComponent<Text> ().color = grayColor;
		if (SaveController.saveController != null) {
			if (SaveController.saveController.saveData.jumpyUnlocked) {
				jumpyPowerState.SetPhraseName ("taptoselect");
				jumpyPowerState.UpdateLocalization ();
				jumpyPowerState.GetComponent<Text> ().color = grayColor;
			}
			if (SaveController.saveController.saveData.armoredUnlocked) {
				armoredPowerState.SetPhraseName ("taptoselect");
				armoredPowerState.UpdateLocalization ();
				armoredPowerState.GetComponent<Text> ().color = grayColor;
			}
			if (SaveController.saveController.saveData.speedyUnlocked) {
				speedyPowerState.SetPhraseName ("taptoselect");
				speedyPowerState.UpdateLocalization ();
				speedyPowerState.GetComponent<Text> ().color = grayColor;
			}
		}
		switch (type) {
		case 0:
			normalPowerState.SetPhraseName ("selected");
			normalPowerState.UpdateLocalization ();
			normalPowerState.GetComponent<Text> ().color = redColor;
			if (SaveController.saveController != null) {
				SaveController.saveController.saveData.ballType = BallController.BallType.Normal;
			}
			break;
		case 1:
			armoredPowerState.SetPhraseName ("selected");
			armoredPowerState.UpdateLocalization ();
			armoredPowerState.GetComponent<Text> ().color = redColor;
			if (SaveController.saveController != null) {
				SaveController.saveController.saveData.ballType = BallController.BallType.Armored;
			}
			break;
		case 2:
			jumpyPowerState.SetPhraseName ("selected");
			jumpyPowerState.UpdateLocalization ();
			jumpyPowerState.GetComponent<Text> ().color = redColor;
			if (SaveController.saveController != null) {
				SaveController.saveController.saveData.ballType = BallController.BallType.Jumpy;
			}
			break;
		case 3:
			speedyPowerState.SetPhraseName ("selected");
			speedyPowerState.UpdateLocalization ();
			speedyPowerState.GetComponent<Text> ().color = redColor;
			if (SaveController.saveController != null) {
				SaveController.saveController.saveData.ballType = BallController.BallType.Speedy;
			}
			break;
		}

		if (SaveController.saveController != null) {
			SaveController.saveController.Save ();
		}
	}

	/// <summary>
	/// Hiding the badge also clears SettingsData.showPowersBadge through DisablePowersBadge;
	/// showing it leaves the flag as it is.
	/// </summary>
	public void ShowCustomizeBadge (bool state) {
		customizeViewBadge.SetActive (state);
		if (!state && SettingsData.showPowersBadge) {
			SettingsData.DisablePowersBadge ();
		}
	}

	/// <summary>
	/// Tile layout: child 0/0 and the requirement text at 1/1 show only while the tile is locked,
	/// and the select label at 1/2 only while it is unlocked. The Button component is disabled
	/// rather than made non-interactable.
	/// </summary>
	private void UIUnlocked (int i, bool unlocked) {
		customizeView.transform.GetChild (1).GetChild (1).GetChild (1).GetChild (0).GetChild (i).GetComponent<Button> ().enabled = unlocked;
		customizeView.transform.GetChild (1).GetChild (1).GetChild (1).GetChild (0).GetChild (i).GetChild (0).GetChild (0).gameObject.SetActive (!unlocked);
		customizeView.transform.GetChild (1).GetChild (1).GetChild (1).GetChild (0).GetChild (i).GetChild (1).GetChild (1).gameObject.SetActive (!unlocked);
		customizeView.transform.GetChild (1).GetChild (1).GetChild (1).GetChild (0).GetChild (i).GetChild (1).GetChild (2).gameObject.SetActive (unlocked);
	}

	/// <summary>
	/// Moves the "selected" label from the previously saved ball to index and applies the matching
	/// material from ballMaterials. The choice goes into saveData and sets ballCustomized, but it
	/// is written to storage only by SaveCustomization.
	/// </summary>
	public void SelectBall (int index) {
		customizeView.transform.GetChild (1).GetChild (1).GetChild (1).GetChild (0).GetChild (SaveController.saveController.saveData.ballSelected).GetChild (1).GetChild (2).GetComponent<LeanLocalizedText>().SetPhraseName("taptoselect");
		customizeView.transform.GetChild (1).GetChild (1).GetChild (1).GetChild (0).GetChild (SaveController.saveController.saveData.ballSelected).GetChild (1).GetChild (2).GetComponent<Text> ().color = grayColor;
		SaveController.saveController.saveData.ballSelected = index;
		customizeView.transform.GetChild (1).GetChild (1).GetChild (1).GetChild (0).GetChild (index).GetChild (1).GetChild (2).GetComponent<LeanLocalizedText> ().SetPhraseName ("selected");
		customizeView.transform.GetChild (1).GetChild (1).GetChild (1).GetChild (0).GetChild (index).GetChild (1).GetChild (2).GetComponent<Text> ().color = redColor;
		ball.GetComponent<Renderer> ().material = SaveController.saveController.ballMaterials [SaveController.saveController.saveData.ballSelected];
		ballCustomized = true;
	}

	public void SaveCustomize () {
		SaveCustomization ();
	}

	/// <summary>
	/// Static, so it can be called without a menu instance. It saves when a SaveController exists
	/// and clears ballCustomized in either case.
	/// </summary>
	public static void SaveCustomization () {
		if (SaveController.saveController != null) {
			SaveController.saveController.Save ();
		}
		ballCustomized = false;
	}

	/// <summary>
	/// Static, so it holds one value for the class rather than per menu instance. It is true from
	/// SelectBall until the next SaveCustomization.
	/// </summary>
	public static bool ballCustomized = false;

	/// <summary>
	/// Cycles control through 0..5 and skips 4 when there is no accelerometer. From 3 it becomes 4,
	/// or 5 without one; from 5 it wraps to 0. The icon and the tilt and controls views follow the
	/// same rule as in Start.
	/// </summary>
	public void SetControlType () {
		SettingsData.control++;
		if (SettingsData.control == 4 && !SystemInfo.supportsAccelerometer) {
			SettingsData.control++;
		}
		if (SettingsData.control > 5) {
			SettingsData.control = 0;
		}
		controlsIcon.sprite = controlsSprites [SettingsData.control];
		if (SettingsData.control == 4) {
			tiltView.SetActive (true);
		} else {
			tiltView.SetActive (false);
		}
		if (SettingsData.control == 5) {
			controlsView.SetActive (true);
		} else {
			controlsView.SetActive (false);
		}
	}

	/// <summary>
	/// Steps sensitivity through 1..6 with wrap-around in both directions: 6 up gives 1, and 1 down
	/// gives 6.
	/// </summary>
	public void SetTiltSensitivityUp (bool up) {
		if (up) {
			SettingsData.sensitivity++;
			if (SettingsData.sensitivity > 6) {
				SettingsData.sensitivity = 1;
			}
		} else {
			SettingsData.sensitivity--;
			if (SettingsData.sensitivity < 1) {
				SettingsData.sensitivity = 6;
			}
		}
		int sensIndex = SettingsData.sensitivity - 1;
		tiltText.PhraseName = tiltPhrases [sensIndex];
		tiltText.UpdateLocalization ();
	}

	/// <summary>
	/// Writes 0 or -80 decibels to the exposed "MusicVol" mixer parameter; -80 is the mixer's
	/// lowest level, effectively silent.
	/// </summary>
	public void SetMusic () {
		if (musicToggle.isOn) {
			SettingsData.music = 0;
		} else {
			SettingsData.music = -80;
		}
		audioMixer.SetFloat ("MusicVol", SettingsData.music);
	}

	/// <summary>
	/// A single toggle drives both the "SFXVol" and "WorldVol" parameters with the same 0 or -80
	/// value.
	/// </summary>
	public void SetSound () {
		if (soundToggle.isOn) {
			SettingsData.sound = 0;
		} else {
			SettingsData.sound = -80;
		}
		audioMixer.SetFloat ("SFXVol", SettingsData.sound);
		audioMixer.SetFloat ("WorldVol", SettingsData.sound);
	}

	/// <summary>
	/// Finds the current language in LeanLocalization's list and steps through it with wrap-around;
	/// for example, going up from the last language selects the first. The cached dialog prefixes
	/// are cleared so SetLevel reads them again in the new language.
	/// </summary>
	public void SetLanguageUp (bool up) {
		int index = LeanLocalization.GetInstance().Languages.IndexOf(SettingsData.languageName);
		if (up) {
			index++;
			if (index == LeanLocalization.GetInstance().Languages.Count) {
				index = 0;
			}
		} else {
			index--;
			if (index == -1) {
				index = LeanLocalization.GetInstance().Languages.Count - 1;
			}
		}
		SettingsData.languageName = LeanLocalization.GetInstance().Languages[index];
		LeanLocalization.GetInstance().SetLanguage(SettingsData.languageName);
		languageText.text = SettingsData.languageName.ToUpper ();
		initialLevelText = string.Empty;
		initialTimeText = string.Empty;
	}

	/// <summary>
	/// Cycles through Unity's quality levels, and graphicsSprites needs one sprite per level. Below
	/// level 3 the screen runs at half the initial size, so 1920x1080 becomes 960x540. A
	/// QualityController, if one was found in Start, is told to apply the new level.
	/// </summary>
	public void SetGraphicsQuality () {
		SettingsData.graphicsLevel++;
		if (SettingsData.graphicsLevel == QualitySettings.names.Length) {
			SettingsData.graphicsLevel = 0;
		}
		graphicsIcon.sprite = graphicsSprites [SettingsData.graphicsLevel];
		QualitySettings.SetQualityLevel (SettingsData.graphicsLevel, false);
		if (SettingsData.graphicsLevel < 3) {
			Screen.SetResolution (SettingsData.initialScreenWidth / 2, SettingsData.initialScreenHeight / 2, true);
		} else {
			Screen.SetResolution (SettingsData.initialScreenWidth, SettingsData.initialScreenHeight, true);
		}
		if (qualityController != null) {
			qualityController.SetQualityLevel ();
		}
	}

	/// <summary>
	/// Toggles between capping at framerateLimit and -1, the platform default rate, and swaps the
	/// label phrase to match.
	/// </summary>
	public void ChangeBatterySaverState () {
		if (Application.targetFrameRate != framerateLimit) {
			Application.targetFrameRate = framerateLimit;
			batterySaverText.PhraseName = batterySaverPhrases [0];
			batterySaverText.UpdateLocalization ();
		} else {
			Application.targetFrameRate = -1;
			batterySaverText.PhraseName = batterySaverPhrases [1];
			batterySaverText.UpdateLocalization ();
		}
	}

	public void SaveSettings () {
		SettingsData.SaveSettingsData ();
	}

	/// <summary>
	/// Clears progress through SaveController.Reset and turns off both unlock-all overrides in
	/// PlayerPrefs. It hides the play-plus button if it was shown, then redraws both panels through
	/// Initialize.
	/// </summary>
	public void ResetData (bool playPlus) {
		SaveController.saveController.Reset ();

		SettingsData.unlockAllLevels = false;
		SettingsData.unlockAllBalls = false;
		PlayerPrefs.SetInt ("UnlockAllLevels", (SettingsData.unlockAllLevels ? 1 : 0));
		PlayerPrefs.SetInt ("UnlockAllBalls", (SettingsData.unlockAllBalls ? 1 : 0));
		if (SettingsData.showPlayPlus) {
			SettingsData.DisablePlayPlus();
			playPlusButton.gameObject.SetActive (false);
		}

		Initialize ();
	}

	/// <summary>
	/// GetComponentsInChildren without the inactive flag affects only the currently active
	/// selectables under settingsView.
	/// </summary>
	public void SettingsUIDisableFocus () {
		Selectable[] selectables = settingsView.GetComponentsInChildren<Selectable> ();
		foreach (Selectable sel in selectables) {
			sel.interactable = false;
		}
	}

	public void SettingsUIEnableFocus () {
		Selectable[] selectables = settingsView.GetComponentsInChildren<Selectable> ();
		foreach (Selectable sel in selectables) {
			sel.interactable = true;
		}
	}

	public void DisableRateDialog () {
		SettingsData.DisableRateDialog ();
	}

	/// <summary>
	/// A rating of 1 to 3 swaps the follow-up text and makes RateSecondaryOK open the feedback mail
	/// instead of the store.
	/// </summary>
	public void Rate1_3 () {
		negativeRating = true;
		rateSecondaryText.SetPhraseName ("feedback_proceed_negative");
		rateSecondaryText.UpdateLocalization ();
	}

	/// <summary>
	/// Opens either the store listing for Application.identifier or a mailto with an escaped
	/// subject. In both cases the rate dialog is disabled so it is not offered again.
	/// </summary>
	public void RateSecondaryOK () {
		if (!negativeRating) {
			Application.OpenURL("market://details?id=" + Application.identifier);
		} else {
			Application.OpenURL("mailto:support@studio.example?subject=" + EscapeURL("Problem with TLBTC"));
		}
		SettingsData.DisableRateDialog ();
	}

	string EscapeURL (string url) {
		return WWW.EscapeURL(url).Replace("+","%20");
	}


	/// <summary>
	/// Like the settings variant, this only toggles active selectables under mainView. The dialogs
	/// in Start disable it before opening.
	/// </summary>
	public void MainUIDisableFocus () {
		Selectable[] selectables = mainView.GetComponentsInChildren<Selectable> ();
		foreach (Selectable sel in selectables) {
			sel.interactable = false;
		}
	}

	public void MainUIEnableFocus () {
		Selectable[] selectables = mainView.GetComponentsInChildren<Selectable> ();
		foreach (Selectable sel in selectables) {
			sel.interactable = true;
		}
	}
		
	/// <summary>
	/// Sets the override, stores it under its PlayerPrefs key and redraws the panels; ResetData
	/// turns it back off.
	/// </summary>
	public void UnlockAllLevels () {
		SettingsData.unlockAllLevels = true;
		PlayerPrefs.SetInt ("UnlockAllLevels", (SettingsData.unlockAllLevels ? 1 : 0));
		Initialize ();
	}
		
	/// <summary>
	/// Marks friendSaved on the first five worlds and saves, so saveData.worlds needs at least five
	/// entries.
	/// </summary>
	public void RescueAllFriends () {
		if (SaveController.saveController == null) {
			return;
		}

		for (int i = 0; i < 5; i++) {
			SaveController.saveController.saveData.worlds [i].friendSaved = true;
		}
		SaveController.saveController.Save ();
	}

	public void UnlockAllBalls () {
		SettingsData.unlockAllBalls = true;
		PlayerPrefs.SetInt ("UnlockAllBalls", (SettingsData.unlockAllBalls ? 1 : 0));
		Initialize ();
	}

	/// <summary>
	/// Stores the flag in SettingsData and in PlayerPrefs as 1 or 0.
	/// </summary>
	public void ShowTestControls (bool value) {
		SettingsData.showTestControls = value;
		PlayerPrefs.SetInt ("ShowTestControls", (SettingsData.showTestControls ? 1 : 0));
	}

	/// <summary>
	/// Swaps the normal play button for the demo one. When returning with a world id, it pushes
	/// demoView onto the panel stack above the main panel and focuses that world's entry, as Start
	/// does for worldsView.
	/// </summary>
	private void ShowDemoUI () {
		playButton.gameObject.SetActive (false);
		playDemoButton.gameObject.SetActive (true);
		if (SettingsData.worldID != -1) {
			ElementSelected es = demoView.GetComponent<ElementSelected> ();
			es.previousSelected = demoView.transform.GetChild (1).GetChild (0).GetChild (0).GetChild (SettingsData.worldID).GetComponent<Button> ();
			es.SelectPrevious ();
			PanelManager pms = transform.GetChild (0).GetComponent<PanelManager> ();
			pms.AddPanelToStack (transform.GetChild (0).GetChild (0).gameObject, demoView);
		}
	}

	public void PlayDemo () {
		PanelManager pms = transform.GetChild (0).GetComponent<PanelManager> ();
		pms.SwitchToPanel (demoView);
	}

	/// <summary>
	/// Expects names like "Level 2-5": the text after the first space is split on '-', giving
	/// worldID 1 and levelID 4. LoadScene then rebuilds the same name after 0.1 s. A name without a
	/// space or a dash makes the parse throw.
	/// </summary>
	public void LoadDemoLevel (string levelName) {
		SettingsData.worldID = int.Parse (levelName.Split (' ')[1].Split('-')[0]) - 1;
		SettingsData.levelID = int.Parse (levelName.Split (' ')[1].Split('-')[1]) - 1;
		Invoke ("LoadScene", 0.1f);
	}
}
