/*
 * The platform services on the device. The saved inventory is kept as text in `PlayerPrefs`, and
 * the graphics quality is the setting saved in `InventoryManager`, and a link opens through the
 * engine. The store, results screen, dialogs, social links and achievement screens belong to the
 * device's own side and keep the empty defaults of `PlatformTools`.
 */
using UnityEngine;

public class AndroidPlatformTools : PlatformTools
{
	private const string inventoryKey = "inventory";

	/// <summary>
	/// Null when no inventory was ever written, so `Startup` starts a new game.
	/// </summary>
	public override string GetInventory()
	{
		if (!PlayerPrefs.HasKey(inventoryKey))
		{
			return null;
		}
		return PlayerPrefs.GetString(inventoryKey);
	}

	public override void WriteInventory(string inventory)
	{
		PlayerPrefs.SetString(inventoryKey, inventory);
		PlayerPrefs.Save();
	}

	public override GraphicsQuality GetGraphicsQuality()
	{
		return InventoryManager.Instance.GetGraphicsQuality();
	}

	/// <summary>
	/// The new setting is saved at once, so it is kept by the next start.
	/// </summary>
	public override void SetGraphicsQuality(GraphicsQuality quality)
	{
		InventoryManager.Instance.SetGraphicsQuality(quality);
		InventoryManager.Instance.Save();
	}

	public override void LaunchLink(string link)
	{
		Application.OpenURL(link);
	}
}
