/*
 * Serializable progress data for worlds and their levels. Each world carries a star count needed
 * to unlock it, stars collected, unlock and story flags, and its levels. Each level records unlock
 * state, best time, a target time and collection flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldData : MonoBehaviour {
	public List<World> worldsList = new List<World>(1);

	private void AddNew()
	{
		worldsList.Add(new World());
	}

	private void Remove(int index)
	{
		worldsList.RemoveAt(index);
	}

	[System.Serializable]
	public class World
	{
		public int worldID;
		public int starsToUnlock;
		public int starsCollected;
		public bool unlocked = false;
		public bool friendSaved = false;
		public bool cutSceneShown = false;

		public List<Level> levels = new List<Level>(1);
	}
}


[System.Serializable]
public class Level
{
	public int levelID;
	public bool unlocked;

	public int bestTime;
	public int timeInSeconds;						// time to reach
	public bool timeReached;

	public bool gemsCollected;
	public bool puzzlePieceCollected;
}
