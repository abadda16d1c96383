/*
 * Awake destroys this object as soon as it loads. Its public methods act only on singletons:
 * ToggleGraphicsQuality cycles Low→Medium→High→Low, and the others unlock levels, award inventory
 * through AwardExternal and complete the current level before moving on.
 */
using UnityEngine;

public class DebugController : MonoBehaviour {
	
	void Awake() {
		// Self-destruct
		Destroy(gameObject);
	}
	
	public void ToggleGraphicsQuality() {
		var current = PlatformTools.Instance.GetGraphicsQuality();
		// Any quality outside the three listed values is left unchanged.
		switch (current) {
		case PlatformTools.GraphicsQuality.Low:
			PlatformTools.Instance.SetGraphicsQuality(PlatformTools.GraphicsQuality.Medium);
			break;
		case PlatformTools.GraphicsQuality.Medium:
			PlatformTools.Instance.SetGraphicsQuality(PlatformTools.GraphicsQuality.High);
			break;
		case PlatformTools.GraphicsQuality.High:
			PlatformTools.Instance.SetGraphicsQuality(PlatformTools.GraphicsQuality.Low);
			break;
		}
	}
	
	public void UnlockAllLevels() {
		var progression = GameProgression.Instance;
		progression.UnlockAllLevels();
	}
	
	public void AddNotes() {
		var inventory = InventoryManager.Instance;
		inventory.AwardExternal("1000");
	}
	
	public void BeatLevel() {
		var progression = GameProgression.Instance;
		progression.CompleteLevel(true, true, 100, GameProgression.Rank.S);
		progression.GoToNextLevel();
	}
}
