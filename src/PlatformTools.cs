/*
 * Declares the platform-services API that game code calls for the store, inventory and wallet,
 * event tracking, achievements, cloud saves, dialogs and social links. All of it goes through the
 * lazily created singleton `Instance`, which always builds an `AndroidPlatformTools`. Most methods
 * here are empty defaults that the subclass overrides. A few, such as lighting, post-load mesh
 * batching and the screen-size check, carry real behavior shared by every platform. Callers can
 * therefore call any member without checking the platform, and any default that is not overridden
 * simply does nothing or returns a neutral value.
 */
using UnityEngine;
public class PlatformTools
{
			
	
	// Tracking
	public const string TRACKING_CATEGORY_LEVELS = "Levels";
	public const string TRACKING_ACTION_COMPLETED = "Completed";
	public const string TRACKING_ACTION_DIED = "Death";
	public const string TRACKING_ACTION_HITTYPE = "HitType";
	public const string TRACKING_CATEGORY_DEVICES = "Devices";
	public const string TRACKING_ACTION_CHECKIN = "Checkin";
	public const string TRACKING_CATEGORY_ACHIEVEMENTS = "Achievements";
	
	public enum GraphicsQuality
	{
		Low,
		Medium,
		High
	}
	
	public enum LightingQuality
	{
		Simple,
		Normal
	}
	
	/// <summary>
	/// Declared `volatile` so the unlocked first null check in `Instance` reads a fully published
	/// reference. This is what makes the double-checked lock below work.
	/// </summary>
	private static volatile PlatformTools _instance;
	private static object _lock = new object();
	
	public static PlatformTools Instance
	{
		get
		{
			// The first check skips the lock on every call after creation. The second check, taken
			// under the lock, stops two threads that both saw null from each building an instance.
			if(_instance == null)
			{
				lock(_lock)
				{
					if(_instance == null)
					{
						Logger.Log("Created PlatformTools.");
						
						// The field is typed `PlatformTools`, so the subclass built here inherits
						// every default below and only needs to override what its platform
						// supports.
						_instance = new AndroidPlatformTools();
					}
				}
			}
			
			return _instance;
		}
	}
	
	public virtual bool ShowOnScreenButtons() { return true; }
	public virtual void QuitGame() { }
	public virtual void ShowStore() { }
	public virtual void HideStore() { }
	public virtual void ExitStore() { }
	public virtual void SetStoreContent(string content) { }
	public virtual void ShowResults(int bonusPoints, int coinPoints, int coinCount, int totalCoins, int secretPoints, int scorePoints, int recordPoints, int walletPoints, int rank, int extraPoints) { }
	public virtual void HideResults() { }
	/// <summary>
	/// The null default means "no saved inventory". `Startup` treats null or empty as a signal to
	/// start a new game.
	/// </summary>
	public virtual string GetInventory() { return null; }
	public virtual void AwardPoints(int points) { }
	public virtual void SpendPoints(int points) { }
	public virtual void UpdateWallet() { }
	public virtual void WriteInventory(string inventory) { }
	public virtual void UpdateInventory(string inventory) { }
	public virtual void DispatchTrackedEvents() { }
	public virtual void TrackEvent(string category, string action, string label, int value) { }
	public virtual void TrackPurchase(string orderID, string itemID, float cost, int quantity, string name, string category) { }
	public virtual void TrackPageView(string page) { }
	public virtual GraphicsQuality GetGraphicsQuality() { return GraphicsQuality.High; }
	public virtual void SetGraphicsQuality(GraphicsQuality quality) { }
	public virtual void HideSplash() { }
	public virtual void ShowItemRequiredDialog(string requiredIdentifier) { }
	public virtual void SetGameState(string newState) { }
	public virtual void ShowTextDisplay(int world, int levelIndex) { }
	public virtual void HideTextDisplay() { }
	public virtual void ShowUpsellSplash(int worldIndex, bool previewUnlocked) { }
	public virtual void HideUpsellSplash() { }
	public virtual void StartGame() { }
	public virtual void ShowIntroView() { }
	public virtual void SetIntroViewStep(int step) { }
	public virtual void ShowEndingView()
    {
        Logger.Log("Show Ending View.");
    }

	public virtual void ShowSpecialItemDialog(int world) { }
	public virtual void GoToWebSite() { }
	public virtual void ShowNotes() { }
	public virtual void HideNotes() { }
	public virtual void ShowMainMenu() { }
	public virtual void HideMainMenu() { }
	public virtual void ShowLoading() { }
	public virtual void HideLoading() { }
	public virtual void ShowAwardItemDialog(string item, bool showStoreButton) { }
	public virtual void ShowCodeDialog() { }	
	public virtual void ShowCodeResult(string result) { }

    public virtual void CheckPendingOrders() { }

    public virtual void StartupComplete() { }
    public virtual string GetLocale() { return "en"; }

    // distinct from unlocking an achievement, emits a progress percentage indicator
    public virtual void SetAchievementProgress(string name, float progress, bool silent) { }
    public virtual void LoadAchievements() { }
    public virtual void ShowAchievementDetails(string achievementName, bool hidden) { }
    public virtual void HideAchievementDetails() { }
    public virtual void ConfirmAchievements(string achievementsJson) { }

    public virtual void SetCloudEnabled(bool enabled) { }
    public virtual void CheckCloudStorage() { }
    public virtual bool GetCloudAvailable() { return false; }
    public virtual bool GetCloudDataAvailable() { return false; }

    public virtual void ShowCloudWarningDialog() { }
    public virtual void ShowCloudEnableDialog() { }

    public virtual void PreloadLevelResults() { }
    public virtual void PreloadIntroView() { }
    public virtual void ShowKnightmareLockedDialog() { }

    // Social
    public virtual void LaunchTwitter() { }
    public virtual void LaunchFacebook() { }
    public virtual void LaunchGooglePlus() { }
    public virtual void LaunchGooglePlusGames() { }
    public virtual void LaunchLink(string link) { }
    public virtual string GetPromoURL() { return "https://content.example/knightmare/promo.json"; }

    // Lighting
    public virtual void SetLightingQuality(LightingQuality quality)
    {
        // Only `Normal` changes anything here. It sets every light in the loaded scenes to `Auto`
        // render mode. `Simple` leaves the lights as they are unless a subclass overrides this.
        if (quality == LightingQuality.Normal)
        {
            Light[] lights = Object.FindObjectsOfType(typeof(Light)) as Light[];
            for (int i = 0; i < lights.Length; ++i)
            {
                lights[i].renderMode = LightRenderMode.Auto;
            }
        }
    }

    public virtual void PostLoadOptimize()
    {
        // Goes through `Instance` rather than `this`, so a subclass override of
        // `SetLightingQuality` is the one that runs.
        PlatformTools.Instance.SetLightingQuality(PlatformTools.LightingQuality.Normal);

        GameObject[] staticMeshes = GameObjectUtil.CollectStaticMeshes();
        // When no static meshes are found, no root object is created and nothing is batched.
        if (staticMeshes.Length > 0)
        {
            // create container for all the meshes
            GameObject staticRoot = new GameObject("staticRoot");
            staticRoot.transform.position = Vector3.zero;

            // parent all the meshes into the new root
            for (int i = 0; i < staticMeshes.Length; ++i)
            {
                // Reparenting is needed because `StaticBatchingUtility.Combine` batches only the
                // children of the root it is given. The root sits at the origin so the combined
                // geometry keeps its world placement.
                staticMeshes[i].transform.parent = staticRoot.transform;
            }

            // combine them into static batches
            StaticBatchingUtility.Combine(staticRoot);
        }
    }

	public virtual bool IsLargeScreen()
    {
        // Compares the shorter screen side, so orientation does not matter. For example, 1280x720
        // gives 720, which counts as large. 800x480 gives 480, which does not.
        return Mathf.Min(Screen.width, Screen.height) >= 600;
    }

	public virtual void ConfirmPurchase(string sku) { }
};
