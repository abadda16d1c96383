// Compile-only skeleton; the progression issue fills it.
using UnityEngine;

public class GameProgression
{
	public enum Rank { C, B, A, S }
	public static GameProgression Instance { get { return _instance ?? (_instance = new GameProgression()); } }
	static GameProgression _instance;
	public void NewGame() { }
	public void ContinueGame() { }
	public void UnlockAllLevels() { }
	public void DebugEquipment() { }
	public void ValidateEquipment() { }
	public bool TutorialShown;
	public int CurrentWorld;
	public int LevelIndexToLevelNumber(int index) { return index; }
	public void GoToTitle() { }
	public void GoToLevelSelect() { }
	public void GoToStore() { }
	public void GoToLevel(int world, int level) { }
	public void GoToNextLevel() { }
	public void GoToPreviousLevel() { }
	public void ResetLevel() { }
	public bool LoadInProgress() { return false; }
	public bool IsGameRunning() { return false; }
	public void CompleteLevel(bool allCoins, bool secret, int points, Rank rank) { }
	public bool IsLevelLocked(int world, int level) { return false; }
	public bool IsLevelCompleted(int world, int level) { return false; }
	public Rank GetLevelRank(int world, int level) { return Rank.C; }
	public bool AreLevelCoinsCollected(int world, int level) { return false; }
	public bool IsLevelSecretCollected(int world, int level) { return false; }
	public bool GetAllCardsCollected(int world) { return false; }
	public bool OwnsSpecialItem(int world) { return false; }
	public bool IsLastLevel(int world, int level) { return false; }
	public bool IsBossLevel(int scene) { return false; }
	public bool IsKnightmareLevel(int scene) { return false; }
	public int GetLevelWorld(int level) { return 0; }
	public int GetCurrentLevelIndex() { return -1; }
	public int GetCurrentScene() { return 0; }
	public void GetCurrentWorldAndLevelNumber(out int world, out int level) { world = 0; level = 0; }
}
