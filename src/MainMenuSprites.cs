/*
 * Creates the menu sprites, optionally on random start frames, and hides the Cloud sprite. Each
 * frame it advances every sprite, transforms the visible ones and shows frame 0 or 1 for the Sound
 * and Cloud sprites from the inventory settings.
 */
using UnityEngine;

public class MainMenuSprites : MonoBehaviour
{
	public SpriteManager spriteMan;
	public SpriteDefinition[] sprites;
	public bool randomizeStartFrame = true;

	/// <summary>
	/// The values are used as indices into sprites, so the array order must match this list.
	/// </summary>
	private enum Sprites
	{
		Start,
		Store,
		Logo,
		Info,
		Sound,
		Code,
		Cloud,
	}

	void Start ()
	{
		CreateSprites();
		sprites[(int)Sprites.Cloud].Hide();
	}
	
	void CreateSprites()
	{
		// create sprites
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].Create(spriteMan);
			if (randomizeStartFrame)
			{
				sprites[i].SetFrame(Random.Range(0, sprites[i].FrameCount), spriteMan);
			}
		}
	}
	
	void Update()
	{
		// animate sprites
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].FrameAdvance(spriteMan);
			if (sprites[i].Visible)
				sprites[i].InternalSprite.Transform();
		}
		sprites[(int)Sprites.Sound].SetFrame(InventoryManager.Instance.GetSoundOn() ? 0 : 1, spriteMan);
		sprites[(int)Sprites.Cloud].SetFrame(InventoryManager.Instance.GetCloudEnabled() ? 0 : 1, spriteMan);
	}
}
