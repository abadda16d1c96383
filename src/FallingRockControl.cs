/*
 * A hidden, kinematic rock that falls when the tagged player passes beneath it within set
 * horizontal and vertical ranges, or when Activate is called. Activation turns on physics, shows
 * the rock, gives it a random spin, and stops the dust particles and their audio. The first
 * collision or trigger while falling runs Die. Die may credit the player, then spawns a death
 * effect and scattered debris, shakes the follow camera and destroys the rock. Contacts while idle
 * are ignored.
 */
using UnityEngine;

public class FallingRockControl : MonoBehaviour
{
	public float horizontalTriggerDistance;
    public float verticalTriggerDistance = 5.0f;

	public GameObject deathEffect;
	public GameObject[] scatterObjects;
	
	public Renderer rockRenderer;
	public ParticleEmitter[] fallingParticles;
	public AudioController particleAudio;
	
	public AudioClip fallSound;
	
	public float minInitialRotation;
	public float maxInitialRotation;
	public Vector2 minScatterSpeed;
	public Vector2 maxScatterSpeed;
	public float minScatterScale;
	public float maxScatterScale;
	public float minScatterRotation;
	public float maxScatterRotation;
	
	public float shakeMagnitude;
	public float shakeJitterDuration;

	private GameObject target;
	private bool giveTimeForHittingGround;
	
	enum State { Idle, Attack };
	
	State state;
	AudioDirector audioDirector;
	FollowCameraScript gameCamera;

	void Start()
	{
		state = State.Idle;
		target = GameObject.FindWithTag("Player");
		
		GameObject followRig = GameObject.FindWithTag( "MainCamera" );
		gameCamera = (FollowCameraScript)followRig.GetComponent(typeof(FollowCameraScript));
		
		rigidbody.isKinematic = true;
		rockRenderer.enabled = false;
		audioDirector = AudioDirector.GetDirector();
	}
	
	void Update ()
	{
		if (state == State.Idle)
		{
			float xDistance = Mathf.Abs(target.transform.position.x - transform.position.x);
			// This is positive when the rock is above the player. With the default of 5, the
			// player must be between 0 and 5 units below.
			float yDistance = transform.position.y - target.transform.position.y;
			if (xDistance < horizontalTriggerDistance &&   // The player is close enough
                yDistance < verticalTriggerDistance &&
                yDistance > 0)                         // It's below us
			{
				Activate(false);
			}
		}	
	}
	
	void Activate(bool giveTimeOnLand)
	{
		// The guard makes repeat activation do nothing once the rock is falling.
		if (state == State.Idle)
		{
			// Remembered for Die, which then credits the player's inventory when the rock lands.
			giveTimeForHittingGround = giveTimeOnLand;
			
			rigidbody.isKinematic = false;
			// A small downward starting speed; physics takes over from here.
			rigidbody.velocity = Vector3.up*-1;
			state = State.Attack;
			rockRenderer.enabled = true;

			rigidbody.angularVelocity = Random.onUnitSphere*(Random.Range(minInitialRotation, maxInitialRotation));

			for (int index = 0; index < fallingParticles.Length; ++index)
			{
				fallingParticles[index].emit = false;
			}

			if (particleAudio)
			{
				particleAudio.FadeOut();
			}
			
			if (fallSound && audio && audioDirector)
			{
				audioDirector.PlayOneShot3D(fallSound, audio, true);
			}
		}
	}
	
	void OnCollisionEnter()
	{
		Die ();
	}
	
	void OnTriggerEnter()
	{
		Die ();
	}
	
	void Die()
	{
		// Idle rocks are kinematic and hidden, so contacts before activation do nothing.
		if (state != State.Idle)
		{
			if (giveTimeForHittingGround)
			{
				GameObject player = GameObject.FindWithTag("Player");
				if (player)
				{
					KnightInventory inventory = player.GetComponent<KnightInventory>();
					inventory.ActionSuccessful();
				}
			}
			
			if (deathEffect)
			{
				Instantiate(deathEffect, transform.position, Quaternion.identity);
			}
			
			if (scatterObjects.Length > 0)
			{
				for (int index = 0; index < scatterObjects.Length; ++index)
				{
					GameObject scatter = (GameObject)Instantiate(scatterObjects[index], transform.position, Random.rotation);
					Vector3 velocity = Random.onUnitSphere;
					velocity.x = velocity.x*(Random.Range(minScatterSpeed.x, maxScatterSpeed.x));
					// Abs keeps the debris from moving downward, and zeroing z keeps it in the x-y
					// plane. For example, the direction (-0.6, -0.8, 0) with speeds 2 and 5 gives
					// (-1.2, 4, 0).
					velocity.y = Mathf.Abs(velocity.y)*(Random.Range(minScatterSpeed.y, maxScatterSpeed.y));
					velocity.z = 0.0f;
					
					scatter.rigidbody.velocity = velocity;
					float scale = Random.Range(minScatterScale, maxScatterScale);
					// Each piece gets one uniform random scale between the minimum and the
					// maximum.
					scatter.transform.localScale = Vector3.one*scale;
					
					scatter.rigidbody.angularVelocity = Random.onUnitSphere*(Random.Range(minScatterRotation, maxScatterRotation));
				}
			}
		// Uses the follow script found in Start on the MainCamera object.
		gameCamera.SetShake(  shakeMagnitude, shakeJitterDuration );	
			
			Destroy(gameObject);
		}
	}
}
