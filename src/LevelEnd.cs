/*
 * Ends a level when something enters this trigger. It plays the victory effects, scores and ranks
 * the run, saves progress and inventory, shows results and dialogs, then waits for a button to
 * choose the next scene. OnTriggerEnter starts LevelEndProgress only once, and that coroutine sets
 * nextStage before GoToNextStage acts on it. Scoring compares the player's KnightInventory with
 * the coin total counted when the scene started.
 */
using UnityEngine;
using System.Collections;

public class LevelEnd : MonoBehaviour {
	
	private enum NextStage {
		Next,
		LevelSelect,
		Store,
		Restart,
	}

	private const int BONUS_POINTS = 10;
	private const int MAX_COIN_POINTS = 60;
	private const int SECRET_POINTS = 10;

	// Minimum score requirements for each rank.
	// Calculated like this: Bonus Points (10) + Coin Total * 60 + Secret Points (10) = 80
	// Ranks are listed below
	// So if we have a 50% ratio of coins collected to total coins, and we get the secret, we get: 10 + floor(60 * 0.5) + 10 = 50 points.
	private const int S_RANK_POINTS = 80;	// All coins and secret
	/// <summary>
	/// Without the secret the best total is 10 + 60 = 70, so S needs every coin plus the secret;
	/// all coins alone scores 70 and ranks A.
	/// </summary>
	private const int A_RANK_POINTS = 65;	// Pretty much all coins with one or two missing
	private const int B_RANK_POINTS = 55;	// Finished the level with few coins
	/// <summary>
	/// The bonus is added after the rank is chosen, so an S run is saved and shown with 100 points.
	/// </summary>
	private const int S_RANK_BONUS = 20;	// Amount extra you gets for getting all you can get.

	public float victoryAnimationDelay;
	public ParticleEmitter endParticles;
	public GameObject flashParticles;
	
	// Total coins each level must be initialized
	private int coinCount = 0;
	private NextStage nextStage = NextStage.Next;

	// Use this for initialization
	void Start () {
		// Counted once at scene start, before any coin is picked up, so this is the level's total.
		coinCount = GameObject.FindGameObjectsWithTag("Coin").Length;
	}
	
	private void OnTriggerEnter(Collider hit) {
		// Disabling the collider stops a second entry from starting another end sequence.
		collider.enabled = false;
		
		if(endParticles) {
			endParticles.emit = false;
		}
		
		StartCoroutine(LevelEndProgress());
	}

	private IEnumerator LevelEndProgress() {

		GameObject player = GameObject.FindWithTag("Player");

		GameObject music = GameObject.Find("Music Controller");
		if(music) {
			MusicController musicController = music.GetComponent<MusicController>();
			musicController.PlayVictory();
		}
		
		// Default to Next Level
		nextStage = NextStage.Next;
		
		if(player) {
			// HUD component
			HUD hudComponent = null;
			GameObject hud = GameObject.Find("HUD");
			if(hud != null) {
				hudComponent = hud.GetComponent<HUD>();
			}
			
			// Receivers are optional, so a player without a LevelEnd handler still proceeds.
			player.SendMessage("LevelEnd", this.transform.position, SendMessageOptions.DontRequireReceiver);
			
			// Instantiate the flash prefab using the same animation time for synchronisation:
			if(flashParticles) {
				Instantiate(flashParticles, player.transform.position, Quaternion.identity);
			}
			
			// WaitForSeconds runs on scaled time, so this wait must come before timeScale is set
			// to zero, or it would never finish.
			yield return new WaitForSeconds(victoryAnimationDelay);
			
			// Freezes gameplay while the results show; the input loop below yields each frame, and
			// that still runs at zero time scale.
			Time.timeScale = 0.0f;
			
			// Determine the rank.
			KnightInventory inventory = player.GetComponent<KnightInventory>();
			
			// Without a player or an inventory, scoring and results are skipped and the level
			// advances straight to Next.
			if(inventory) {
				// Current coin level count for this level
				int collected = inventory.CoinCount;

				// If we found the secret while doing this.
				bool secret = inventory.CollectedSecret;
				
				bool allCoinsCollected = (collected == coinCount);
				
				// Determine Score
				float percent = (float)collected / (float)coinCount;
				// Example: 15 of 20 coins gives a percent of 0.75 and 45 coinPoints; with the
				// secret the total is 65, rank A.
				int coinPoints = (int)Mathf.Floor(MAX_COIN_POINTS * percent);
				int secretPoints = secret == true ? SECRET_POINTS : 0;
				int totalPoints = BONUS_POINTS + coinPoints + secretPoints;
				
				// Get high score for this level
				int sceneIndex = GameProgression.Instance.GetCurrentScene();
				// The high score and wallet are read before this run is saved below.
				int highScore = InventoryManager.Instance.GetLevelScore(sceneIndex);
				
				// Get current wallet
				int wallet = InventoryManager.Instance.GetWallet();
				
				GameProgression.Rank rank = GameProgression.Rank.C;
				
				int bonus = 0;
				
				// Calculate rank.
				if(totalPoints >= S_RANK_POINTS) {
					rank = GameProgression.Rank.S;
					bonus = S_RANK_BONUS;
				} else if(totalPoints >= A_RANK_POINTS) {
					rank = GameProgression.Rank.A;
				} else if(totalPoints >= B_RANK_POINTS) {
					rank = GameProgression.Rank.B;
				} else {
					rank = GameProgression.Rank.C;
				}
				
				totalPoints += bonus;
				
				int currentWorldIndex;
				int currentLevelIndex;

				GameProgression.Instance.GetCurrentWorldAndLevelNumber(out currentWorldIndex, out currentLevelIndex);

				bool hasSpecialItem = GameProgression.Instance.OwnsSpecialItem(currentWorldIndex);

				string awardItem = MasterOfUnlocking.Instance.GetAwardItem(currentWorldIndex, currentLevelIndex);
				// Counts as owned only when an award exists and the inventory already holds it.
				bool hasAwardItem = awardItem != null && InventoryManager.Instance.GetOwned(awardItem);

				// Report results to achievement unlocker
				AchievementUnlocker.Instance.LevelCompleted(currentWorldIndex, currentLevelIndex, collected, secret, rank);

				// Save Results
				GameProgression.Instance.CompleteLevel(allCoinsCollected, secret, totalPoints, rank);

                // Save progress and inventory
                PlatformTools tools = PlatformTools.Instance;
                tools.WriteInventory(InventoryManager.Instance.SerializeInventory());
				
				// Show Results
				hudComponent.ShowLevelResultsButtons();
				tools.ShowResults(BONUS_POINTS, coinPoints, collected, coinCount, secretPoints, totalPoints, highScore, wallet, (int)rank, bonus);

				// Show award item prompt, completed world prompt, or item requirements not met prompt
				if(secret && !hasSpecialItem && GameProgression.Instance.GetAllCardsCollected(currentWorldIndex)) {
					// The special-item dialog takes priority: it needs the secret found this run,
					// all of the world's cards, and the item not yet owned. Otherwise an unowned
					// award item is offered.
					tools.ShowSpecialItemDialog(currentWorldIndex);
				} else if(awardItem != null && !hasAwardItem) {
					tools.ShowAwardItemDialog(awardItem, !GameProgression.Instance.IsLastLevel(currentWorldIndex, currentLevelIndex));
				}

				// The last level shows the ending; for other levels, an item that the next level
				// needs but the player lacks is reported.
				if(GameProgression.Instance.IsLastLevel(currentWorldIndex, currentLevelIndex)) {
					PlatformTools.Instance.ShowEndingView();
				} else {
					string nextLevelRequiredItem = null;
					if(!MasterOfUnlocking.Instance.ItemRequirementsMet(currentWorldIndex, currentLevelIndex + 1, out nextLevelRequiredItem)) {
						PlatformTools.Instance.ShowItemRequiredDialog(nextLevelRequiredItem);
						nextStage = NextStage.Next;
					}
				}
				
				// Now wait for input
				bool waitForInput = true;
				while(waitForInput) {
					// Yields before polling so input is read from the next frame on. Jump or
					// Menu_Back continue, and LevelSelect or Restart choose those stages.
					yield return null;
					InputManager input = InputManager.Instance;
					if(input.GetTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Jump)) ||
						input.GetTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Menu_Back))) {
						waitForInput = false;
						nextStage = NextStage.Next;
					} else if(input.GetTriggered(Constants.ActionToKey(Constants.ActionKeyMap.LevelSelect))) {
						waitForInput = false;
						nextStage = NextStage.LevelSelect;
					} else if(input.GetTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Restart))) {
						waitForInput = false;
						nextStage = NextStage.Restart;
					}
				}
				
				tools.HideResults();
			}
		}
		
		GoToNextStage();
	}

	private void GoToNextStage() {

		Logger.Log("Next stage: " + nextStage);

		switch(nextStage) {
			case NextStage.Next:
				GameProgression.Instance.GoToNextLevel();
				break;
			case NextStage.LevelSelect:
				GameProgression.Instance.GoToLevelSelect();
				break;
			case NextStage.Restart:
				GameProgression.Instance.ResetLevel();
				break;
			case NextStage.Store:
				GameProgression.Instance.GoToStore();
				break;
			// Any other value falls back to the next level.
			default:
				GameProgression.Instance.GoToNextLevel();
				break;
		}
	}
}
