// Compile-only skeleton; the knight issue fills it.
using UnityEngine;

public class HUD : MonoBehaviour
{
	public enum HudSpriteIndex { JumpButton, AttackButton, SlideButton, ShieldButton }
	public void UpdateButtonAvailability() { }
	public void ShowLevelResultsButtons() { }
	public Vector3 GetSpritePosition(HudSpriteIndex index) { return Vector3.zero; }
}
