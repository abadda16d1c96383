using UnityEngine;

/// <summary>
/// The in-game HUD: the on-screen jump, attack, slide and shield buttons, each shown only while the
/// knight may use that move and the platform shows on-screen buttons, and the results buttons that
/// replace them at a level's end.
/// </summary>
public class HUD : MonoBehaviour
{
	public enum HudSpriteIndex
	{
		JumpButton,
		AttackButton,
		SlideButton,
		ShieldButton,
	}

	public SpriteManager spriteMan;
	// Indexed by HudSpriteIndex; each sprite's position object carries its KeyButton
	public SpriteDefinition[] sprites;
	public GameObject[] resultsButtons;

	private KnightInventory inventory;

	void Awake()
	{
		GameObjectUtil.ResizeGUIObjects(gameObject);
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].Create(spriteMan);
		}
	}

	void Start()
	{
		inventory = GameObject.FindWithTag("Player").GetComponent<KnightInventory>();
		for (int i = 0; i < resultsButtons.Length; i++)
		{
			resultsButtons[i].SetActive(false);
		}
		UpdateButtonAvailability();
	}

	void Update()
	{
		for (int i = 0; i < sprites.Length; i++)
		{
			if (sprites[i].Visible)
				sprites[i].InternalSprite.Transform();
		}
	}

	public void UpdateButtonAvailability()
	{
		bool onScreen = PlatformTools.Instance.ShowOnScreenButtons();
		ShowSprite(HudSpriteIndex.JumpButton, onScreen && inventory.JumpAllowed);
		ShowSprite(HudSpriteIndex.AttackButton, onScreen && inventory.AttackAllowed);
		ShowSprite(HudSpriteIndex.SlideButton, onScreen && inventory.SlideAllowed);
		ShowSprite(HudSpriteIndex.ShieldButton, onScreen && inventory.ShieldAllowed);
		spriteMan.UpdateBounds();
	}

	void ShowSprite(HudSpriteIndex index, bool show)
	{
		if (show)
			sprites[(int)index].Show();
		else
			sprites[(int)index].Hide();
	}

	public void ShowLevelResultsButtons()
	{
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].Hide();
		}
		for (int i = 0; i < resultsButtons.Length; i++)
		{
			resultsButtons[i].SetActive(true);
		}
		spriteMan.UpdateBounds();
	}

	public Vector3 GetSpritePosition(HudSpriteIndex index)
	{
		return sprites[(int)index].Position.transform.position;
	}
}
