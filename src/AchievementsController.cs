using UnityEngine;

/// <summary>
/// Runs the achievements screen: a touched AchievementButton opens its achievement in the platform's
/// detail view, hidden while not yet earned. Back closes the view, or leaves the screen when none is
/// open.
/// </summary>
public class AchievementsController : MonoBehaviour
{
	bool detailsShown;

	void Start()
	{
		PlatformTools.Instance.LoadAchievements();
	}

	void Update()
	{
		InputManager input = InputManager.Instance;
		if (input.GetTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Menu_Back))) {
			if (detailsShown) {
				PlatformTools.Instance.HideAchievementDetails();
				detailsShown = false;
			}
			else {
				GameProgression.Instance.GoToPreviousLevel();
			}
		}
	}

	public void ZoomIn(GameObject button, int row)
	{
		string name = button.GetComponent<AchievementButton>().achievementIdentifier;
		bool earned = InventoryManager.Instance.GetAchievementStatus(name) >= AchievementUnlocker.earned;
		PlatformTools.Instance.ShowAchievementDetails(name, !earned);
		detailsShown = true;
	}
}
