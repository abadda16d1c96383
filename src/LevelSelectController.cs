/*
 * Runs the level-select screen from the "Level Select Controller" object. A touched piece sends
 * GoToLevel with its level number in the world shown: a locked level buzzes, a level whose item
 * requirement is unmet asks the platform to show it, and any other starts with the confirm sound.
 * Left and Right change the world: every book slides a page's width and the sprites show the new
 * world. InventoryChanged, sent after a cloud merge, rebuilds the books from the new progress.
 */
using UnityEngine;

public class LevelSelectController : MonoBehaviour {
	
	/// <summary>
	/// One book per world, laid side by side so that sliding them by slideDistance shows the next.
	/// </summary>
	public LevelBook[] books;
	public LevelSelectSprites levelSelectSprites;
	
	private float slideEndTime;
	
	private void Start() {
		// The books open on the world played last: they are moved there at once.
		int world = GameProgression.Instance.CurrentWorld;
		foreach(LevelBook book in books) {
			Vector3 position = book.transform.position;
			position.x -= book.slideDistance * world;
			book.transform.position = position;
		}
		levelSelectSprites.CurrentWorld = world;
	}
	
	private void Update() {
		InputManager input = InputManager.Instance;
		// A slide still running ignores the next press, so the books stay a page apart.
		if(Time.time >= slideEndTime) {
			if(input.GetTriggered(InputManager.KeyType.Left)) {
				ChangeWorld(-1);
			} else if(input.GetTriggered(InputManager.KeyType.Right)) {
				ChangeWorld(1);
			}
		}
	}
	
	private void ChangeWorld(int step) {
		GameProgression progress = GameProgression.Instance;
		int world = progress.CurrentWorld + step;
		if(world >= 0 && world < GameProgression.WorldCount) {
			progress.CurrentWorld = world;
			foreach(LevelBook book in books) {
				book.SendMessage("SlideAway", -step);
				slideEndTime = Time.time + book.slideTime;
			}
			levelSelectSprites.CurrentWorld = world;
		}
	}
	
	private void GoToLevel(int index) {
		GameProgression progress = GameProgression.Instance;
		int world = progress.CurrentWorld;
		UISoundPlayer soundPlayer = UISoundPlayer.GetPlayer();
		string requiredItem;
		if(progress.IsLevelLocked(world, index)) {
			if(soundPlayer) {
				soundPlayer.PlayBuzzer();
			}
		} else if(!MasterOfUnlocking.Instance.ItemRequirementsMet(world, index, out requiredItem)) {
			PlatformTools.Instance.ShowItemRequiredDialog(requiredItem);
		} else {
			if(soundPlayer) {
				soundPlayer.PlayConfirm();
			}
			progress.GoToLevel(world, index);
		}
	}
	
	private void InventoryChanged() {
		foreach(LevelBook book in books) {
			book.ResetBook();
		}
	}
}
