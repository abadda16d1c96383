// Compile-only skeleton; the achievements issue fills it.
using UnityEngine;

public class AchievementsController : MonoBehaviour
{
	public void ZoomIn(GameObject button, int row) { }
}
