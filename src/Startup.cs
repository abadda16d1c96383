/*
 * Runs the first-launch sequence. It tells the platform that startup is complete, pushes the item
 * catalogue to the store, and reads the saved inventory. It then either starts a new game or
 * restores the saved one before going to the title screen. Restoring must deserialize the
 * inventory first, because achievement validation and the cloud setting are read from that
 * restored state.
 */
using UnityEngine;

public class Startup : MonoBehaviour
{
	void Start()
	{
	    PlatformTools pt = PlatformTools.Instance;

        pt.StartupComplete();

        pt.SetStoreContent(ItemDatabase.Instance.Data);

        string inventory = pt.GetInventory();
        pt.HideLoading();

		// A null or empty inventory counts as no save data, which is what the base `GetInventory`
		// returns.
		if (inventory == null || inventory == string.Empty)
		{
            GameProgression.Instance.NewGame(); // new game
            // Debug builds start a new game with every level unlocked and debug equipment given.
            if (Debug.isDebugBuild)
            {
                GameProgression.Instance.UnlockAllLevels();
                GameProgression.Instance.DebugEquipment();
		    }
        }
		else
		{
			pt.UpdateInventory(inventory);
			InventoryManager.Instance.DeserializeInventory (inventory);
            AchievementUnlocker.Instance.ValidateAchievements();
            // The cloud flag comes from the inventory just deserialized, so this line must stay
            // after `DeserializeInventory`.
            pt.SetCloudEnabled(InventoryManager.Instance.GetCloudEnabled());
			GameProgression.Instance.ContinueGame(); // resume game
        }
        
		pt.StartGame();

		GameProgression.Instance.GoToTitle();
	}
}
