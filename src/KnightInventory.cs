using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The knight's abilities, wind-down time, coins, secret card and worn equipment. Time runs down
/// while wind-down is enabled; running out sends a TimeOver hit that a wearable may absorb before
/// TimeOver is set.
/// </summary>
public class KnightInventory : MonoBehaviour {
	// Seconds of time when fully wound, and seconds added by each successful action
	public float windDownTime = 30.0f;
	public float actionTimeBonus = 2.0f;

	// Where equipment is worn, indexed by ItemDatabase.AttachPoint
	public Transform[] attachPoints;

	public bool JumpAllowed { get; set; }
	public bool AttackAllowed { get; set; }
	public bool SlideAllowed { get; set; }
	public bool ShieldAllowed { get; set; }
	public bool DoubleJumpAllowed { get; set; }
	public bool WallJumpAllowed { get; set; }
	public bool SwordEquippable { get; set; }
	public bool ShieldEquippable { get; set; }
	public bool WindDownEnabled { get; set; }

	public bool TimeOver { get { return timeOver; } }
	public int CoinCount { get { return coinCount; } }
	public bool CollectedSecret { get { return collectedSecret; } }

	private float timeLeft;
	private bool timeOver;
	private int coinCount;
	private bool collectedSecret;
	private GameObject[] attachments;

	void Start() {
		timeLeft = windDownTime;
		attachments = new GameObject[attachPoints.Length];
		InventoryChanged();
	}

	void Update() {
		if (WindDownEnabled && !timeOver && timeLeft > 0) {
			timeLeft -= Time.deltaTime;
			if (timeLeft <= 0) {
				timeLeft = 0;
				gameObject.SendMessage("Hit", new HitRecord { Type = HitRecord.HitType.TimeOver, Other = gameObject }, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	public void ActionSuccessful() {
		if (!timeOver) {
			timeLeft = Mathf.Min(timeLeft + actionTimeBonus, windDownTime);
		}
	}

	public void ReceivedHit(HitRecord.HitType type) {
		switch (type) {
		case HitRecord.HitType.Coin:
			coinCount++;
			break;
		case HitRecord.HitType.Secret:
			collectedSecret = true;
			break;
		case HitRecord.HitType.WindUpKey:
			timeLeft = windDownTime;
			break;
		case HitRecord.HitType.TimeOver:
			timeOver = true;
			break;
		}
	}

	/// <summary>
	/// Wears each equipped item at its attach point; a point whose item changed is cleared first.
	/// </summary>
	public void InventoryChanged() {
		string[] wanted = new string[attachPoints.Length];
		InventoryManager manager = InventoryManager.Instance;
		foreach (KeyValuePair<string, object> pair in manager.GetOwnedItems()) {
			ItemDatabase.AttachInfo info = ItemDatabase.Instance.LoadAndGet(pair.Key);
			if (manager.GetEquipped(pair.Key) && info != null && info.prefab != null && Equippable(info.attachPoint)) {
				wanted[(int)info.attachPoint] = pair.Key;
			}
		}
		for (int i = 0; i < attachPoints.Length; i++) {
			if (attachments[i] && attachments[i].name == wanted[i]) {
				continue;
			}
			ClearAttachment((ItemDatabase.AttachPoint)i);
			if (wanted[i] != null) {
				GameObject item = (GameObject)Instantiate(ItemDatabase.Instance.Get(wanted[i]).prefab, attachPoints[i].position, attachPoints[i].rotation);
				item.name = wanted[i];
				item.transform.parent = attachPoints[i];
				attachments[i] = item;
			}
		}
	}

	bool Equippable(ItemDatabase.AttachPoint point) {
		return (point != ItemDatabase.AttachPoint.Weapon || SwordEquippable) && (point != ItemDatabase.AttachPoint.Shield || ShieldEquippable);
	}

	public void ClearAttachment(ItemDatabase.AttachPoint point) {
		GameObject item = attachments[(int)point];
		if (item) {
			item.BroadcastMessage("Shutdown", SendMessageOptions.DontRequireReceiver);
			Destroy(item);
			attachments[(int)point] = null;
		}
	}
}
