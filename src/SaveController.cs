/*
 * Keeps a single SaveController alive across scenes. It loads the player's progress from a binary
 * file in the persistent data path, migrates it when the stored version differs, and writes it
 * back after every change. The world list is always rebuilt by deep-copying the WorldData template
 * on the same object. On Start it applies stored settings to localization and the audio mixer.
 * Each frame it watches input to switch between controller and pointer modes, then broadcasts the
 * change to every root hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine.Audio;

public class SaveController : MonoBehaviour
{
    public AudioMixer audioMixer;
    public SaveData saveData; 
    public Material[] ballMaterials;
    public bool controllerAttached, inGame, demoVersion;

	/// <summary>
	/// Static mirror of demoVersion for callers without a reference. Awake writes it before the
	/// singleton check, so a duplicate instance overwrites it before destroying itself.
	/// </summary>
	public static bool demo = false;

    public int saveVersion = 1;

    private string filename = "tlbtc.sav";
	
    public static SaveController saveController = null;

    void Awake()
    {
		demo = demoVersion;
		
        // The first instance becomes the shared one and survives scene loads. Later copies destroy
        // themselves, so Load runs once per session.
        if(saveController == null)
        {
            saveController = this;
            DontDestroyOnLoad(gameObject);
            Load();
        }
        else
            Destroy(gameObject);
    }

    void Start()
    {
        // Settings must be loaded here, before the language and mixer calls below read them.
        SettingsData.LoadSettingsData();
        
        Lean.LeanLocalization.GetInstance().SetLanguage(SettingsData.languageName);

        audioMixer.SetFloat("MusicVol", SettingsData.music);
        audioMixer.SetFloat("SFXVol", SettingsData.sound);
        audioMixer.SetFloat("WorldVol", SettingsData.sound);
    }

    void Update()
    {
        if(inGame)
            return;

        if(!controllerAttached)
        {
            // Input.anyKeyDown also fires for mouse buttons, so mouse clicks and Escape are
            // filtered out first. Any other key or joystick button switches to controller mode.
            if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2) || Input.GetKeyDown(KeyCode.Escape))
                return;

            if(Input.anyKeyDown)
            {
                controllerAttached = true;
                BroadcastAll("UseController", null);
				AndroidDebugLogWindow.debug("Controller attached");
			}
        }
        else
        {
            // Any mouse click or touch switches back to pointer mode.
            if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2) || Input.touchCount > 0)
            {
                controllerAttached = false;
                BroadcastAll("DontUseController", null);
                AndroidDebugLogWindow.debug("Controller detached");
            }
        }
    }

    public static void BroadcastAll(string methodName, object msg) {
        GameObject[] gos = (GameObject[]) GameObject.FindObjectsOfType(typeof(GameObject));
        foreach (GameObject go in gos) {
            // Only root objects are messaged because BroadcastMessage already walks each root's
            // children, so every object receives the message once. Objects without a receiver are
            // skipped silently.
            if (go && go.transform.parent == null) {
                go.gameObject.BroadcastMessage(methodName, msg, SendMessageOptions.DontRequireReceiver );
            }                
        }
    }

    [ContextMenu("Refresh World Data")]
    private void RefreshWorldData()
    {
        saveData.worlds = DeepCopy<List<WorldData.World>>(GetComponent<WorldData>().worldsList);

        if(saveData.worlds.Count > 0)
        {
            saveData.worlds[0].unlocked = true;
            if(saveData.worlds[0].levels.Count > 0)
                saveData.worlds[0].levels[0].unlocked = true;
        }

        // Counts every world as having as many levels as the first, at three stars per level. For
        // example, 4 worlds of 12 levels give 144.
        saveData.totalStars = saveData.worlds.Count * saveData.worlds[0].levels.Count * 3;

        Save();
    }

    [ContextMenu("Load")]
    public void Load()
    {
        if(File.Exists(Application.persistentDataPath + "/" + filename))
		{
			BinaryFormatter bf = new BinaryFormatter();
			FileStream file = File.Open(Application.persistentDataPath + "/" + filename, FileMode.Open);
			SaveData data = (SaveData) bf.Deserialize(file);
			file.Close();

            // A file from another version is not used as is; NewSaveVersion merges its progress
            // into a fresh template copy.
            if(data.saveVersion == saveVersion)
                saveData = data;
            else
                NewSaveVersion(data);
		}
		else
        {
            // New save game
            if(saveData.worlds == null)
            {
                // Worlds are only built when none exist yet. The file is written in either case,
                // so the next launch takes the branch above.
                saveData.worlds = DeepCopy<List<WorldData.World>>(GetComponent<WorldData>().worldsList);

                if(saveData.worlds.Count > 0)
                {
                    saveData.worlds[0].unlocked = true;
                    if(saveData.worlds[0].levels.Count > 0)
                        saveData.worlds[0].levels[0].unlocked = true;
                }

                saveData.totalStars = saveData.worlds.Count * saveData.worlds[0].levels.Count * 3;
            }

			Save();
        }
    }

    [ContextMenu("Save")]
    public void Save()
    {
        BinaryFormatter bf = new BinaryFormatter();
		FileStream file = File.Create(Application.persistentDataPath + "/" + filename);
		bf.Serialize(file, saveData);
		file.Close();
    }

    public void NewSaveVersion(SaveData oldSaveData)
    {
        // Scalar progress is carried over field by field. A SaveData field that is not listed here
        // is lost on migration.
        saveData.starsCollected = oldSaveData.starsCollected;
        saveData.heartsCollected = oldSaveData.heartsCollected;
        saveData.starsForTimeCollected = oldSaveData.starsForTimeCollected;
        saveData.starsForGemsCollected = oldSaveData.starsForGemsCollected;
        saveData.starsForPuzzlePiecesCollected = oldSaveData.starsForPuzzlePiecesCollected;
        saveData.ballSelected = oldSaveData.ballSelected;
        saveData.ballType = oldSaveData.ballType;
        saveData.jumpyUnlocked = oldSaveData.jumpyUnlocked;
        saveData.armoredUnlocked = oldSaveData.armoredUnlocked;
        saveData.speedyUnlocked = oldSaveData.speedyUnlocked;
        saveData.outroShown = oldSaveData.outroShown;
        saveData.showAds = oldSaveData.showAds;
        saveData.worlds = DeepCopy<List<WorldData.World>>(GetComponent<WorldData>().worldsList);

        // Worlds past the old file's count keep the template state. For each existing world, the
        // old progress is kept, but its unlock threshold and level target times are refreshed from
        // the template before it replaces the template entry.
        for(int i = 0; i < saveData.worlds.Count; i++)
        {
            if(i < oldSaveData.worlds.Count)
            {
                oldSaveData.worlds[i].starsToUnlock = saveData.worlds[i].starsToUnlock;

                for(int j = 0; j < oldSaveData.worlds[i].levels.Count; j++)
                {
                    oldSaveData.worlds[i].levels[j].timeInSeconds = saveData.worlds[i].levels[j].timeInSeconds;
                }

                saveData.worlds[i] = oldSaveData.worlds[i];
            }
        }

        saveData.totalStars = saveData.worlds.Count * saveData.worlds[0].levels.Count * 3;

        // In version 2, the three gold balls take over the old power unlock flags. A player who
        // had seen the outro gets all powers unlocked and the badge, dialog and PlayPlus flags
        // raised.
        if(saveVersion == 2)
        {
            saveData.goldWhiteUnlocked = oldSaveData.armoredUnlocked;
            saveData.goldRoseUnlocked = oldSaveData.jumpyUnlocked;
            saveData.goldYellowUnlocked = oldSaveData.speedyUnlocked;

            if(saveData.outroShown)
            {
                saveData.armoredUnlocked = true;
                saveData.jumpyUnlocked = true;
                saveData.speedyUnlocked = true;

                SettingsData.EnablePowersBadge(true);
                SettingsData.EnablePlayPlus();
            }
        }

        // Stamped before saving so the next Load takes the direct path.
        saveData.saveVersion = saveVersion;

        Save();
    }

    /// <summary>
    /// Returns progress to a fresh game but leaves ballType, the power unlocks and showAds
    /// unchanged.
    /// </summary>
    public void Reset()
    {
        saveData.saveVersion = saveVersion;
        saveData.starsCollected = 0;
        saveData.heartsCollected = 0;
        saveData.starsForTimeCollected = 0;
        saveData.starsForGemsCollected = 0;
        saveData.starsForPuzzlePiecesCollected = 0;
        saveData.ballSelected = 0;
        saveData.outroShown = false;

        saveData.worlds = DeepCopy<List<WorldData.World>>(GetComponent<WorldData>().worldsList);

        if(saveData.worlds.Count > 0)
        {
            saveData.worlds[0].unlocked = true;
            if(saveData.worlds[0].levels.Count > 0)
                saveData.worlds[0].levels[0].unlocked = true;
        }

        saveData.totalStars = saveData.worlds.Count * saveData.worlds[0].levels.Count * 3;

        saveData.goldWhiteUnlocked = false;
        saveData.goldRoseUnlocked = false;
        saveData.goldYellowUnlocked = false;

        Save();
    }

    /// <summary>
    /// Round-trips the object through BinaryFormatter in memory, so T and everything it references
    /// must be [Serializable]. The copy shares no references with the input, so edits to saved
    /// worlds never reach the WorldData template.
    /// </summary>
    private T DeepCopy<T>(T objectToCopy) 
    {
        MemoryStream ms = new MemoryStream();
        BinaryFormatter bf = new BinaryFormatter();
        bf.Serialize(ms, objectToCopy);
        ms.Position = 0;

        T deepCopy = (T) bf.Deserialize(ms);
        ms.Close();
        ms.Dispose();

        return deepCopy; 
    }
}
