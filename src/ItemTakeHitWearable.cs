/*
 * Registers TakeHit with the player's KnightMotion so each incoming hit type is checked against
 * hitType. On a match, optionally only in the set movement style, it returns true and can remove
 * the worn item at attachPoint or report a WindUpKey hit to the inventory. Shutdown looks the
 * player up again and unregisters the same delegate instance.
 */
using UnityEngine;

public class ItemTakeHitWearable : MonoBehaviour {
	public ItemDatabase.AttachPoint attachPoint;
	public HitRecord.HitType[] hitType;
	public bool singleUse;
	public bool requireMovementStyle;
	public KnightMotion.MovementStyle style;
	public bool resetTimeOnHit;
	
	private KnightMotion.TakeHitDelegate hitDelegate;
	private KnightMotion motion;
	private KnightInventory inventory;

	// Use this for initialization
	void Start () {
		GameObject player = GameObject.FindWithTag("Player");
		
		if (player) {
			motion = player.GetComponent<KnightMotion>();
			inventory = player.GetComponent<KnightInventory>();
			
			// The delegate is registered only when both components exist, so without either one
			// the motion never calls TakeHit.
			if (inventory && motion) {
				hitDelegate = new KnightMotion.TakeHitDelegate(TakeHit);
				motion.RegisterTakeHitDelegate(hitDelegate);
			}
		}
	}
	
	public bool TakeHit(HitRecord.HitType type) {
		bool hit = false;
		
		if (!requireMovementStyle || motion.Style == style) {
			int i;
			for (i = 0; i < hitType.Length; i++) {
				if (type == hitType[i]) {
					hit = true;						
					if (singleUse && inventory) {
						inventory.ClearAttachment(attachPoint);
					}
					if (resetTimeOnHit && inventory) {
						inventory.ReceivedHit(HitRecord.HitType.WindUpKey);
					}
					break;
				}
			}
		}
			
		return hit;
	}
	
	void Shutdown() {
		GameObject player = GameObject.FindWithTag("Player");
		
		if (player) {
			motion = player.GetComponent<KnightMotion>();
			
			if (motion) {
				motion.UnregisterTakeHitDelegate(hitDelegate);
			}
		}
	}
}
