/*
 * Runs the in-game store screen. It creates and updates its sprites, and hands the current
 * inventory to the platform store. It freezes the running knight and opens the store once any
 * level load has finished. It also handles the store's callbacks for closing, equip sounds and
 * committed inventory, and sends the back key to the platform's exit-store call.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoreManager : MonoBehaviour
{			
	public SpriteManager spriteMan;
	public SpriteDefinition[] sprites;
	public GameObject spriteParent;
	
	public AudioClip equipArmorSound;
    public AudioClip equipWeaponSound;
	
	void Awake ()
	{
		GameObjectUtil.ResizeGUIObjects(spriteParent);
		
		// The sprites are created in `Awake` so that `InternalSprite` exists before the first
		// `Update` uses it.
		for (int i = 0; i < sprites.Length; ++i)
		{
            sprites[i].Create(spriteMan);
		}
	}
	
	// Use this for initialization
	void Start ()
	{
        InventoryManager im = InventoryManager.Instance;
        PlatformTools pt = PlatformTools.Instance;

        // Sends the current inventory to the platform before the store opens, so the store shows
        // up-to-date items.
        pt.UpdateInventory(im.SerializeInventory());

        GameObject knight = GameObject.Find("RunningKnight");
		if (knight != null)
		{
			knight.GetComponent<KnightMotion>().Freeze();
		}

        StartCoroutine(ShowStore());
	}

    IEnumerator ShowStore()
    {
        // Waits frame by frame until no level load is in progress, then shows the store.
        while (GameProgression.Instance.LoadInProgress())
        {
            yield return null;
        }

        PlatformTools.Instance.ShowStore();
    }
	
	// Close the store
	void CloseStore ()
	{
        PlatformTools pt = PlatformTools.Instance;
        pt.HideStore();

		// Resume Game
		GameProgression.Instance.GoToPreviousLevel();
	}
	
	void PlayEquipSound (string category)
	{
		AudioDirector ad = AudioDirector.GetDirector ();
        // An exact "weapon" or "shield" category plays the weapon sound. Every other category
        // plays the armor sound.
        if (category.CompareTo("weapon") == 0 || category.CompareTo("shield") == 0)
        {
            ad.PlayOneShot(equipWeaponSound, true);
        }
        else
        {
            ad.PlayOneShot(equipArmorSound, true);
        }
    }
	
	void CommitInventory (string inventoryString)
	{
        InventoryManager im = InventoryManager.Instance;
		// The incoming string is applied to the in-memory inventory first. What gets written back
		// is the manager's own re-serialized form.
		im.DeserializeInventory (inventoryString);

		PlatformTools pt = PlatformTools.Instance;
		pt.WriteInventory(im.SerializeInventory());

        GameObject knight = GameObject.Find("RunningKnight");
		if (knight != null)
		{
			KnightInventory kInv = knight.GetComponent<KnightInventory>();
			// Tells the knight's inventory to pick up the change, if the knight is in the scene.
			kInv.InventoryChanged();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		for (int i = 0; i < sprites.Length; ++i)
        {
            // Pushes each sprite's transform on every frame, so moved sprites stay in sync.
            sprites[i].InternalSprite.Transform();
        }

        InputManager im = InputManager.Instance;
        if (im.GetTriggered(Constants.ActionToKey(Constants.ActionKeyMap.Menu_Back)))
        {
            UISoundPlayer soundPlayer = UISoundPlayer.GetPlayer();
            if (soundPlayer)
            {
                soundPlayer.PlayCancel();
            }

            PlatformTools pt = PlatformTools.Instance;
            // The back key asks the platform to exit the store, and plays the cancel sound when a
            // UI sound player exists.
            pt.ExitStore();
        }
	}
}
