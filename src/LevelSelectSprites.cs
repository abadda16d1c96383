/*
 * Drives level-select sprites whose names end in a one- or two-digit level number. It shows or
 * hides each one and picks its frame from GameProgression for the current world. Awake creates
 * every sprite definition on the shared SpriteManager, Update reapplies each sprite's transform
 * every frame, and assigning CurrentWorld refreshes all sprites at once.
 */
using UnityEngine;

public class LevelSelectSprites : MonoBehaviour {

	public SpriteManager spriteMan;
	public SpriteDefinition[] sprites;
    public Material alternateAndroidMaterial;

	int currentWorld;

	public int CurrentWorld {
		set { 
			currentWorld = value; 
			UpdateProgress();
		}
	}
	
	void Awake() {
		// Ensure that we size things
		GameObjectUtil.ResizeGUIObjects( gameObject );

        spriteMan.material = alternateAndroidMaterial;
		
		for( int i = 0 ; i < sprites.Length ; i++ ) {
			sprites[i].Create( spriteMan );
		}
	}

	// Update is called once per frame
	void Update () {
		for( int i = 0 ; i < sprites.Length ; i++ ) {
			sprites[i].InternalSprite.Transform();
		}
	}
	
	void OnEnable() {
		UpdateProgress();
		
		// Restore visibility of the Level Select Code when enabling this script
		MeshRenderer mesh = (MeshRenderer) GetComponent(typeof(MeshRenderer));
		if(mesh) {
			mesh.enabled = true;
		}
	}
	
	void OnDisable() {
		// Hide the Level Select, specifically for quick restart
		MeshRenderer mesh = (MeshRenderer) GetComponent(typeof(MeshRenderer));
		if(mesh) {
			mesh.enabled = false;
		}
	}
	
	void UpdateProgress() {
		for(int i = 0; i < sprites.Length; i++) {
			
			string name = sprites[i].name;
			// Names without a trailing digit are left untouched.
			char last = name[name.Length - 1];
			if(last >= '0' && last <= '9') {
				int lastDigit = (last - '0');
				int level = 0;
				// Example: "Coins12" gives lastDigit = 2 and level = 12, which becomes index 11; "Lock3"
				// becomes 2.
				if(name[name.Length - 2] >= '0' && name[name.Length - 2] <= '9') {
					level = ((name[name.Length - 2] - '0') * 10) + lastDigit;
				} else {
					level = lastDigit;
				}
				
				// Level number is now known
				level--;
				
				GameProgression progress = GameProgression.Instance;
				
				if(name.StartsWith("Number")) {
					if(progress.IsLevelLocked(currentWorld, level)) {
						sprites[i].Hide();
					} else {
						sprites[i].Show();
					}
				} else if(name.StartsWith("Lock")) {
					if(progress.IsLevelLocked(currentWorld, level)) {
						sprites[i].Show();
					} else {
						sprites[i].Hide();
					}
				} else if(name.StartsWith("Completed")) {
					if(progress.IsLevelLocked(currentWorld, level)) {
						sprites[i].Hide();
					} else {
						sprites[i].Show();
						if(progress.IsLevelCompleted(currentWorld, level)) {
							// Frame 0 marks the achievement and frame 1 its absence; Coins and
							// Secret follow the same rule.
							sprites[i].SetFrame(0, spriteMan);
						} else {
							sprites[i].SetFrame(1, spriteMan);
						}
					}
				} else if(name.StartsWith("Coins")) {
					if(progress.IsLevelLocked(currentWorld, level)) {
						sprites[i].Hide();
					} else {
						sprites[i].Show();
						if(progress.AreLevelCoinsCollected(currentWorld, level)) {
							sprites[i].SetFrame(0, spriteMan);
						} else {
							sprites[i].SetFrame(1, spriteMan);
						}
					}
				} else if(name.StartsWith("Secret")) {
					if(progress.IsLevelLocked(currentWorld, level)) {
						sprites[i].Hide();
					} else {
						sprites[i].Show();
						if(progress.IsLevelSecretCollected(currentWorld, level)) {
							sprites[i].SetFrame(0, spriteMan);
						} else {
							sprites[i].SetFrame(1, spriteMan);
						}
					}
				} else if(name.StartsWith("Rank")) {
					
					// Rank shows only for unlocked, completed levels, using the rank's enum value
					// as the frame; values outside 0 to 3 leave the sprite as it was.
					if(progress.IsLevelLocked(currentWorld, level) || !progress.IsLevelCompleted(currentWorld, level)) {
						sprites[i].Hide();
					} else if(progress.IsLevelCompleted(currentWorld, level)) {
						
						int rankFrame = (int)progress.GetLevelRank(currentWorld, level);
						
						if(rankFrame >= 0 && rankFrame < 4) {
							sprites[i].Show();
							
							sprites[i].SetFrame(rankFrame, spriteMan);
						}
					}
				}
			}			
		}
	}
}
