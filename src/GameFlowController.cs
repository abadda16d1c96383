/*
 * Handles pause, respawn, restart and pause-menu choices from input each frame while the game
 * runs, and controls Time.timeScale. Awake swaps the HUD for the tablet HUD on large screens.
 * Start finds the player's motion and inventory, the music controller and the audio director. The
 * timeScale field holds the wanted speed, applied whenever play resumes, while pausing sets
 * Time.timeScale to zero. With tutorial mode on, the pause and back inputs are ignored.
 */
using UnityEngine;

public class GameFlowController : MonoBehaviour {
	
	public AudioClip pauseSound;
	public AudioClip unpauseSound;
	public float timeScale = 1.0f;
	bool paused;
	KnightMotion motion;
	KnightInventory inventory;
	
	bool tutorialOn;
	
	public GameObject tabletHUD;
	
	MusicController musicController;
	AudioDirector audioDirector;
	
	public void Awake()
	{
		Logger.Log("Resolution = " + Screen.width + "," + Screen.height);
		
	 	if (PlatformTools.Instance.IsLargeScreen())
	 	{
	 		GameObject oldHUD = GameObject.Find("HUD");
	 		if (oldHUD) {
	 			Destroy(oldHUD);
	 			GameObject newHUD = Instantiate(tabletHUD, Vector3.zero, Quaternion.identity) as GameObject;
	 			newHUD.name = "HUD";
	 		}
	 	}
	}
	
	// Use this for initialization
	public void Start () {
		
		GameObject go = GameObject.FindWithTag("Player");
		if (go) {

			motion = go.GetComponent<KnightMotion>();
			inventory = go.GetComponent<KnightInventory>();
		}

		GameObject mc = GameObject.Find("Music Controller");
		if (mc) {
			musicController = mc.GetComponent<MusicController>();
		}

		// Time scale is left alone while a load is in progress.
		if (!GameProgression.Instance.LoadInProgress()) {
			Time.timeScale = timeScale;
		}
		
		audioDirector = AudioDirector.GetDirector();
	}
	
	public bool Paused {
		get { return paused; }
	}
	
	public float TimeScale {
		get { return timeScale; }
		set { 
			timeScale = value;
			// The new speed takes effect at once only while unpaused, running and not frozen;
			// otherwise it is stored and used when play resumes.
			if (!paused && GameProgression.Instance.IsGameRunning() && Time.timeScale > 0) {
				Time.timeScale = value;
			}
		}
	}

	void LateUpdate() {
		if (GameProgression.Instance.IsGameRunning()) {
			InputManager input = InputManager.Instance;
			if ((input.GetReleaseTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Pause))
				|| input.GetTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Menu_Back)))
				&& !tutorialOn) {
				
				// After death or time running out, the pause input respawns the level instead of
				// pausing.
				if (!paused && (motion.Style == KnightMotion.MovementStyle.Death || inventory.TimeOver)) {
					// respawn
					GameProgression.Instance.ResetLevel();
				} else {
					bool wasPaused = paused;
					paused = !paused;

					if (paused) {
						Time.timeScale = 0.0f;
						if (musicController) {
							musicController.PauseMusic();
						}
						
						audioDirector.PlayOneShot(pauseSound, audio, false);
					} else if (wasPaused) {
						// Back while paused leaves for level select and leaves Time.timeScale at
						// zero instead of resuming.
						if (input.GetTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Menu_Back))) {
							GameProgression.Instance.GoToLevelSelect();
						} else {
							Time.timeScale = timeScale;
							if (musicController) {
								musicController.ResumeMusic();
							}

							audioDirector.PlayOneShot(unpauseSound, audio, false);
						}
					}
				}
			} else if (inventory != null && inventory.TimeOver) {
				// Once time is over, time stays frozen every frame.
				Time.timeScale = 0.0f;
			}
			
			// Restart is checked whether or not the game is paused, and the menu choices below it
			// only while paused.
			if (input.GetReleaseTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Restart))) {
				GameProgression.Instance.ResetLevel();
			} else if (paused) {
				
				if (input.GetReleaseTriggered(Constants.ActionToKey(Constants.ActionKeyMap.LevelSelect))) {
					GameProgression.Instance.GoToLevelSelect();
				} else if (input.GetReleaseTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Store))) {
					GameProgression.Instance.GoToStore();
				} else if (input.GetReleaseTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Sound))) {
					InventoryManager.Instance.SetSoundOn(!InventoryManager.Instance.GetSoundOn());
					if (musicController)
						musicController.ToggleSound();
					audioDirector.ToggleSound();
				}
			}
		}
	}

	/// <summary>
	/// Coming back from sleep forces the paused state with time stopped.
	/// </summary>
	void ResumeFromSleep(string ignore) {
		if (GameProgression.Instance.IsGameRunning()) {
			paused = true;
			Time.timeScale = 0.0f;
		}
	}

	public void TutorialOn() {
		tutorialOn = true;
	}

	public void TutorialOff() {
		tutorialOn = false;
		paused = false;
	}

	public void SyncWithPlatformExternal() {
		AchievementUnlocker.Instance.ValidateAchievements();
	}
}
