/*
 * Reads the item table from the Data/items JSON resource once, when the lazily created singleton
 * is first accessed. It caches each item's attach point and prefab name in a lookup keyed by item
 * name. Callers read raw item entries or prices from the parsed table. LoadAndGet loads a prefab
 * from Resources the first time it is asked for and keeps it on the shared AttachInfo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using JsonFx.Json;

public class ItemDatabase 
{
	private static volatile ItemDatabase _instance;
	private static object _lock = new object();

    private string json;
	private Dictionary<string, object> items = new Dictionary<string, object>();

	private const string attachPointKey = "attachPoint";
	private const string prefabKey = "prefab";

	private Dictionary<string,AttachInfo> attachmentLookup = new Dictionary<string,AttachInfo>();
	public enum AttachPoint
	{
		Head,
		Body,
		Weapon,
		Shield
	}
	
	[Serializable]
	public class AttachInfo
    {
        public string name;
		public AttachPoint attachPoint;
        public string prefabName;
        public GameObject prefab;

        public AttachInfo()
        {
            name = null;
            prefabName = null;
            prefab = null;
            attachPoint = AttachPoint.Head;
        }
    }

	/// <summary>
	/// If loading or parsing throws, the item table is cleared and the error is logged, so lookups
	/// then return null or a price of 0. Entries already added to attachmentLookup before the
	/// failure remain.
	/// </summary>
	private ItemDatabase()
	{
		try
		{
			// Load the json data
			TextAsset itemData = Resources.Load("Data/items") as TextAsset;
			json = itemData.text;

			JsonReader reader = new JsonReader(json);
			items = reader.Deserialize<Dictionary<string, object>>();
			
			// Now enumerate the items and parse/cache interesting bits
			foreach(KeyValuePair<string, object> pair in items)
			{
				AttachInfo info = new AttachInfo();
				info.name = pair.Key;

				Dictionary<string, object> item = (Dictionary<string, object>) pair.Value;
				if(item.ContainsKey(attachPointKey))
				{
					string attachment = (string) item[attachPointKey];
					// An attachPoint string that is absent or not one of these four leaves the
					// constructor's default of Head.
					switch(attachment)
					{
						case "head":
							info.attachPoint = AttachPoint.Head;
							break;
						case "body":
							info.attachPoint = AttachPoint.Body;
							break;
						case "weapon":
							info.attachPoint = AttachPoint.Weapon;
							break;
						case "shield":
							info.attachPoint = AttachPoint.Shield;
							break;
					}
				}
			
				if(item.ContainsKey(prefabKey))
				{
					info.prefabName = (string) item[prefabKey];
				}

				attachmentLookup.Add(pair.Key, info);
			}
		}
		catch(System.Exception e)
		{
			Logger.Log(e);
			Logger.Log("Failed to read item database, resetting...");
            items.Clear();
		}
	}

	public static ItemDatabase Instance
	{
		get 
		{
			if (_instance == null)
			{
				lock (_lock)
				{
					// Double locked test to avoid race around 
					// instantiation because of threads.
					if (_instance == null)
					{
						_instance = new ItemDatabase();
					}
				}
			}
			
			return _instance;
		}
	}
	
	public Dictionary<string, object> Items
	{
		get
		{
			return items;
		}
	}

    public string Data
	{
		get
		{
			return json;
		}
	}

	/// <summary>
	/// Returns null for unknown names instead of throwing, so callers must check the result.
	/// </summary>
	public AttachInfo Get(string name)
	{
		AttachInfo info = null;
		if(attachmentLookup.ContainsKey(name))
		{
			info = attachmentLookup[name];
		}
		return info;
	}

	public AttachInfo LoadAndGet(string name)
	{
		AttachInfo info = Get(name);
		// The prefab is loaded only once, and later calls return the same cached GameObject on the
		// shared AttachInfo.
		if( (info != null) && (info.prefab == null) && (info.prefabName != null) )
		{
			info.prefab = (GameObject) Resources.Load(info.prefabName);
		}
		return info;
    }

    /// <summary>
    /// Returns 0 for unknown items or items without a price key. InventoryManager's earned-funds
    /// calculation subtracts only positive prices, so such items cost nothing there.
    /// </summary>
    public int GetPrice(string name)
    {
        int price = 0;

        if (items.ContainsKey(name))
        {
            Dictionary<string, object> item = (Dictionary<string, object>)items[name];
            if ((item != null) && (item.ContainsKey("price")))
            {
                price = (int)item["price"];
            }
        }
        return price;
    }
}
