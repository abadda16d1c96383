// Compile-only skeleton; the knight issue fills it.
using UnityEngine;

public class HitRecord
{
	public enum HitType { Normal, Enemy, ShieldBlockable, KillInstantly, Water, Pit, DisconnectCamera, TimeOver, WindUpKey }
	public HitType Type;
	public GameObject Other;
	public Collider Collider;
	public Collision Collision;
}
