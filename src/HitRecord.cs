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
		ShieldBlockable,
		Enemy,
		KillInstantly,
		Water,
		Pit,
		DisconnectCamera,
		TimeOver,
		WindUpKey,
		Coin,
		Secret,
	}

	private HitType type;
	private GameObject other;
	private Collider hitCollider;
	private Collision collision;

	public HitRecord(HitType type, GameObject other, Collider hitCollider, Collision collision)
	{
		this.type = type;
		this.other = other;
		this.hitCollider = hitCollider;
		this.collision = collision;
	}

	public HitType Type { get { return type; } }
	public GameObject Other { get { return other; } }
	public Collider Collider { get { return hitCollider; } }
	public Collision Collision { get { return collision; } }
}
