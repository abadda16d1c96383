/*
 * In Awake, the GUI objects are resized and each SpriteDefinition is created with spriteMan. Each
 * frame afterwards, Transform is called on every created internal sprite.
 */
using UnityEngine;

public class CardSprites : MonoBehaviour {	
	public SpriteManager spriteMan;
	public SpriteDefinition[] sprites;
	
	void Awake() {
		GameObjectUtil.ResizeGUIObjects(gameObject);
		for (int i = 0; i < sprites.Length; ++i) {
			sprites[i].Create(spriteMan);
		}
	}
	
	// Update is called once per frame
	void Update() {
		for (int i = 0; i < sprites.Length; ++i) {
			sprites[i].InternalSprite.Transform();
		}
	}
}
