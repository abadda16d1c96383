/*
 * A lazily created singleton loads the progression JSON resource into a dictionary keyed
 * "world-index". It answers per-level queries for a card name, an award item, a special lock and
 * item requirements. Each entry is itself a dictionary of rule keys. A missing level or rule gives
 * the default: a null name, unlocked, or requirements met.
 */
using UnityEngine;
using JsonFx.Json;
using System;
using System.Collections.Generic;

public class MasterOfUnlocking
{
	const string dependsOnKey = "dependsOn";
	const string requiresItemKey = "requiresItem";
	const string requiresEquipmentKey = "requiresEquipment";
	const string unlockedByDefaultKey = "unlockedByDefault";
	const string requiresSettingKey = "requiresSetting";
	const string cardNameKey = "card";
	const string awardItemKey = "awardItem";
	const string rateMeValue = "rateMePlease";
	const string specialOfferValue = "specialOffer";
	const string specialOffer2Value = "specialOffer2";

	/// <summary>
	/// Reached only through Instance. If loading or parsing throws, it logs the error and empties
	/// the rules, so every query returns its default.
	/// </summary>
	private MasterOfUnlocking()
	{
		try {
			TextAsset asset = Resources.Load("Data/progression") as TextAsset;
			string contents = asset.text;
			JsonReader reader = new JsonReader(contents);
			progressionRules = reader.Deserialize<System.Collections.Generic.Dictionary<string, object>>();
		}
		catch (Exception exception) {
			Logger.Log(exception);
			Logger.Log ("Failed to read progression rules, resetting...");
			progressionRules.Clear();
		}
	}
	
	public string GetCardName(int world, int index)
	{
		string cardName = null;	
		// World 2, index 5 gives the key "2-5". The same format is used by the lookups below and
		// by the dependsOn entries.
		string progressionKey = world + "-" + index;
		if (progressionRules.ContainsKey(progressionKey))
		{
			Dictionary<string, object> rules = (Dictionary<string, object>)progressionRules[progressionKey];
			if (rules.ContainsKey(cardNameKey))
			{
				cardName = (string)rules[cardNameKey];
			}
		}
		
		Logger.Log ("Checking " + progressionKey + " for cards. " + cardName);
		return cardName;
	}
	
	public string GetAwardItem(int world, int index)
	{
		string awardItem = null;	
		string progressionKey = world + "-" + index;
		if (progressionRules.ContainsKey(progressionKey))
		{
			Dictionary<string, object> rules = (Dictionary<string, object>)progressionRules[progressionKey];
			if (rules.ContainsKey(awardItemKey))
			{
				awardItem = (string)rules[awardItemKey];
			}
		}
		
		return awardItem;
	}
	
	public bool SpecialLockApplies(int world, int index)
	{
		bool locked = false;
		string progressionKey = world + "-" + index;
		
		Logger.Log ("Checking " + progressionKey + " for special locks.");
		if (progressionRules.ContainsKey(progressionKey))
		{
			Dictionary<string, object> rules = (Dictionary<string, object>)progressionRules[progressionKey];
			// If an entry has unlockedByDefault, that flag alone decides the lock and dependsOn is
			// not read.
			if (rules.ContainsKey(unlockedByDefaultKey))
			{
				bool unlocked = (bool)rules[unlockedByDefaultKey];
				locked = !unlocked;
			}
			else if (rules.ContainsKey(dependsOnKey))
			{
				// Each entry such as "1-3" is split into world 1 and index 3. The check stops at
				// the first level that is not completed. An empty list leaves the level unlocked.
				string[] requiredLevelsCompleted = (string[])rules[dependsOnKey];
				bool areCompleted = true;
				foreach (string levelIdentifier in requiredLevelsCompleted)
				{
					Logger.Log (progressionKey + " depends on " + levelIdentifier);
					string[] splitKey = levelIdentifier.Split('-');
					int requiredWorld = Int32.Parse (splitKey[0]);
					int requiredIndex = Int32.Parse (splitKey[1]);
					if (!GameProgression.Instance.IsLevelCompleted(requiredWorld, requiredIndex))
					{
						areCompleted = false;
						break;
					}
				}
				locked = !areCompleted;
			}
		}
		
		if (locked) {
			Logger.Log ("Level " + world + "-" + index + " is locked.");
		}
		
		return locked;
	}
	
	/// <summary>
	/// Only the first of requiresItem, requiresSetting and requiresEquipment found, in that order,
	/// is checked. requiredItemIdentifier receives that rule's value, or stays null when the level
	/// has no such rule.
	/// </summary>
	public bool ItemRequirementsMet(int world, int index, out string requiredItemIdentifier)
	{
		bool requirementsMet = true;
		requiredItemIdentifier = null;
		string progressionKey = world + "-" + index;

		if (progressionRules.ContainsKey(progressionKey))
		{
			Dictionary<string, object> rules = (Dictionary<string, object>)progressionRules[progressionKey];
			if (rules.ContainsKey(requiresItemKey))
			{
				string requiredItem = (string)rules[requiresItemKey];
				requirementsMet = InventoryManager.Instance.GetEquipped(requiredItem);
				requiredItemIdentifier = requiredItem;
			}
			else if (rules.ContainsKey(requiresSettingKey))
			{
				string requiredItem = (string)rules[requiresSettingKey];
				// A setting value matching none of the three cases leaves requirementsMet true.
				if (requiredItem.CompareTo(rateMeValue) == 0)
				{
					requirementsMet = InventoryManager.Instance.GetRateMeUsed();
				}
				else if (requiredItem.CompareTo(specialOfferValue) == 0)
				{
					// cant require itself
					requirementsMet = InventoryManager.Instance.GetSpecialOfferShown() || InventoryManager.Instance.GetSpecialOffer2Used();
				}
				else if (requiredItem.CompareTo(specialOffer2Value) == 0)
				{
					// cant require itself
					requirementsMet = InventoryManager.Instance.GetSpecialOfferUsed() || InventoryManager.Instance.GetSpecialOffer2Shown();
				}
				requiredItemIdentifier = requiredItem;
			}
			else if (rules.ContainsKey(requiresEquipmentKey)) {
				string requiredType = (string)rules[requiresEquipmentKey];
				requiredItemIdentifier = requiredType;
				Dictionary<string, object> ownedItems = InventoryManager.Instance.GetOwnedItems();
				ItemDatabase itemDB = ItemDatabase.Instance;
				// Starts false. It becomes true once any owned item whose value is true is found
				// in the item database with an attach point matching the required type string.
				// Owned items missing from the database are skipped.
				requirementsMet = false;
				foreach (KeyValuePair<string, object> ownedItem in ownedItems) {
					if ((bool)ownedItem.Value) {
						ItemDatabase.AttachInfo info = itemDB.Get (ownedItem.Key);
						if (info != null) {
							switch (info.attachPoint) {
								case ItemDatabase.AttachPoint.Head:
									if (requiredType == "head") {
										requirementsMet = true;
									}
									break;
								case ItemDatabase.AttachPoint.Body:
									if (requiredType == "body") {
										requirementsMet = true;
									}
									break;
								case ItemDatabase.AttachPoint.Weapon:
									if (requiredType == "weapon") {
										requirementsMet = true;
									}
									break;
								case ItemDatabase.AttachPoint.Shield:
									if (requiredType == "shield") {
										requirementsMet = true;
									}
									break;
							}
							if (requirementsMet) {
								break;
							}
						}
					}
				}
			}
		}

		return requirementsMet;
	}
	
	public static MasterOfUnlocking Instance
	{
		get
		{
			// Double-checked locking: the volatile field is tested again inside the lock, so only
			// one instance gets created.
			if (_instance == null)
			{
				lock (_lock)
				{
					if (_instance == null)
					{
						_instance = new MasterOfUnlocking();
					}
				}
			}
			
			return _instance;
		}
	}	
	
	static volatile MasterOfUnlocking _instance;
	static object _lock = new object();
	
	/// <summary>
	/// The field initializer runs before the constructor body, so the Clear in the constructor's
	/// catch acts on an existing, possibly partly filled dictionary.
	/// </summary>
	System.Collections.Generic.Dictionary<string, object> progressionRules = new System.Collections.Generic.Dictionary<string, object>();
}
