using UnityEngine;
using System;
using System.Collections.Generic;

using JsonFx.Json;

/// <summary>
/// Single persistent save-state holder. Every collection is a string-keyed dictionary of boxed
/// values so it round-trips through JsonFx unchanged; level and world indices are stored as their
/// decimal strings.
/// </summary>
public class InventoryManager : MonoBehaviour {
	private const string specialOfferKey = "-1";
	private const string specialOffer2Key = "-2";
	private const string rateMeKey = "rated";
	private const string facebookPlugKey = "facebook";
	private const string googlePlusPlugKey = "googleplus";

	// "Version 1" is implied if the key doesn't exist
	// Version 2 used a corrupt key as a store item id
	// Version 3 moved all keys from 0-52 to 52-104
	// Version 4 synchronizes the price of old items
	// Version 5 renames Pancake derby track level choices
	private const int inventoryFormatVersion = 5;
	private static volatile InventoryManager _instance;

    /// <summary>
    /// Bit flags OR'd together into one int per level key in progression; a missing key reads as 0,
    /// meaning locked with nothing done.
    /// </summary>
    private enum ProgressionFlags
    {
        Unlocked = 1,
        Completed = 2,
        AllCoins = 4,
        Secret = 8
    }

	private int wallet = 0;
	private Dictionary<string, object> ownedItems = new Dictionary<string, object>();
	private Dictionary<string, object> progression = new Dictionary<string, object>();
	private Dictionary<string, object> scores = new Dictionary<string, object>();
	private Dictionary<string, object> ranks = new Dictionary<string, object>();
	private Dictionary<string, object> events = new Dictionary<string, object>();
	private Dictionary<string, object> achievements = new Dictionary<string, object>();
    private Dictionary<string, object> adjustments = new Dictionary<string, object>();
    private Dictionary<string, object> inventory = new Dictionary<string, object>();
    /// <summary>
    /// Zero means unassigned; DeserializeInventory replaces it with a generated value after every
    /// load, including a failed one.
    /// </summary>
    private int cloudKey = 0; // unique identifier for our cloud saves
    private Boolean cloudEnabled = false;
	private PlatformTools.GraphicsQuality graphicsQuality = PlatformTools.GraphicsQuality.High;
	private Boolean soundOn = true;
	
	public InventoryManager()
	{
	}
	
	/// <summary>
	/// Never returns null: if no scene object has run Awake yet, an empty manager is created on the
	/// spot, and later accesses keep using it until an Awake replaces it.
	/// </summary>
	public static InventoryManager Instance
	{
		get 
		{
			// NOTE: Need to do something about this, as this is fragile. A lot of the 
			//		 components depend on the singleton and graphical elements might 
			//		 not appear correctly if it's not correctly initialized.
			//
			if(_instance == null)
			{
				Logger.Log("Allocating debug inventory manager!!");
				GameObject debugInventoryManager = new GameObject("debugInventoryManager");
				_instance = debugInventoryManager.AddComponent<InventoryManager>();
			}
			return _instance;
		}
	}
	
	public void Awake() 
	{
		// The most recent Awake wins, so a second manager in a scene replaces the first as the
		// instance.
		_instance = this;
		DontDestroyOnLoad(gameObject);
	}
	
	/// <summary>
	/// Writes the live fields into the shared inventory dictionary, so any unknown keys read from
	/// an older save are kept and written back out.
	/// </summary>
	public string SerializeInventory()
	{
		inventory["items"] = ownedItems;
		inventory["progression"] = progression;
		// Wallet and version go out as strings, and DeserializeInventory casts them back from
		// string; changing either type here breaks that read.
		inventory["wallet"] = wallet.ToString();
		inventory["scores"] = scores;
		inventory["ranks"] = ranks;
		inventory["events"] = events;
		inventory["graphicsQuality"] = (int)graphicsQuality;
		inventory["sound"] = soundOn;
		inventory["achievements"] = achievements;
        inventory["cloudKey"] = cloudKey;
        inventory["cloudEnabled"] = cloudEnabled;
        inventory["adjustments"] = adjustments;
		inventory["version"] = inventoryFormatVersion.ToString();
		
		return JsonWriter.Serialize(inventory);
	}
	
	/// <summary>
	/// Any cast or parse failure stops the load partway, so fields read before the failure keep the
	/// loaded values and the rest keep their previous values before Reset runs.
	/// </summary>
	public void DeserializeInventory(string json)
	{
		try
		{
			JsonReader reader = new JsonReader(json);
			inventory = reader.Deserialize<Dictionary<string, object>>();
			
			if(inventory.ContainsKey("wallet"))
			{
				String totalString = (String) inventory["wallet"];
				wallet = int.Parse(totalString);
			}
			if(inventory.ContainsKey("items"))
			{
				ownedItems = (Dictionary<string, object>) inventory["items"];
			}
			if(inventory.ContainsKey("progression"))
			{
				progression = (Dictionary<string, object>) inventory["progression"];
			}
			if(inventory.ContainsKey("scores"))
			{
				scores = (Dictionary<string, object>) inventory["scores"];
			}
			if(inventory.ContainsKey("ranks"))
			{
				ranks = (Dictionary<string, object>) inventory["ranks"];
			}
			if(inventory.ContainsKey("events"))
			{
				events = (Dictionary<string, object>) inventory["events"];
			}
			if(inventory.ContainsKey("graphicsQuality"))
			{
				// The cast to int relies on JsonFx returning small JSON integers as int; a value
				// read back as long or double throws here.
				graphicsQuality = (PlatformTools.GraphicsQuality) ((int) inventory["graphicsQuality"]);
			}
			if(inventory.ContainsKey("sound"))
			{
				soundOn = (Boolean) inventory["sound"];
			}
			if(inventory.ContainsKey("achievements"))
			{
				achievements = (Dictionary<string, object>) inventory["achievements"];
			}
            if (inventory.ContainsKey("cloudKey"))
            {
				cloudKey = (int) inventory["cloudKey"];
            }
            if (inventory.ContainsKey("cloudEnabled"))
            {
				cloudEnabled = (Boolean) inventory["cloudEnabled"];
            }
            if (inventory.ContainsKey("adjustments"))
            {
                adjustments = (Dictionary<string, object>)inventory["adjustments"];
            }

			// A save without a version key is treated as format 1.
			int version = 1;
			if(inventory.ContainsKey("version"))
			{
				string versionString = (string) inventory["version"];
				version = int.Parse(versionString);
			}
			
			// Don't bother comparing if the entire inventory was reset
			if(inventory.ContainsKey("wallet"))
			{
				if(version != inventoryFormatVersion)
				{
					SynchronizeVersion(version);
				}
			}
		}
		catch(System.Exception e)
		{
			Logger.Log(e);
			Logger.Log("Failed to read inventory, resetting...");
			Reset();
		}

        // Runs after the catch as well, so even a save that failed to load gets an identifier.
        if (cloudKey == 0)
        {
            cloudKey = GenerateGUID();
        }
	}

    /// <summary>
    /// Packs the Unix time in seconds with a random value shifted left by 15; the two overlap and
    /// the shift overflows int, so the result can be negative and is not guaranteed unique.
    /// </summary>
    private int GenerateGUID()
    {
        // Seconds since 1970
        TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
        int seconds = (int)t.TotalSeconds;

        // Random bits shifted up by 15 and combined with the time
        int r = UnityEngine.Random.Range(0, 65546);
        r <<= 15;
        return seconds | r;
    }
	
	/// <summary>
	/// Upgrade steps run in order, and several can apply to one save; a version 1 save goes through
	/// the index shift, the wallet reconciliation and the offer reset.
	/// </summary>
	public void SynchronizeVersion(int currentVersion)
	{
		if(currentVersion < inventoryFormatVersion)
		{
			// The following upgrades are only applicable for saved data that is older than Version 2.
			if(currentVersion == 1)
			{
				// Shifts every level key from 5 to 56 upward by one, e.g. key "5" becomes "6" and
				// "56" becomes "57"; the rebuilt dictionaries start as copies, so other keys stay.
				int oldIndex = 5;
				int newIndex = 6;
				
				// If the old save data has level 3-2 completed, we can be fairly certain 
				// the player had progressed to the pancake derby
				if(GetLevelCompleted(oldIndex))
				{
					Dictionary<string, object> newProgression = new Dictionary<string, object>(progression);
					Dictionary<string, object> newScores = new Dictionary<string, object>(scores);
					Dictionary<string, object> newRanks = new Dictionary<string, object>(ranks);

					// From the top down, so each key is cleared before the key below moves into it.
					for(int i = 51; i >= 0; i--)
					{
						string oldKey = (i + oldIndex).ToString();
						string newKey = (i + newIndex).ToString();
						newProgression.Remove(oldKey);
						newScores.Remove(oldKey);
						newRanks.Remove(oldKey);

						if(progression.ContainsKey(oldKey))
						{
							object value = progression[oldKey];
							newProgression[newKey] = value;
						}

						if(scores.ContainsKey(oldKey))
						{
							object value = scores[oldKey];
							newScores[newKey] = value;
						}

						if(ranks.ContainsKey(oldKey))
						{
							object value = ranks[oldKey];
							newRanks[newKey] = value;
						}
					}

					progression = newProgression;
					scores = newScores;
					ranks = newRanks;
				}
			}
			
			// Versions 1 and 2 predate the adjustments log, so the wallet is reconciled 
			// against the earned funds here.
			if(currentVersion == 1 || currentVersion == 2)
			{
                // Only the part of the wallet above what scores minus purchases account for is
                // recorded; a shortfall is left for CalculateWalletFromSaveState to balance.
                // Example: wallet 500, earned 300, adjustment +200.
                if (adjustments.Count == 0)
                {
                    // Figure out how many coins you've earned with your score and notice any missing
                    // or extra coins that will balance out your wallet.
                    int earned = CalculateEarnedFunds();
                    int difference = wallet - earned;
                    
                    // This difference represents a positive discrepancy that should be "explained"
                    // with our new adjustments log. Just treat it as an arbitrary ledger reconciliation.
                    if (difference > 0)
                    {
                        AddAdjustment(difference);
                    }
                }
			}
			
			// Versions 3 and 4 were developmental releases that use an early and different 
			// prototype of the adjustments logging that needs to be recalculated here.
			if(currentVersion == 3 || currentVersion == 4)
			{
				// These versions already have log entries, which are replaced by a single entry
				// for the current surplus. A save with an empty log is left unchanged.
				if (adjustments.Count > 0)
				{
                    // Figure out how many coins you've earned with your score and notice any missing
                    // or extra coins that will balance out your wallet.
                    int earned = CalculateEarnedFunds();
                    int difference = wallet - earned;
					
					// Wipe the adjustment log...
					adjustments.Clear();
					
					// ...and reform it into a ledger per 1 through 3 functionality.
                    if (difference > 0)
                    {
                        AddAdjustment(difference);
                    }
				}
			}
			
			// Version 3 and earlier erroneously reused the special offer ID for the Christmas 
			// movie poster, and we can't distinguish if it was actually used.
			if(currentVersion <= 3)
			{
				// We'll just mark the poster as not used, so that the player has a chance to 
				// use it.
				if(GetSpecialOfferUsed())
				{
					SetSpecialOffer2Used(false);
				}
			}
		}
	}

    /// <summary>
    /// Merge is monotonic: items are only added, flags only set, scores, ranks, achievements and
    /// adjustments only raised, and events only switched to true. Afterwards the wallet is rebuilt
    /// from the merged state rather than taken from the cloud copy.
    /// </summary>
    public void MergeCloudSave(string cloudData)
    {
        Logger.Log("Merging state from cloud...");

        try
        {
            // First, deserialize the cloud data into a dictionary
          	JsonReader reader = new JsonReader(cloudData);
            Dictionary<string, object> cloudInventory = reader.Deserialize<Dictionary<string, object>>();

            bool skip = false;

            // Check that the cloudKey is not present to terminate with no action, which would be due 
            // to us loading our own cloud data as the only live save we have.
            if (cloudInventory.ContainsKey("cloudKey"))
            {
                // Only a save whose key equals ours is skipped; a cloud save with no key is
                // merged.
                int keyFromCloud = (int) cloudInventory["cloudKey"];
				
                // Check that it's not our cloudKey
                if (keyFromCloud == cloudKey)
                {
                    skip = true;
                    Logger.Log("...skipped (our own data)");
                }
            }

            // Now that we know we want to continue merging, proceed!
            if (!skip)
            {
                if (cloudInventory.ContainsKey("items"))
                {
                    // Look through the items dictionary contained in the cloud data
                    Dictionary<string, object> cloudItems = (Dictionary<string, object>) cloudInventory["items"];
                    foreach (KeyValuePair<string, object> pair in cloudItems)
                    {
                        if (!ownedItems.ContainsKey(pair.Key))
                        {
                            // Cloud-only items come in as owned but not equipped, whatever their
                            // equipped state in the cloud.
                            SetOwned(pair.Key, false);
                        }
                    }
                }
                if (cloudInventory.ContainsKey("progression"))
                {
                    // Look through the progression dictionary contained in the cloud data
                    Dictionary<string, object> cloudProgression = (Dictionary<string, object>) cloudInventory["progression"];
                    foreach (KeyValuePair<string, object> pair in cloudProgression)
                    {
                        if (!progression.ContainsKey(pair.Key))
                        {
                            progression[pair.Key] = pair.Value;
                        }
                        else
                        {
                            int localFlags = (int)progression[pair.Key];
                            Boolean localNotUnlocked  = (localFlags & (int)ProgressionFlags.Unlocked)  == 0;
                            Boolean localNotCompleted = (localFlags & (int)ProgressionFlags.Completed) == 0;
                            Boolean localNotCoins     = (localFlags & (int)ProgressionFlags.AllCoins)  == 0;
                            Boolean localNotSecret    = (localFlags & (int)ProgressionFlags.Secret)    == 0;

                            int cloudFlags = (int)pair.Value;
                            Boolean cloudIsUnlocked  = (cloudFlags & (int)ProgressionFlags.Unlocked)  != 0;
                            Boolean cloudIsCompleted = (cloudFlags & (int)ProgressionFlags.Completed) != 0;
                            Boolean cloudIsCoins     = (cloudFlags & (int)ProgressionFlags.AllCoins)  != 0;
                            Boolean cloudIsSecret    = (cloudFlags & (int)ProgressionFlags.Secret)    != 0;

                            // Keys must be numeric here, or int.Parse throws and the rest of the
                            // merge is abandoned, though the changes already made stay in place.
                            int index = int.Parse(pair.Key);

                            // Unlocked flag can only be cleared 1 way, it cannot be undone via syncronization
                            if (localNotUnlocked && cloudIsUnlocked)
                            {
                                SetLevelLocked(index, false);
                            }

                            // Update completion flag
                            if (localNotCompleted && cloudIsCompleted)
                            {
                                SetLevelCompleted(index, true);
                            }

                            // Update coins flag
                            if (localNotCoins && cloudIsCoins)
                            {
                                SetLevelCoinsCollected(index, true);
                            }

                            // Update secrets flag
                            if (localNotSecret && cloudIsSecret)
                            {
                                SetLevelSecret(index, true);
                            }
                        }
                    }
                }
                if (cloudInventory.ContainsKey("scores"))
                {
                    // Look through the scores dictionary contained in the cloud data
                    Dictionary<string, object> cloudScores = (Dictionary<string, object>) cloudInventory["scores"];
                    foreach (KeyValuePair<string, object> pair in cloudScores)
                    {
                        if (!scores.ContainsKey(pair.Key))
                        {
                            scores[pair.Key] = pair.Value;
                        }
                        else
                        {
                            // Score is replaced if the one in the cloud is higher
                            int index = int.Parse(pair.Key);
                            int cloudScore = (int)pair.Value;
                            int localScore = GetLevelScore(index);

                            if (localScore < cloudScore)
                            {
                                SetLevelScore(index, cloudScore);
                            }
                        }
                    }
                }
                if (cloudInventory.ContainsKey("ranks"))
                {
                    // Look through the ranks dictionary contained in the cloud data
                    Dictionary<string, object> cloudRanks = (Dictionary<string, object>) cloudInventory["ranks"];
                    foreach (KeyValuePair<string, object> pair in cloudRanks)
                    {
                        if (!ranks.ContainsKey(pair.Key))
                        {
                            ranks[pair.Key] = pair.Value;
                        }
                        else
                        {
                            // Rank is replaced if the one in the cloud is higher
                            int index = int.Parse(pair.Key);
                            int cloudRank = (int)pair.Value;
                            int localRank = GetLevelRank(index);
							
                            if (localRank < cloudRank)
                            {
                                SetLevelRank(index, cloudRank);
                            }
                        }
                    }
                }
                if (cloudInventory.ContainsKey("events"))
                {
                    // Look through the events dictionary contained in the cloud data
                    Dictionary<string, object> cloudEvents = (Dictionary<string, object>) cloudInventory["events"];
                    foreach (KeyValuePair<string, object> pair in cloudEvents)
                    {
                        if (!events.ContainsKey(pair.Key))
                        {
                            events[pair.Key] = pair.Value;
                        }
                        else
                        {
                            // Event is sticky based on OR'ing the local and cloud bits
                            Boolean eventCloud = (Boolean)pair.Value;
                            Boolean eventLocal = (Boolean)events[pair.Key];
                            
                            if (!eventLocal && eventCloud)
							{
                                events[pair.Key] = pair.Value;
                            }
                        }
                    }
                }
                if (cloudInventory.ContainsKey("achievements"))
                {
                    // Look through the achievements dictionary contained in the cloud data
                    Dictionary<string, object> cloudAchievements = (Dictionary<string, object>) cloudInventory["achievements"];
                    foreach (KeyValuePair<string, object> pair in cloudAchievements)
                    {
                        if (!achievements.ContainsKey(pair.Key))
                        {
                            achievements[pair.Key] = pair.Value;
                        }
                        else
                        {
                            // Take the achievement with the higher value
                            // NOTE: This could be made more conservative
                            float cloud= float.Parse((string)pair.Value);
                            float local = float.Parse((string)achievements[pair.Key]);

                            if (local < cloud)
							{
                                achievements[pair.Key] = pair.Value;
                            }
                        }
                    }
                }
                if (cloudInventory.ContainsKey("adjustments"))
                {
                    // Look through the adjustments dictionary contained in the cloud data
                    Dictionary<string, object> cloudAdjustments = (Dictionary<string, object>)cloudInventory["adjustments"];
                    foreach (KeyValuePair<string, object> pair in cloudAdjustments)
                    {
                        // If it doesn't exist, add it regardless...
                        if (!adjustments.ContainsKey(pair.Key))
                        {
                            adjustments[pair.Key] = pair.Value;
                        }
                        else
                        {
                            // ...but no duplication, just take the max value as an update
                            int key = int.Parse(pair.Key);
                            int cloudValue = (int)pair.Value;
                            int localValue = (int)adjustments[pair.Key];
							
                            if (localValue < cloudValue)
                            {
                                adjustments[pair.Key] = pair.Value;
                            }
                        }
                    }
                }
                Logger.Log("...completed!");
            }
        }
        catch (System.Exception e)
        {
		    Logger.Log(e);
		    Logger.Log("Failed to read inventory from cloud!");
        }

        // Now that we're done merging the save state, get completely up to date...
		GameProgression.Instance.ValidateEquipment();
        CalculateWalletFromSaveState();
		PlatformTools.Instance.UpdateWallet();

        // ...and notify level select that the inventory changed, which might have happened 
        // while we were there...
        GameObject levelSelect = GameObject.Find("Level Select Controller");
        if (levelSelect)
        {
            levelSelect.SendMessage("InventoryChanged", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Sum of all level scores minus the catalogue price of every owned item; items with no price
    /// count as free. Example: scores 120 and 80, one 150-coin item, result 50.
    /// </summary>
    private int CalculateEarnedFunds()
    {
        int earned = 0;
        foreach (KeyValuePair<string, object> pair in scores)
        {
            earned += (int)pair.Value;
            Logger.Log("Score: " + pair.Key + " +" + pair.Value);
        }

        // We'll also spend coins on items purchased
        foreach (KeyValuePair<string, object> pair in ownedItems)
        {
            int price = ItemDatabase.Instance.GetPrice(pair.Key);
            if (price > 0)
            {
                earned -= price;
                Logger.Log("Item: " + pair.Key + " -" + price);
            }
        }
        return earned;
    }
    
    /// <summary>
    /// The wallet becomes earned funds plus every adjustment. A negative total is recorded as a
    /// positive adjustment and the wallet set to 0, so the next recomputation also comes out at 0
    /// rather than negative.
    /// </summary>
    private void CalculateWalletFromSaveState()
    {
        // Figure out how many coins you've earned!
        int value = CalculateEarnedFunds();

        // Honor adjustments in this calculation...
        foreach (KeyValuePair<string, object> pair in adjustments)
        {
            value += (int)pair.Value;
            Logger.Log("Adjustment: " + pair.Key + " " + pair.Value);
        }
        
        Logger.Log ("New Value: " + value);
        // If the end value is negative, balance it out with an adjustment and 
        // clamp the wallet to zero.
        if(value < 0)
        {
            AddAdjustment(-value);
            value = 0;
        }

        SetWallet(value);
    }
	
	/// <summary>
	/// Only level progression is cleared; the wallet, items and other collections are left as they
	/// are.
	/// </summary>
	public void Reset()
	{
		progression.Clear();
    }

	public Boolean GetEquipped(string itemName)
	{
		// Owned items map to their equipped flag, so owned-but-unequipped is present with false.
		return ownedItems.ContainsKey(itemName) && (((bool)ownedItems[itemName]) == true);
	}
	
	public Dictionary<string, object> GetOwnedItems()
	{
		return ownedItems;
	}
	
	public void SetOwned(string itemName, Boolean equipped)
	{
		ownedItems[itemName] = equipped;
	}
	
	public Boolean GetOwned(string itemName)
	{
		return ownedItems.ContainsKey(itemName);
	}

	public int GetWallet()
	{
		return wallet;
	}
	
	public void Save()
	{
		PlatformTools tools = PlatformTools.Instance;
		tools.WriteInventory(SerializeInventory());
	}
	
	public void SetWallet(int amount)
	{
		wallet = amount;
		Logger.Log("SetWallet: " + amount);
    }

    private void AddAdjustment(int amount)
    {
        string key = GenerateGUID().ToString();
        adjustments[key] = amount;
    }

	// The mechanism by which the game awards points based on level and 
	// diorama context. It's not synced with the persistent data format,
	// but the inventory gets saved/synched at the end of a dialog
	// internally.
	public void AwardPoints(int amount)
	{
		wallet += amount;
	}

    /// <summary>
    /// The award is also logged as an adjustment so it survives the wallet being recomputed after a
    /// cloud merge.
    /// </summary>
    public void AwardExternal(string amount)
    {
        int coins = int.Parse(amount);
        AwardPoints(coins);
        AddAdjustment(coins);
        Logger.Log("AwardExternal: " + amount);
        Save();
    }

    /// <summary>
    /// No adjustment is logged, so this spend is undone when the wallet is next rebuilt from the
    /// save state.
    /// </summary>
    public void SpendExternal(string amount)
    {
        int coins = int.Parse(amount);
        wallet -= coins;
        if (wallet < 0)
        {
            wallet = 0;
        }
        Logger.Log("SpendExternal: " + amount);
        Save();
    }

    public void SpendExternalAsTransaction(string amount)
    {
        // This is the same as Spend, but it maintains an adjustment causing it to 
        // persist after consolidation
        int coins = int.Parse(amount);
        wallet -= coins;
        if (wallet < 0)
        {
            wallet = 0;
        }

        // The full amount is logged even when the wallet was clamped to zero.
        AddAdjustment(-coins);
        Logger.Log("SpendExternalAsTransaction: " + amount);
        Save();
    }

    public void EarnedPointsExternal(string amount)
    {
        int coins = int.Parse(amount);
        AwardPoints(coins);
        AddAdjustment(coins);
        Logger.Log("EarnedPointsExternal: " + amount);
        Save();
    }

    public void PurchaseSucceededExternal(string sku)
    {
        // Write the save state back initially...
        Save();

        // ...this will kick off a persist to the datastore
        PlatformTools.Instance.ConfirmPurchase(sku);
    }

	public void SpecialOfferUsedExternal()
	{
		SetSpecialOfferUsed(true);
		Save();
    }

	public void SpecialOfferDeclinedExternal()
	{
		SetSpecialOfferUsed(false);
		Save();
	}

	public void SpecialOffer2UsedExternal()
	{
		SetSpecialOffer2Used(true);
		Save();
    }

	public void SpecialOffer2DeclinedExternal()
	{
		SetSpecialOffer2Used(false);
		Save();
	}

	public void RatedMeExternal()
	{
		SetRateMeUsed(true);
		Save();
	}

    public void CommitAchievementsExternal(string achievementsString)
    {
        try
        {
            // First, deserialize the entire achievements dictionary
            JsonReader reader = new JsonReader(achievementsString);
            Dictionary<string, object> newAchievements = reader.Deserialize<Dictionary<string, object>>();

            // Then update the internal dictionary
            foreach(KeyValuePair<string, object> pair in newAchievements)
            {
                achievements[pair.Key] = (string)pair.Value;
            }

            // Serialize the dictionary back out...
            string jsonPackage = JsonWriter.Serialize(achievements);
		
            // ...send it off to the platform to commit, then save state
            PlatformTools.Instance.ConfirmAchievements(jsonPackage);
            Save();
        }
        catch (System.Exception e)
        {
            Logger.Log(e);
            Logger.Log("Failed to read achievements!");
        }
    }
	public void SocialMediaPlugExternal(string mediaName)
	{
		SetSocialMediaPlugUsed(mediaName, true);
		Save();
	}

	public Boolean GetFacebookPlugUsed()
	{
		return GetSocialMediaPlugUsed(InventoryManager.facebookPlugKey);
	}
	
	public Boolean GeGooglePlusPlugUsed()
	{
		return GetSocialMediaPlugUsed(InventoryManager.googlePlusPlugKey);
	}	

	public Boolean GetLevelLocked(int index)
	{
		string key = index.ToString();
        int flags = 0;
        if (progression.ContainsKey(key))
        {
            flags = (int) progression[key];
        }
        return ((flags & (int)ProgressionFlags.Unlocked) == 0);
	}

	public Boolean GetLevelCompleted(int index)
	{
		string key = index.ToString();
        int flags = 0;
        if (progression.ContainsKey(key))
        {
            flags = (int)progression[key];
        }
        return ((flags & (int)ProgressionFlags.Completed) != 0);
	}

	public Boolean GetLevelCoinsCollected(int index)
	{
		string key = index.ToString();
        int flags = 0;
        if (progression.ContainsKey(key))
        {
            flags = (int)progression[key];
        }
        return ((flags & (int)ProgressionFlags.AllCoins) != 0);
	}

	public bool GetLevelSecret(int index)
	{
		string key = index.ToString();
        int flags = 0;
        if (progression.ContainsKey(key))
        {
            flags = (int)progression[key];
        }
        return ((flags & (int)ProgressionFlags.Secret) != 0);
	}

	public int GetLevelScore(int index)
	{
		string key = index.ToString();
		int score = 0;
		if(scores.ContainsKey(key))
		{
			score = (int)scores[key];
		}
		return score;
	}

	public int GetLevelRank(int index)
	{
		string key = index.ToString();
		int rank = -1;
		if(ranks.ContainsKey(key))
		{
			rank = (int)ranks[key];
		}
		return rank;
	}
	
	/// <summary>
	/// A missing entry reads as locked; the stored value is what SetWorldLock was given as
	/// unlocked.
	/// </summary>
	public Boolean GetWorldLock(int worldIndex)
	{
		string key = worldIndex.ToString();
		Boolean locked = true;
		if (events.ContainsKey(key))
		{
			locked = !(Boolean)events[key];
		}
		return locked;
	}

	public Boolean GetSpecialOfferUsed()
	{
		Boolean used = false;
		if (events.ContainsKey(InventoryManager.specialOfferKey))
		{
			used = (Boolean)events[InventoryManager.specialOfferKey];
		}
		return used;
	}

	public Boolean GetSpecialOffer2Used()
	{
		Boolean used = false;
		if (events.ContainsKey(InventoryManager.specialOffer2Key))
		{
			used = (Boolean)events[InventoryManager.specialOffer2Key];
		}
		return used;
	}
	
	/// <summary>
	/// Shown means a decision was recorded at all, accepted or declined.
	/// </summary>
	public Boolean GetSpecialOfferShown()
	{
		return (events.ContainsKey(InventoryManager.specialOfferKey));
	}

	public Boolean GetSpecialOffer2Shown()
	{
		return (events.ContainsKey(InventoryManager.specialOffer2Key));
	}
	
	public Boolean GetRateMeUsed()
	{
		Boolean used = false;
		if (events.ContainsKey(InventoryManager.rateMeKey))
		{
			used = (Boolean)events[InventoryManager.rateMeKey];
		}
		return used;
	}

	public float GetAchievementStatus(string name)
	{
		float value = 0;
		if(achievements.ContainsKey(name))
		{
			string stringStatus = (string) achievements[name];
			value = float.Parse(stringStatus);
		}
		return value;
	}

	public Boolean GetSocialMediaPlugUsed(string mediaName)
	{
		Boolean used = false;
		if (events.ContainsKey(mediaName))
		{
			used = (Boolean)events[mediaName];
		}
		return used;
	}
	
	public PlatformTools.GraphicsQuality GetGraphicsQuality()
	{
		return graphicsQuality;
	}
	
	public Boolean GetSoundOn()
	{
		return soundOn;
	}
    
    public Boolean GetCloudEnabled()
    {
        return cloudEnabled;
    }	

	public void SetLevelLocked(int index, Boolean locked)
	{
		string key = index.ToString();
        
        int flags = 0;
        if (progression.ContainsKey(key))
        {
            flags = (int)progression[key];
        }

        if (!locked)
        {
            progression[key] = (flags | (int)ProgressionFlags.Unlocked);
        }
        else
        {
            progression[key] = (flags & ~(int)ProgressionFlags.Unlocked);
        }
	}

	public void SetLevelCompleted(int index, Boolean completed)
	{
		string key = index.ToString();

        int flags = 0;
        if (progression.ContainsKey(key))
        {
            flags = (int)progression[key];
        }
        
        if (completed)
        {
            progression[key] = (flags | (int)ProgressionFlags.Completed);
        }
        else
        {
            progression[key] = (flags & ~(int)ProgressionFlags.Completed);
        }
	}

	public void SetLevelCoinsCollected(int index, Boolean collected)
	{
		string key = index.ToString();

        int flags = 0;
        if (progression.ContainsKey(key))
        {
            flags = (int)progression[key];
        }

        if (collected)
        {
            progression[key] = (flags | (int)ProgressionFlags.AllCoins);
        }
        else
        {
            progression[key] = (flags & ~(int)ProgressionFlags.AllCoins);
        }
	}

	public void SetLevelSecret(int index, Boolean collected)
	{
		string key = index.ToString();

        int flags = 0;
        if (progression.ContainsKey(key))
        {
            flags = (int)progression[key];
        }

        if (collected)
        {
            progression[key] = (flags | (int)ProgressionFlags.Secret);
        }
        else
        {
            progression[key] = (flags & ~(int)ProgressionFlags.Secret);
        }
	}

	public void SetLevelScore(int index, int score)
	{
		string key = index.ToString();
		scores[key] = score;
	}

	public void SetLevelRank(int index, int rank)
	{
		string key = index.ToString();
		ranks[key] = rank;
	}

	public void SetWorldLock(int index, Boolean unlocked)
	{
		string key = index.ToString();
		events[key] = unlocked;
	}

	public void SetSpecialOfferUsed(Boolean used)
	{
		events[InventoryManager.specialOfferKey] = used;
	}

	public void SetSpecialOffer2Used(Boolean used)
	{
		events[InventoryManager.specialOffer2Key] = used;
	}

	public void SetRateMeUsed(Boolean used)
	{
		events[InventoryManager.rateMeKey] = used;
	}

	public void SetSocialMediaPlugUsed(string mediaName, Boolean used)
	{
		events[mediaName] = used;
	}

	public void SetGraphicsQuality(PlatformTools.GraphicsQuality quality)
	{
		graphicsQuality = quality;
	}

	public void SetSoundOn(Boolean on)
	{
		soundOn = on;
	}

    public void SetCloudEnabled(Boolean on)
    {
        cloudEnabled = on;
    }
    
	public void SetAchievementStatus(string name, float status)
	{
		achievements[name] = status.ToString();
    }
}
