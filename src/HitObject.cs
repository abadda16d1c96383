using UnityEngine;

public class HitObject : MonoBehaviour
{
	protected void Start() { }
	public virtual void OnTriggerEnter(Collider hit) { }
	public virtual void OnCollisionEnter(Collision hit) { }
}
