/*
 * Drives an enemy that sleeps until the tagged player comes within a horizontal and a vertical
 * range; it then wakes, applies its initial velocity and, if it faces the player, plays its attack
 * sound and animation. While asleep and off screen it can turn to face the player, and while
 * asleep and visible it plays an idle sound once. HitComplete either starts a death or, if this
 * enemy dealt the hit, spawns an effect at the player and shakes the camera. A death with an
 * animation counts remainingLifeTime down in Update before Die destroys the object. Freeze is a
 * separate ending that swaps to a stone shader, spawns a frozen rock and removes only this
 * component.
 */
using UnityEngine;

public class Enemy : MonoBehaviour
{
    public bool dieOnCollision = true;
	public Renderer myRenderer;
	public GameObject deathEffect;
	public GameObject enemyTookHitEffect;
	public GameObject enemyDealtHitEffect;
	public AnimationClip deathAnimation;
	public AnimationClip idleAnimation;
	public AnimationClip attackAnimation;
	public Animation animator;
	public Collider[] deactivateComponentsOnDeath;
	public Vector3 deathImpulse;
    public bool allowTurnAround = true;
	
	public Vector3 initialVelocity;
    public float sleepUntilCloseDistance;
	public float verticalAlignmentTolerance;
	
	public float shakeOnHitMagnitude;
	public float shakeOnHitJitterDuration;
 
	public AudioClip idleSound;
	public AudioClip attackSound;
	public AudioClip deathSound;
	
	public GameObject frozenRockSpawner;
	Shader frozenShader;
	
	float remainingLifeTime;
	float lastLifeTime;
	
	GameObject player;
	
	bool sleeping;
	bool playedIdleSound;
	AudioDirector audioDirector;
	
	void Start()
	{
		if (animator)
		{
			if (deathAnimation)
			{
				animator.AddClip(deathAnimation, "death");
			}
			if (idleAnimation)
			{
				animator.AddClip(idleAnimation, "idle");
			}
			if (attackAnimation)
			{
				animator.AddClip(attackAnimation, "attack");
			}
		}
		
		remainingLifeTime = 0.0f;
		
		// A positive wake distance starts the enemy asleep and holds back initialVelocity until it
		// wakes.
		sleeping = (sleepUntilCloseDistance > 0);
        if (!sleeping &&
            initialVelocity.sqrMagnitude > 0)
		{
			rigidbody.velocity = initialVelocity;
		}
		
		player = GameObject.FindWithTag("Player");
		
		if (animator && idleAnimation)
		{
			animator.Play("idle");
			// Starts at a random point in the idle cycle, so several enemies do not animate in
			// step.
			animator["idle"].normalizedTime = Random.value;
		}

		if (!myRenderer)
		{
			myRenderer = renderer;
		}

		audioDirector = AudioDirector.GetDirector();
		frozenShader = Shader.Find("SelriRix/Stone");
	}
	
	void Update () {
		if (player)
		{
			float xDistance = (transform.position.x - player.transform.position.x);
			
			// For example, a sleepUntilCloseDistance of 4 wakes the enemy within 4 units
			// horizontally, while turning is allowed within 12.
			bool proximityCheck = Mathf.Abs(xDistance) < sleepUntilCloseDistance;
			bool verticalCheck = Mathf.Abs(player.transform.position.y - transform.position.y) < verticalAlignmentTolerance;
			
			// Orient toward player if close enough
			bool turnCheck = Mathf.Abs(xDistance) < sleepUntilCloseDistance*3.0f;

		    if (sleeping)
			{
				bool rendered = (myRenderer != null && myRenderer.isVisible);
				// Turning only happens while the enemy is not rendered, so the flip is not seen on
				// screen.
				if (allowTurnAround && !rendered && turnCheck && verticalCheck)
				{
					// Check for turning around
			        if( ( Mathf.Sign( xDistance ) != Mathf.Sign( transform.right.x ) ) )
					{
			            transform.right = transform.right*-1;
			        }
				}
				
	            if (proximityCheck && verticalCheck )
				{
	                sleeping = false;
					
		            if( initialVelocity.sqrMagnitude > 0 )
					{
			            rigidbody.velocity = initialVelocity;
			        }
					
					if (animator && attackAnimation)
					{
						// The attack only plays when the enemy faces the player, and idle is
						// queued to follow it.
						if( ( Mathf.Sign( xDistance ) == Mathf.Sign( transform.right.x ) ) )
						{
							// Play attack sound
							if (audio && audioDirector && attackSound)
							{
								audioDirector.PlayOneShot3D(attackSound, audio, true);
							}
							
							animator.Play("attack");
							animator.PlayQueued("idle");
						}
					}
	            }
				else if (verticalCheck && rendered && !playedIdleSound)
				{
					playedIdleSound = true;
					
					if (audio && audioDirector && idleSound)
					{
						audioDirector.PlayOneShot3D(idleSound, audio, true);
					}
				}
				else
				{
					// A sleeping enemy that neither woke nor played its sound leaves here and
					// skips the lifetime countdown below.
					return;
				}
	        }
	        else if (!sleeping &&
	              	!proximityCheck)
			{
	            sleeping = true;
	        }
		}
		
		// Only BeginDeath sets this; it counts down the death animation before Die.
		if (remainingLifeTime > 0.0f)
		{
			remainingLifeTime -= Time.deltaTime;
			if (remainingLifeTime <= 0.0f)
			{
				Die();
			}
		}
	}
	
	void HitComplete(bool otherTookHit)
	{
		// If the other object did not take the hit, this enemy dies. Otherwise it dealt the hit,
		// so the effect appears at the player.
		if (dieOnCollision &&
			!otherTookHit
            )
		{
			BeginDeath();
		}
		else
		{
			if (enemyDealtHitEffect != null)
			{
				Instantiate(enemyDealtHitEffect, player.transform.position, Quaternion.identity);
			}

			if (shakeOnHitMagnitude != 0)
			{
				GameObject followRig = GameObject.FindWithTag( "MainCamera" ); 
				
				FollowCameraScript follower = (FollowCameraScript)followRig.GetComponent(typeof(FollowCameraScript));
				
				follower.SetShake(  shakeOnHitMagnitude, shakeOnHitJitterDuration );
			}
		}
	}
	
	void BeginDeath()
	{
		if (animator && deathAnimation)
		{
			if (enemyTookHitEffect != null)
			{
				Instantiate(enemyTookHitEffect, transform.position, Quaternion.identity);
			}

			// Clearing the player skips the sleep logic in Update, so the death countdown below
			// runs every frame.
			player = null;

			if (audio && audioDirector && deathSound)
			{
				audioDirector.PlayOneShot3D(deathSound, audio, true);
			}
            
			animator.Play("death");
			
			// Update calls Die once this many seconds have passed.
			remainingLifeTime = deathAnimation.length;
			
			if (deactivateComponentsOnDeath != null)
			{
				for (int index = 0; index < deactivateComponentsOnDeath.Length; ++index)
				{
					// Destroys the listed colliders so the dying body no longer collides.
					Destroy(deactivateComponentsOnDeath[index]);
				}
			}
			
			if (deathImpulse.sqrMagnitude > 0)
			{
				// Makes the body dynamic so that the impulse velocity takes effect.
				rigidbody.isKinematic = false;
				rigidbody.velocity = deathImpulse;
			}
		}
		else
		{
			Die();
		}
	}

	void Freeze()
	{
		// Uses the shader found by name in Start.
		myRenderer.material.shader = frozenShader;

		if (animator)
		{
			animator.Stop();
		}

		if (deactivateComponentsOnDeath != null)
		{
			for (int index = 0; index < deactivateComponentsOnDeath.Length; ++index)
			{
				Destroy(deactivateComponentsOnDeath[index]);
			}
		}

		if (player)
		{
			KnightInventory inventory = player.GetComponent<KnightInventory>();
			// Credits the player in the same way a falling rock does when it lands.
			inventory.ActionSuccessful();
		}

		if (frozenRockSpawner)
		{
			GameObject rock = Instantiate(frozenRockSpawner, transform.position, Quaternion.identity) as GameObject;
			if (rock)
			{
				FrozenEnemyControl control = rock.GetComponent<FrozenEnemyControl>();
				// Links the rock to this enemy's object, which survives because only this
				// component is destroyed below.
				control.SetParent(gameObject);
			}
		}
		
		// Sends the same upward EnemyDeath message as Die, so a frozen enemy is counted as dead
		// too.
		gameObject.SendMessageUpwards("EnemyDeath", null, SendMessageOptions.DontRequireReceiver);
		Destroy(this);
	}
		
	void Die()
	{
		if (deathEffect)
		{
			Instantiate(deathEffect, transform.position, Quaternion.identity);
		}
		
		// Sent upward before the destroy, so a parent object can track the death.
		gameObject.SendMessageUpwards("EnemyDeath", null, SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
}
