// Compile-only skeleton; the knight issue fills it.
using UnityEngine;

public class KnightMotion : MonoBehaviour
{
	public enum MovementStyle { Death }
	public enum AttackType { ShieldUp }
	public delegate bool TakeHitDelegate(HitRecord.HitType type);
	public GameObject shieldUpVolume;
	public GameObject swordVolume;
	public MovementStyle Style { get { return MovementStyle.Death; } }
	public AttackType Attack { get { return AttackType.ShieldUp; } }
	public void RegisterTakeHitDelegate(TakeHitDelegate d) { }
	public void UnregisterTakeHitDelegate(TakeHitDelegate d) { }
	public void Freeze() { }
	public void SnapToPosition(Vector3 position) { }
	public void SetSpeedMultiplier(float multiplier) { }
}
