/*
 * Keeps the player's way through the game and moves between its scenes. Four worlds of 13 levels
 * follow the menu scenes, from Constants.Scene.FirstLevel on; level number 11 of a world is its
 * boss level and 12 its Knightmare level. Progress is read from and written to InventoryManager
 * under each level's scene index, and MasterOfUnlocking's rules can lock a level on top of the
 * saved flag. Every move ends the music, closes the iris and loads the scene; the load ends as the
 * new scene arrives, and the next frame loads and starts its music and opens the iris again. The
 * lazily created instance lives on its own object, kept across scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameProgression : MonoBehaviour {
	
	/// <summary>
	/// Saved as ints, so a higher value is a better rank; -1 means none.
	/// </summary>
	public enum Rank {
		C,
		B,
		A,
		S
	}
	
	public const int WorldCount = 4;
	public const int LevelsPerWorld = 13;
	private const int BossLevelNumber = 11;
	private const int KnightmareLevelNumber = 12;
	
	/// <summary>
	/// The item the platform grants for a world's full suit of cards (ShowSpecialItemDialog).
	/// </summary>
	private static readonly string[] specialItems = { "heartsSpecial", "diamondsSpecial", "clubsSpecial", "spadesSpecial" };
	
	private static GameProgression _instance;
	
	private bool loadInProgress;
	private int previousScene = (int)Constants.Scene.Title;
	private int loadedScene;
	private int currentWorld;
	private bool tutorialShown;
	private CameraTransitionController transition;
	
	public static GameProgression Instance {
		get {
			if(_instance == null) {
				GameObject progressionObject = new GameObject("Game Progression");
				DontDestroyOnLoad(progressionObject);
				_instance = progressionObject.AddComponent<GameProgression>();
			}
			return _instance;
		}
	}
	
	private void Awake() {
		loadedScene = Application.loadedLevel;
	}
	
	/// <summary>
	/// The world shown in level select, and the world of the level last loaded.
	/// </summary>
	public int CurrentWorld {
		get { return currentWorld; }
		set { currentWorld = value; }
	}
	
	/// <summary>
	/// Set once a level's tutorial popup has closed; cleared when another scene is loaded, so a
	/// restart of the level shows it no more.
	/// </summary>
	public bool TutorialShown {
		get { return tutorialShown; }
		set { tutorialShown = value; }
	}
	
	/* ********************************************* Game state *************************************************** */
	
	/// <summary>
	/// Starts progress afresh and saves it, so the next start continues this game.
	/// </summary>
	public void NewGame() {
		InventoryManager.Instance.Reset();
		InventoryManager.Instance.SetLevelLocked((int)Constants.Scene.FirstLevel, false);
		currentWorld = 0;
		InventoryManager.Instance.Save();
	}
	
	public void ContinueGame() {
		ValidateEquipment();
	}
	
	public void UnlockAllLevels() {
		for(int i = 0; i < WorldCount * LevelsPerWorld; i++) {
			InventoryManager.Instance.SetLevelLocked(i + (int)Constants.Scene.FirstLevel, false);
		}
	}
	
	/// <summary>
	/// Owns every catalogue item, equipped where its attach point is still free.
	/// </summary>
	public void DebugEquipment() {
		foreach(string item in ItemDatabase.Instance.Items.Keys) {
			InventoryManager.Instance.SetOwned(item, true);
		}
		ValidateEquipment();
	}
	
	/// <summary>
	/// The knight wears one item at each attach point; any further equipped item there is taken off
	/// but stays owned.
	/// </summary>
	public void ValidateEquipment() {
		InventoryManager inventory = InventoryManager.Instance;
		List<ItemDatabase.AttachPoint> taken = new List<ItemDatabase.AttachPoint>();
		foreach(string item in new List<string>(inventory.GetOwnedItems().Keys)) {
			ItemDatabase.AttachInfo info = ItemDatabase.Instance.Get(item);
			if(info != null && inventory.GetEquipped(item)) {
				if(taken.Contains(info.attachPoint)) {
					inventory.SetOwned(item, false);
				} else {
					taken.Add(info.attachPoint);
				}
			}
		}
	}
	
	/// <summary>
	/// Records the current level's result: flags only ever set, the better score and rank kept, the
	/// wallet raised by the score's gain, and the next level unlocked.
	/// </summary>
	public void CompleteLevel(bool allCoins, bool secret, int points, Rank rank) {
		InventoryManager inventory = InventoryManager.Instance;
		int scene = GetCurrentScene();
		inventory.SetLevelCompleted(scene, true);
		if(allCoins) {
			inventory.SetLevelCoinsCollected(scene, true);
		}
		if(secret) {
			inventory.SetLevelSecret(scene, true);
		}
		int highScore = inventory.GetLevelScore(scene);
		if(points > highScore) {
			inventory.SetLevelScore(scene, points);
			inventory.AwardPoints(points - highScore);
		}
		if((int)rank > inventory.GetLevelRank(scene)) {
			inventory.SetLevelRank(scene, (int)rank);
		}
		if(GetCurrentLevelIndex() + 1 < WorldCount * LevelsPerWorld) {
			inventory.SetLevelLocked(scene + 1, false);
		}
	}
	
	/* ********************************************* Scene moves ************************************************** */
	
	public void GoToTitle() {
		LoadScene((int)Constants.Scene.Title);
	}
	
	public void GoToLevelSelect() {
		LoadScene((int)Constants.Scene.LevelSelect);
	}
	
	public void GoToStore() {
		LoadScene((int)Constants.Scene.Store);
	}
	
	public void GoToLevel(int world, int level) {
		LoadScene(GetScene(world, level));
	}
	
	/// <summary>
	/// After the last level, or where the next level needs an item the player lacks, this goes to
	/// level select instead.
	/// </summary>
	public void GoToNextLevel() {
		int world, level;
		GetCurrentWorldAndLevelNumber(out world, out level);
		string requiredItem;
		if(GetCurrentLevelIndex() < 0 || IsLastLevel(world, level) ||
			!MasterOfUnlocking.Instance.ItemRequirementsMet(world, level + 1, out requiredItem)) {
			GoToLevelSelect();
		} else {
			LoadScene(GetCurrentScene() + 1);
		}
	}
	
	/// <summary>
	/// Returns to the scene left last, where the store or the cards were opened from.
	/// </summary>
	public void GoToPreviousLevel() {
		LoadScene(previousScene);
	}
	
	public void ResetLevel() {
		LoadScene(GetCurrentScene());
	}
	
	public bool LoadInProgress() {
		return loadInProgress;
	}
	
	public bool IsGameRunning() {
		return !loadInProgress && GetCurrentLevelIndex() >= 0;
	}
	
	/// <summary>
	/// A move asked for while another is loading is dropped.
	/// </summary>
	private void LoadScene(int scene) {
		if(!loadInProgress) {
			loadInProgress = true;
			StartCoroutine(LoadSceneSequence(scene));
		}
	}
	
	private IEnumerator LoadSceneSequence(int scene) {
		int fromScene = GetCurrentScene();
		MusicController music = FindMusicController();
		if(music) {
			music.EndMusic(fromScene, scene);
		}
		
		// The camera hides itself after each wipe, where Find no longer sees it, so it is kept.
		if(!transition) {
			GameObject transitionObject = GameObject.Find("TransitionCamera");
			if(transitionObject) {
				transition = transitionObject.GetComponent<CameraTransitionController>();
			}
		}
		if(transition) {
			// A wipe still running ends first, and the load waits for this one to close.
			while(transition.Animating) {
				yield return null;
			}
			transition.IrisOut();
			while(transition.Animating) {
				yield return null;
			}
		}
		
		Application.LoadLevel(scene);
		yield return null;
		
		music = FindMusicController();
		if(music) {
			// A pause in the scene left holds the mixer until it is resumed.
			music.mixer.Resume();
			music.LoadMusic(scene);
			music.StartMusic();
		}
		if(transition) {
			transition.IrisIn();
		}
	}
	
	/// <summary>
	/// Follows every load, whoever started it, so the cards screen also knows where it was opened.
	/// </summary>
	private void OnLevelWasLoaded(int scene) {
		if(scene != loadedScene) {
			previousScene = loadedScene;
			tutorialShown = false;
		}
		loadedScene = scene;
		loadInProgress = false;
		// The scene left may have stopped time for a pause or its results; a level's
		// GameFlowController sets its own pace when it starts.
		Time.timeScale = 1f;
		if(scene >= (int)Constants.Scene.FirstLevel) {
			currentWorld = GetLevelWorld(scene - (int)Constants.Scene.FirstLevel);
			PlatformTools.Instance.PostLoadOptimize();
		}
	}
	
	private MusicController FindMusicController() {
		GameObject musicObject = GameObject.Find("Music Controller");
		return musicObject ? musicObject.GetComponent<MusicController>() : null;
	}
	
	/* ********************************************* Level queries ************************************************ */
	
	/// <summary>
	/// Locked only while the saved flag is unset and a rule still locks it, so completing a level
	/// named in dependsOn, or unlocking all levels, opens it.
	/// </summary>
	public bool IsLevelLocked(int world, int level) {
		return InventoryManager.Instance.GetLevelLocked(GetScene(world, level)) &&
			MasterOfUnlocking.Instance.SpecialLockApplies(world, level);
	}
	
	public bool IsLevelCompleted(int world, int level) {
		return InventoryManager.Instance.GetLevelCompleted(GetScene(world, level));
	}
	
	public Rank GetLevelRank(int world, int level) {
		return (Rank)InventoryManager.Instance.GetLevelRank(GetScene(world, level));
	}
	
	public bool AreLevelCoinsCollected(int world, int level) {
		return InventoryManager.Instance.GetLevelCoinsCollected(GetScene(world, level));
	}
	
	public bool IsLevelSecretCollected(int world, int level) {
		return InventoryManager.Instance.GetLevelSecret(GetScene(world, level));
	}
	
	/// <summary>
	/// True when the secret of every level of the world that holds a card is collected.
	/// </summary>
	public bool GetAllCardsCollected(int world) {
		for(int level = 0; level < LevelsPerWorld; level++) {
			if(MasterOfUnlocking.Instance.GetCardName(world, level) != null && !IsLevelSecretCollected(world, level)) {
				return false;
			}
		}
		return true;
	}
	
	public bool OwnsSpecialItem(int world) {
		return InventoryManager.Instance.GetOwned(specialItems[world]);
	}
	
	public bool IsLastLevel(int world, int level) {
		return world == WorldCount - 1 && level == LevelsPerWorld - 1;
	}
	
	public bool IsBossLevel(int scene) {
		return scene >= (int)Constants.Scene.FirstLevel && LevelIndexToLevelNumber(scene - (int)Constants.Scene.FirstLevel) == BossLevelNumber;
	}
	
	public bool IsKnightmareLevel(int scene) {
		return scene >= (int)Constants.Scene.FirstLevel && LevelIndexToLevelNumber(scene - (int)Constants.Scene.FirstLevel) == KnightmareLevelNumber;
	}
	
	/// <summary>
	/// The world of a level index counted from the first level's scene.
	/// </summary>
	public int GetLevelWorld(int levelIndex) {
		return levelIndex / LevelsPerWorld;
	}
	
	public int LevelIndexToLevelNumber(int levelIndex) {
		return levelIndex % LevelsPerWorld;
	}
	
	/// <summary>
	/// Below 0 in the menu scenes.
	/// </summary>
	public int GetCurrentLevelIndex() {
		return GetCurrentScene() - (int)Constants.Scene.FirstLevel;
	}
	
	public int GetCurrentScene() {
		return Application.loadedLevel;
	}
	
	public void GetCurrentWorldAndLevelNumber(out int world, out int level) {
		world = GetLevelWorld(GetCurrentLevelIndex());
		level = LevelIndexToLevelNumber(GetCurrentLevelIndex());
	}
	
	private int GetScene(int world, int level) {
		return (int)Constants.Scene.FirstLevel + world * LevelsPerWorld + level;
	}
}
