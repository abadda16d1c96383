/*
 * Takes an incoming HitRecord and decides whether this object was hurt, then reports the result
 * back to the object that hit it with a "HitResponse" message. Instant-kill, time-over and
 * camera-disconnect hits are simply marked blocked. Water and pit hits, and any hit type not
 * handled by name, also forward "ReceivedHit" to this object. Normal, shield-blockable and enemy
 * hits are judged against the shield and sword volumes: whether each is active and which of their
 * colliders was touched decides whether the hit did damage and whether "ActionSuccessful" fires.
 */
using UnityEngine;

public class DummyKnightMotion : MonoBehaviour
{
	public GameObject shieldUpVolume;
	public GameObject swordVolume;
	
	void Hit( HitRecord hit )
	{
		bool blocked = false;
		if ( hit.Type == HitRecord.HitType.KillInstantly )
		{
			blocked = true;
		}
		else if (hit.Type == HitRecord.HitType.Water || hit.Type == HitRecord.HitType.Pit)
		{
			blocked = true;
			gameObject.SendMessage("ReceivedHit", hit.Type, SendMessageOptions.DontRequireReceiver);
		}
		else if ( hit.Type == HitRecord.HitType.DisconnectCamera )
		{
			// Stops the main camera from following anything by clearing its follow target; nothing
			// happens if no MainCamera-tagged object or follow script is found.
			GameObject followRig = GameObject.FindWithTag( "MainCamera" );
			if( followRig != null )
			{
				FollowCameraScript follower = (FollowCameraScript)followRig.GetComponent( typeof( FollowCameraScript ) );
				if( follower )
				{
					follower.FollowTarget = null;
				}
			}
				
			blocked = true;
		}
		else if (hit.Type == HitRecord.HitType.TimeOver)
		{
			blocked = true;
		}
		else if (hit.Type == HitRecord.HitType.Normal
			|| hit.Type == HitRecord.HitType.ShieldBlockable
			|| hit.Type == HitRecord.HitType.Enemy)
		{
			// Bounce the other object away
			Vector3 bounceOffset = (transform.position - hit.Other.transform.position) / 3.0f;
			// The result is the point one third of the way from the other object toward this one;
			// for example, this at x=6 and the other at x=0 give x=2. It is the argument of every
			// "ActionSuccessful" message below.
			bounceOffset += hit.Other.transform.position;

			if (hit.Type == HitRecord.HitType.ShieldBlockable)
			{
				// We want to block attacks that do lots of damage (fireballs)
				if (shieldUpVolume.activeInHierarchy)
				{
					gameObject.SendMessage( "ActionSuccessful", bounceOffset, SendMessageOptions.DontRequireReceiver );
				}
			}
			else if (hit.Type == HitRecord.HitType.Normal ||
				hit.Type == HitRecord.HitType.Enemy)
			{
				// Get a detailed collision report
				bool shieldSide = hit.Collider == shieldUpVolume.collider;
				bool swordSide = hit.Collider == swordVolume.collider;
				
				if( hit.Collision != null )
				{
					// Check whether the collision touched the shield or the sword
					for (int index = 0; index < hit.Collision.contacts.Length; ++index)
					{
						ContactPoint contact = hit.Collision.contacts[index];
						if (contact.thisCollider == shieldUpVolume.collider ||
							contact.otherCollider == shieldUpVolume.collider)
						{
							shieldSide = true;
						}
						if (contact.thisCollider == swordVolume.collider ||
							contact.otherCollider == swordVolume.collider)
						{
							swordSide = true;
						}
					}
				}
				
				// Handle the blocking force
				bool damaged = false;
				bool successful = false;
				
				// A raised shield that was touched takes priority, and the sword branch is then
				// skipped. Damage and success need something moving vertically faster than 0.001
				// in the direction of gravity; anything else on the shield counts as blocked.
				if (shieldUpVolume.activeInHierarchy && shieldSide)
				{
					// Damage the player
					if (hit.Other.rigidbody)
					{
						if (Mathf.Abs(hit.Other.rigidbody.velocity.y) > 0.001f)
						{
							// Something is falling on the shield
							if (Mathf.Sign(hit.Other.rigidbody.velocity.y) == Mathf.Sign(Physics.gravity.y))
							{
								damaged = true;
								successful = true;
							}
						}
					}
				}
				else if (swordVolume.activeInHierarchy)
				{
					// Damage the enemy
					damaged = swordSide || hit.Type == HitRecord.HitType.Enemy;
					successful = swordSide && hit.Type == HitRecord.HitType.Enemy;
				}
				
				if( successful )
				{
					gameObject.SendMessage( "ActionSuccessful", bounceOffset, SendMessageOptions.DontRequireReceiver );
				}
				
				// When neither the shield branch nor the sword branch applies, damaged stays false
				// and the hit is reported as blocked.
				blocked = !damaged;
			}
		}
		else
		{
			// Damage the player object
			gameObject.SendMessage("ReceivedHit", hit.Type, SendMessageOptions.DontRequireReceiver);
			blocked = true;
		}

		// Every path, including the instant ones above, ends here, so the hitting object always
		// gets a response.
		hit.Other.SendMessage("HitResponse", blocked, SendMessageOptions.DontRequireReceiver);
	}
}
