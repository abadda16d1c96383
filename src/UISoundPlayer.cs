/*
 * Plays named UI sound clips through this object's single AudioSource, but only when
 * InventoryManager reports sound on.
 */
using UnityEngine;

public class UISoundPlayer : MonoBehaviour {
	
	/// <summary>
	/// Looks the player up by object name, so it returns null when no object called UISoundPlayer
	/// exists.
	/// </summary>
	public static UISoundPlayer GetPlayer()
	{
		UISoundPlayer player = null;
		GameObject soundObject = GameObject.Find("UISoundPlayer");
		if (soundObject) {
			player = soundObject.GetComponent<UISoundPlayer>();
		}
		return player;
	}

	public void PlayConfirm() {
		if (InventoryManager.Instance.GetSoundOn()) {
			// Each Play method swaps the clip on the same AudioSource, so a new sound cuts off
			// whichever one is playing.
			audio.clip = confirmSound;
			audio.Play();
		}
	}
	
	public void PlayCancel() {
		if (InventoryManager.Instance.GetSoundOn()) {
			audio.clip = cancelSound;
			audio.Play();
		}
	}
	
	public void PlayBuzzer() {
		if (InventoryManager.Instance.GetSoundOn()) {
			audio.clip = buzzerSound;
			audio.Play();
		}
	}

	public void PlayStamp() {
		if (InventoryManager.Instance.GetSoundOn()) {
			audio.clip = stampSound;
			audio.Play();
		}
	}

	public void PlayCounting() {
		if (InventoryManager.Instance.GetSoundOn()) {
			audio.clip = countingSound;
			audio.Play();
		}
	}

	public void PlayPayout() {
		if (InventoryManager.Instance.GetSoundOn()) {
			audio.clip = payoutSound;
			audio.Play();
		}
	}

	public AudioClip confirmSound;
	public AudioClip cancelSound;
	public AudioClip buzzerSound;
	public AudioClip stampSound;
	public AudioClip countingSound;
	public AudioClip payoutSound;
}
