using UnityEngine;

/// <summary>
/// Turns the game's reports into achievement statuses, in percent with 100 for earned. A status only
/// rises: it is kept in InventoryManager and handed to the platform. Cockatrices are counted per
/// loaded level.
/// </summary>
public class AchievementUnlocker : MonoBehaviour
{
	public const float earned = 100f;

	private const string davyJonesLocker = "davy_jones_locker";
	private const string cockatriceHunter = "cockatrice_hunter";
	private const string rankS = "rank_s";
	private const string secretFound = "secret_found";
	/// <summary>
	/// One per world; its status is the share of the world's 13 levels up to the furthest one
	/// completed.
	/// </summary>
	private const string worldProgress = "world_{0}_progress";

	private static AchievementUnlocker _instance;

	private int spawnedCockatrices;
	private int killedCockatrices;

	public static AchievementUnlocker Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject unlocker = new GameObject("Achievement Unlocker");
				DontDestroyOnLoad(unlocker);
				_instance = unlocker.AddComponent<AchievementUnlocker>();
			}
			return _instance;
		}
	}

	void OnLevelWasLoaded(int level)
	{
		spawnedCockatrices = 0;
		killedCockatrices = 0;
	}

	public void LevelCompleted(int world, int level, int coins, bool secret, GameProgression.Rank rank)
	{
		Raise(string.Format(worldProgress, world), (level + 1) * earned / GameProgression.LevelsPerWorld);
		if (rank == GameProgression.Rank.S)
			Raise(rankS, earned);
		if (secret)
			Raise(secretFound, earned);
	}

	public void UnlockDavyJonesLocker()
	{
		Raise(davyJonesLocker, earned);
	}

	public void SpawnedCockatrice()
	{
		spawnedCockatrices++;
	}

	public void KilledCockatrice()
	{
		killedCockatrices++;
		if (killedCockatrices >= spawnedCockatrices)
			Raise(cockatriceHunter, earned);
	}

	/// <summary>
	/// Hands every kept status to the platform again, silently.
	/// </summary>
	public void ValidateAchievements()
	{
		for (int world = 0; world < GameProgression.WorldCount; world++)
			Validate(string.Format(worldProgress, world));
		Validate(rankS);
		Validate(secretFound);
		Validate(davyJonesLocker);
		Validate(cockatriceHunter);
	}

	private void Validate(string name)
	{
		float status = InventoryManager.Instance.GetAchievementStatus(name);
		if (status > 0)
			PlatformTools.Instance.SetAchievementProgress(name, status, true);
	}

	private void Raise(string name, float status)
	{
		InventoryManager inventory = InventoryManager.Instance;
		if (status > inventory.GetAchievementStatus(name))
		{
			inventory.SetAchievementStatus(name, status);
			PlatformTools.Instance.SetAchievementProgress(name, status, false);
		}
	}
}
