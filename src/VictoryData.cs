/*
 * Bundles level result values into one object that its constructor fills completely. It holds two
 * flags for each of three stars, a target time and a level time as strings, a new-best flag, and a
 * world index. The -1 initializer on worldUnlocked is always replaced by the constructor's
 * argument.
 */
using UnityEngine;

public class VictoryData
{
    public bool star1;
    public bool star1done;
    public bool star2;
    public bool star2done;
    public bool star3;
    public bool star3done;
    public string targetTime;
    public string levelTime;
    public bool newBest;
    public int worldUnlocked = -1;

    public VictoryData(bool star1, bool star1done, bool star2, bool star2done, bool star3, bool star3done, string targetTime, string levelTime, bool newBest, int worldUnlocked)
    {
        this.star1 = star1;
        this.star1done = star1done;
        this.star2 = star2;
        this.star2done = star2done;
        this.star3 = star3;
        this.star3done = star3done;
        this.targetTime = targetTime;
        this.levelTime = levelTime;
        this.newBest = newBest;
        this.worldUnlocked = worldUnlocked;
    }
}
