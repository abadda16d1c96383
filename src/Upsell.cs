/*
 * A promo panel that parks itself to the right one frame after Start and slides back once
 * LoadImage supplies a texture and link. After the slide finishes, releasing the Promo key opens
 * the link.
 */
using UnityEngine;
using System.Collections;
using JsonFx.Json;

public class Upsell : MonoBehaviour
{
	public void LoadImage(Texture2D texture, string link)
	{
		promoLink = link;
		renderer.material.mainTexture = texture;
		StartCoroutine(SlideOut());
	}

	IEnumerator Start()
	{
		// The position set in the scene is the slide target. Start shifts the object by half the
		// screen width in world x after one frame.
		initialPosition = transform.position;
		yield return null;
		Vector3 newPosition = transform.position;
		newPosition.x += Screen.width/2f;
		transform.position = newPosition;
	}

	IEnumerator SlideOut()
	{
		float oldX = transform.position.x;
		float targetX = initialPosition.x;
		float timeStart = Time.time;
		Vector3 currentPosition = transform.position;
		// Sinerp runs from the current x to the stored x over slideOutTime. If slideOutTime is 0,
		// the loop is skipped and the panel snaps into place.
		while (Time.time < timeStart + slideOutTime) {
			currentPosition.x = Mathfx.Sinerp(oldX, targetX, (Time.time - timeStart) / slideOutTime);
			transform.position = currentPosition;
			yield return null;
		}
		// Snapping to the exact start position removes any gap left by the last interpolated
		// frame.
		transform.position = initialPosition;
		visible = true;
	}

	void Update()
	{
		if (visible) {
			var input = InputManager.Instance;
			if (input.GetReleaseTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Promo)))
				PlatformTools.Instance.LaunchLink(promoLink);
		}
	}

	public float slideOutTime;
	private string promoLink;
	private Vector3 initialPosition;
	private bool visible;
}
