// Compile-only skeleton; the achievements issue fills it.
using UnityEngine;

public class AchievementUnlocker
{
	public static AchievementUnlocker Instance { get { return _instance ?? (_instance = new AchievementUnlocker()); } }
	static AchievementUnlocker _instance;
	public void ValidateAchievements() { }
	public void LevelCompleted(int world, int level, int coins, bool secret, GameProgression.Rank rank) { }
	public void UnlockDavyJonesLocker() { }
	public void SpawnedCockatrice() { }
	public void KilledCockatrice() { }
}
