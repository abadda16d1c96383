using UnityEngine;

/// <summary>
/// What one hit on the knight was: its type, the object that dealt it, the knight's collider that
/// it touched and, for a collision, the collision report.
/// </summary>
public class HitRecord
{
	public enum HitType
	{
		Normal,
		Enemy,
		ShieldBlockable,
		KillInstantly,
		Water,
		Pit,
		DisconnectCamera,
		TimeOver,
		WindUpKey,
		Coin,
		Secret,
	}

	public HitType Type;
	public GameObject Other;
	public Collider Collider;
	public Collision Collision;
}
