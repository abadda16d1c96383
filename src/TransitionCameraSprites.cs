/*
 * Keeps its object alive across scene loads, sizes its GUI children, and creates every sprite
 * definition. The first sprite, the play button, starts hidden and is toggled by ShowPlayButton.
 */
using UnityEngine;

public class TransitionCameraSprites : MonoBehaviour {
	public SpriteManager spriteMan;
	public SpriteDefinition[] sprites;

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		GameObjectUtil.ResizeGUIObjects(gameObject);
		for (int i = 0; i < sprites.Length; i++) {
			sprites[i].Create(spriteMan);
		}
		// Requires sprites to have at least one element.
		sprites[0].Hide(); // play button
	}

	public void ShowPlayButton(bool show)
	{
		if (show)
			sprites[0].Show(); // play button
		else
			sprites[0].Hide();
		spriteMan.UpdateBounds();
	}
}
