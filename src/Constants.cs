/*
 * These are shared constants: physics layer numbers, the mapping from game actions to input keys,
 * scene indices and the build type. MakeLayerMask combines layers into a Physics bitmask, and
 * ActionToKey turns an action into an InputManager.KeyType by its number. Several actions share a
 * number, so they map to the same key.
 */
using UnityEngine;

public static class Constants {
	
	/* *********************************************** Enumerations *********************************************** */
	
	public enum Layers : int {
		Default = 0,
		TransparentFX = 1,
		IgnoreRaycast = 2,
		SolidToPlayer = 8,						// 00000100
		TriggerTouch = 9,						// 00000200
		Player = 10,							// 00000400
		SolidToPlayerTriggerTouch = 11,			// 00000800
		SolidToPlayerOnly = 12,					// 00001000
		TriggerTouchAndPlayer = 13,				// 00002
		TriggerPlayer = 14,						// 00004
		Projectile = 15,						// 00008
		Enemy = 16,								// 00010
		Weapon = 17,							// 00020
		Shield = 18,							// 00040
		RaycastOnly = 19,						// 00080
		BackgroundOnly = 20,					// 00100
		BlockSlideOnly = 21,					// 00200
		PlayerProjectile = 22,					// 00400
		DiffuseLightOnly = 27,					// 08000000
		BackgroundAlternate = 28,				// 10000000
		Background = 29,						// 20000000
		Invisible = 30,							// 40000000
		GUI = 31,								// 80000000
	};
	
	/// <summary>
	/// Names with equal values are aliases. For example, Jump, CannonFire and Menu_OK are all 0 and
	/// read the same input key.
	/// </summary>
	public enum ActionKeyMap : int {
		Jump = 0,
		Sword = 1,
		ShieldUp = 4,
		Slide = 5,
		CannonFire = 0,
		Pause = 6,
		Menu_OK = 0,
		Menu_Back = 7,
		LevelSelect = 8,
		Store = 9,
		Restart = 10,
		Card = 10,
		Info = 8,
		Sound = 11,
		Code = 12,
		Achievements = 12,
		Twitter = 13,
		Facebook = 14,
		GooglePlus = 15,
		Promo = 16,
		GooglePlusGames = 17
	};
	
	/// <summary>
	/// Scene indices: the menus come first, and the levels follow from FirstLevel.
	/// </summary>
	public enum Scene : int {
		Title = 1,
		LevelSelect = 2,
		Store = 3,
		FirstLevel = 6
	};
	
	public enum BuildType {
		Debug,
		Release,
		Demo
	};
	
	/* ********************************************* Public methods *********************************************** */

	public const BuildType buildType = BuildType.Release;
	
	public static int MakeLayerMask(params Layers[] layers) {
		int mask = 0;
		foreach (Layers layer in layers) {
			// Each layer sets bit (layer number). Example: SolidToPlayer (8) and RaycastOnly (19)
			// give 256 | 524288 = 524544. Repeated layers change nothing, and no arguments give 0.
			mask |= (1 << (int)layer);
		}
		return mask;
	}
	
	public static InputManager.KeyType ActionToKey(Constants.ActionKeyMap action) {
		// The cast depends on KeyType using the same numbers as ActionKeyMap.
		return (InputManager.KeyType)action;
	}
}
