/*
 * Serializable record of a player's progress, written and read by SaveController with
 * BinaryFormatter.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

[System.Serializable]
public class SaveData
{
    public int starsCollected;
    public int totalStars;
    public int heartsCollected;
    public int starsForTimeCollected;
    public int starsForGemsCollected;
    public int starsForPuzzlePiecesCollected;
    public int ballSelected;

    public bool jumpyUnlocked;
    public bool armoredUnlocked;
    public bool speedyUnlocked;
    public bool outroShown;

    public BallController.BallType ballType;

    public List<WorldData.World> worlds;

    // New save system with version 2
    // Adding this to handle migration scenario
    [OptionalField(VersionAdded = 2)]
    public bool goldWhiteUnlocked;

    /// <summary>
    /// OptionalField lets files written before these fields existed deserialize, leaving the fields
    /// false.
    /// </summary>
    [OptionalField(VersionAdded = 2)]
    public bool goldRoseUnlocked;

    [OptionalField(VersionAdded = 2)]
    public bool goldYellowUnlocked;

    /// <summary>
    /// SaveController.Load compares this stamp with its own saveVersion to decide between direct
    /// use and NewSaveVersion.
    /// </summary>
    public int saveVersion = 2;

    public bool showAds = true;
}
