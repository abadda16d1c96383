/*
 * Shows one tutorial popup for a power, pausing the game until the player performs the matching
 * action. Start finds the shared popup objects and picks the close action from popupTopic. If the
 * level is already completed or a tutorial has been shown, LateShutdown unlocks the power silently
 * and destroys the parent. Otherwise LateStartup hides the popup until Activate runs. The show
 * path runs Show, WaitForPress, Hide and HideOnAnimationComplete in order, with animations driven
 * from real time while timeScale is 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TutorialController : MonoBehaviour
{
	public enum Topic {
		Jump,
		Sword,
		Slide,
		Shield,
		DoubleJump,
		WallJump
	};
	public bool snapToFloor = true;
	public Material popupMaterial;
	public Topic popupTopic;
	public Transform snapPosition;
	public float buttonAppearDelay;

	void Start()
	{
		popup = GameObject.Find("TutorialPopup/Position/Size/tutorial");
		popupImage = GameObject.Find("TutorialPopup/Position/Size/tutorial/tutorial_image");
		finger = GameObject.Find("TutorialPopup/Finger Position/FingerOffset/FingerSize/HUDfinger");
		fingerPosition = GameObject.Find("TutorialPopup/Finger Position");
		GameObject player = GameObject.FindWithTag("Player");
		playerMotion = player.GetComponent<KnightMotion>();
		playerInventory = player.GetComponent<KnightInventory>();
		switch (popupTopic) {
		case Topic.Jump:
			closeAction = Constants.ActionKeyMap.Jump;
			break;
		case Topic.Sword:
			closeAction = Constants.ActionKeyMap.Sword;
			break;
		case Topic.Slide:
			closeAction = Constants.ActionKeyMap.Slide;
			break;
		case Topic.Shield:
			closeAction = Constants.ActionKeyMap.ShieldUp;
			break;
		// Double jump and wall jump are dismissed by the same Jump action as the basic jump.
		case Topic.DoubleJump:
			closeAction = Constants.ActionKeyMap.Jump;
			break;
		case Topic.WallJump:
			closeAction = Constants.ActionKeyMap.Jump;
			break;
		}
		GameObject flowObject = GameObject.Find("CommonControllers/Game Flow Controller");
		if (flowObject != null)
			gameFlow = flowObject.GetComponent<GameFlowController>();
		var progress = GameProgression.Instance;
		if (progress.IsLevelCompleted(progress.CurrentWorld, progress.LevelIndexToLevelNumber(progress.GetCurrentLevelIndex())) || progress.TutorialShown)
			StartCoroutine(LateShutdown());
		else
			StartCoroutine(LateStartup());
	}

	private IEnumerator LateShutdown()
	{
		yield return null;
		if (popup && popupMaterial) {
			if (popup.activeSelf)
				popup.SetActive(false);
		}
		else
			Logger.Log("Popup object not found!");
		if (finger)
			finger.SetActive(false);
		
		UnlockPower(false);
		// This destroys the parent object, so the component must sit under a parent.
		Destroy(transform.parent.gameObject);
	}

	private IEnumerator LateStartup()
	{
		yield return null;
		if (popup && popupMaterial) {
			if (popup.activeSelf)
				popup.SetActive(false);
		}
		else
			Logger.Log("Popup object not found!");
		if (finger)
			finger.SetActive(false);
	}

	private void Activate()
	{
		// Show's own check on popup.activeSelf stops a second run once the popup is visible.
		// WaitForPress only activates it one frame later, though.
		if (GameProgression.Instance.IsGameRunning())
			Show();
	}

	private void Show()
	{
		if (popupImage && popupMaterial && popup.activeSelf == false) {
			popupImage.renderer.material = popupMaterial;
			popup.animation.Play("enter");
			StartCoroutine(WaitForPress(popup.animation["enter"]));
		}
	}

	private void Hide()
	{
		if (popup && popupMaterial && popup.activeSelf) {
			popup.animation.Play("exit");
			StartCoroutine(HideOnAnimationComplete(popup.animation["exit"]));
		}
	}

	private IEnumerator HideOnAnimationComplete(AnimationState anim)
	{
		if (finger)
			finger.SetActive(false);
		
		float startTime = Time.realtimeSinceStartup;
		while (RealtimeAnimationUpdate(anim, Time.realtimeSinceStartup, startTime) == false) {
			yield return null;
		}
		if (popup.activeSelf)
			popup.SetActive(false);
		
		if (gameFlow != null)
			gameFlow.TutorialOff();

		GameProgression.Instance.TutorialShown = true;
		// timeScale must be restored here, because WaitForPress set it to 0.
		Time.timeScale = 1f;
		InputManager input = InputManager.Instance;
		// A Triggered event for the closing action is injected after unpausing. If it is still
		// reported triggered one frame later, a Released event follows so the key does not stay
		// down.
		input.KeyEvent(Constants.ActionToKey(closeAction), InputManager.KeyEventType.Triggered);
		yield return null;
		if (input.GetTriggered(Constants.ActionToKey(closeAction)))
			input.KeyEvent(Constants.ActionToKey(closeAction), InputManager.KeyEventType.Released);
		
		Destroy(transform.parent.gameObject);
	}

	private IEnumerator WaitForPress(AnimationState anim)
	{
		if (gameFlow != null)
			gameFlow.TutorialOn();

		yield return null; // this gives objects a chance to settle down after being placed.
		popup.SetActive(true);

		// With timeScale at 0, animations do not advance on their own. Each loop below sets the
		// animation time from realtimeSinceStartup, and waits are measured in real seconds.
		Time.timeScale = 0f;
		float startTime = Time.realtimeSinceStartup;
		while (RealtimeAnimationUpdate(anim, Time.realtimeSinceStartup, startTime) == false) {
			yield return null;
		}
		if (snapToFloor)
			playerMotion.SnapToPosition(snapPosition.position);

		// defer the showing of the button
		startTime = Time.realtimeSinceStartup;
		// This waits buttonAppearDelay real seconds, because Time.deltaTime is 0 while paused.
		while ((Time.realtimeSinceStartup - startTime) < buttonAppearDelay)
			yield return null;

		// reveal the power (after a short pause) and redraw the HUD
		UnlockPower(true);
		AnimationState fingerAnim = null;
		startTime = Time.realtimeSinceStartup;
		if (finger)
			fingerAnim = finger.animation[finger.animation.clip.name];
		InputManager input = InputManager.Instance;
		while (input.GetTriggered(Constants.ActionToKey(closeAction)) == false) {
			if (fingerAnim)
				RealtimeAnimationUpdate(fingerAnim, Time.realtimeSinceStartup, startTime);
			yield return null;
		}
		Hide();
	}

	/// <summary>
	/// Every topic sets one inventory permission and chooses the HUD button the finger points at.
	/// The jump variants all point at the jump button. If no object named HUD exists, the finger is
	/// not shown, but InventoryChanged is still called.
	/// </summary>
	private void UnlockPower(bool showFinger)
	{
		HUD.HudSpriteIndex index = HUD.HudSpriteIndex.JumpButton;
		switch (popupTopic) {
		case Topic.Jump:
			playerInventory.JumpAllowed = true;
			index = HUD.HudSpriteIndex.JumpButton;
			break;
		case Topic.Sword:
			playerInventory.AttackAllowed = true;
			index = HUD.HudSpriteIndex.AttackButton;
			break;
		case Topic.Slide:
			playerInventory.SlideAllowed = true;
			index = HUD.HudSpriteIndex.SlideButton;
			break;
		case Topic.Shield:
			playerInventory.ShieldAllowed = true;
			index = HUD.HudSpriteIndex.ShieldButton;
			break;
		case Topic.DoubleJump:
			playerInventory.DoubleJumpAllowed = true;
			index = HUD.HudSpriteIndex.JumpButton;
			break;
		case Topic.WallJump:
			playerInventory.WallJumpAllowed = true;
			index = HUD.HudSpriteIndex.JumpButton;
			break;
		}
		GameObject hudObject = GameObject.Find("HUD");
		if (hudObject != null) {
			HUD hud = hudObject.GetComponent<HUD>();
			hud.UpdateButtonAvailability();
			if (showFinger) {
				Vector3 fingerTarget = hud.GetSpritePosition(index);
				if (finger) {
					finger.SetActive(true);
					fingerPosition.transform.position = fingerTarget;
				}
			}
		}
		playerInventory.InventoryChanged();
	}

	/// <summary>
	/// The animation time is set to the elapsed real time, and the method reports true once that
	/// reaches the clip length. For a 0.5 s clip started at 10.0, a time of 10.6 gives 0.6 and
	/// returns true.
	/// </summary>
	private bool RealtimeAnimationUpdate(AnimationState state, float time, float startTime)
	{
		float localTime = time - startTime;
		state.time = localTime;
		bool result = false; // not done yet
		if (state.time >= state.length)
			result = true; // we are done
		return result;
	}

	private GameObject popup;
	private GameObject popupImage;
	
	private KnightMotion playerMotion;
	private KnightInventory playerInventory;
	private Constants.ActionKeyMap closeAction;
	private GameObject finger;
	private GameObject fingerPosition;
	private GameFlowController gameFlow;
}
