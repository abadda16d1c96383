// Compile-only skeleton; the knight issue fills it.
using UnityEngine;

public class KnightInventory : MonoBehaviour
{
	public bool JumpAllowed, DoubleJumpAllowed, WallJumpAllowed, SlideAllowed, AttackAllowed, ShieldAllowed;
	public bool SwordEquippable, ShieldEquippable, WindDownEnabled;
	public bool TimeOver { get { return false; } }
	public int CoinCount { get { return 0; } }
	public bool CollectedSecret { get { return false; } }
	public void ActionSuccessful() { }
	public void ReceivedHit(HitRecord.HitType type) { }
	public void InventoryChanged() { }
	public void ClearAttachment(ItemDatabase.AttachPoint point) { }
}
