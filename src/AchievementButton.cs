/*
 * Passes a triggered touch to the scene's Achievements Controller, asking it to zoom in on this
 * button at its row.
 */
using UnityEngine;

public class AchievementButton : MonoBehaviour
{
    public string achievementIdentifier;
    public int row;
    AchievementsController achievementController;

    void Start()
    {
        GameObject obj = GameObject.Find("Achievements Controller");
        if (obj)
        {
            achievementController = obj.GetComponent<AchievementsController>();
        }
    }

    public void Touch(bool triggered)
    {
        if (triggered)
        {
            // This stays null if Start found no such object.
            achievementController.ZoomIn(this.gameObject, row);
        }
    }
}
