/*
 * Moves a bat in a circle around a centre point set at correctHeight above the ground below it,
 * and makes it dive when the tagged player is close below. While idle it orbits with a vertical
 * bob. As the player comes within viewPlayerDistance, the orbit shrinks, the bat rises toward
 * preDiveVerticalOffset and the dive animation cross-fades in. Within attackDistance, physics
 * takes over with diveSpeed and the bat turns toward attackOrientation over orientationFadeTime.
 * Any collision or trigger after that point kills it with an effect and a camera shake.
 */
using UnityEngine;

public class FireBatControl : MonoBehaviour
{
	public float orbitRadius;
	public float orbitSpeed;
	public float noiseMagnitude;
	public float noiseFrequency;
	public Animation anim;
	public float preDiveVerticalOffset = 1.0f;
	public float viewPlayerDistance;
	public float verticalTriggerDistance = 5.0f;
	public float attackDistance;
	public Vector3 diveSpeed;
	public float diveFadeTime = 1.0f;
	public Vector3 attackOrientation;
	public float orientationFadeTime;
	public GameObject deathEffect;
    public float correctHeight = 6.25f;
	
	public float shakeMagnitude;
	public float shakeJitterDuration;
	
	private Vector3 centerPoint;
	private Vector3 offset = Vector3.zero;
	private GameObject target;
	private bool diving;
	private Quaternion lastRotation;
	private float orientationFadeTimer;
	private Quaternion attackRotation;
	
	FollowCameraScript gameCamera;
	
	enum State { Idle, AttackSetup, Attack };
	
	State state;
	
	void Start ()
	{
		state = State.Idle;
		anim.Play("idle");
		diving = false;
		target = GameObject.FindWithTag("Player");
		orientationFadeTimer = 0.0f;
		attackRotation = Quaternion.Euler(attackOrientation);

        // The ground search looks up to 20 units straight down on the two solid-to-player layers
        // only. With no hit, the bat keeps its placed height.
        int layerMask = Constants.MakeLayerMask( Constants.Layers.SolidToPlayer, Constants.Layers.SolidToPlayerTriggerTouch );

        RaycastHit hit;
        bool castHit = Physics.Raycast( transform.position, -Vector3.up, out hit, 20f, layerMask );
        if( castHit )
        {
            offset = transform.position;
            offset.y = hit.point.y + correctHeight;
            transform.position = offset;
        }
        else
        {
            Logger.Log( "No FireBat Surface Found!" );
        }

		// The orbit centre is fixed once, after the height correction.
		centerPoint = transform.position;
		
		GameObject followRig = GameObject.FindWithTag( "MainCamera" );
		gameCamera = (FollowCameraScript)followRig.GetComponent(typeof(FollowCameraScript));
	}
	
	void Update ()
	{
		if (state == State.Idle)
		{
			// x and z trace a unit circle, and orbitSpeed sets the angle in radians per second.
			float x = Mathf.Sin(Time.time*orbitSpeed);
			float z = Mathf.Cos(Time.time*orbitSpeed);
			
			offset = Vector3.zero;
			offset.x = x;
			offset.z = z;
			
			float xDistance = Mathf.Abs(target.transform.position.x - transform.position.x);
			float yDistance = transform.position.y - target.transform.position.y;
			if (xDistance < attackDistance &&
                yDistance < verticalTriggerDistance &&
                yDistance > 0)
			{
				rigidbody.isKinematic = false;
				// Vector3.Scale keeps only the y part of diveSpeed, so the dive is purely
				// vertical.
				rigidbody.velocity = Vector3.Scale(Vector3.up, diveSpeed);
				state = State.AttackSetup;
			}
			
			if (xDistance < viewPlayerDistance &&
                yDistance < verticalTriggerDistance &&
                yDistance > 0)
			{
				if (!diving)
				{
					anim.CrossFade("dive", diveFadeTime);
					diving = true;
				}
				// For example, with viewPlayerDistance 10 and the player 5 away, the ratio is 0.5:
				// the orbit is half the radius and y is half of preDiveVerticalOffset.
				float distanceRatio = xDistance / viewPlayerDistance;
				offset *= distanceRatio*orbitRadius;
				offset.y = (1.0f-distanceRatio)*preDiveVerticalOffset;
			}
			else
			{
				offset *= orbitRadius;
			}
			
			float noise = Mathf.Cos(Time.time*noiseFrequency);
			offset.y += noise*noiseMagnitude;
			
			transform.position = centerPoint + offset;
			
			// The bat faces along its offset from the centre, and this rotation is where the
			// AttackSetup turn starts.
			lastRotation = Quaternion.LookRotation(offset);
			transform.rotation = lastRotation;
		}
		else if (state == State.AttackSetup)
		{
			orientationFadeTimer += Time.deltaTime;
			// The fraction passes 1 at the end; Unity's Slerp clamps it, so the bat holds
			// attackOrientation.
			transform.rotation = Quaternion.Slerp(lastRotation, attackRotation, orientationFadeTimer/orientationFadeTime);
	
			if (orientationFadeTimer > orientationFadeTime)
			{
				// The Attack state has no per-frame code, so physics alone moves the bat.
				state = State.Attack;
			}
		}
	}
	
	void OnCollisionEnter()
	{
		Die();
	}
	
	void OnTriggerEnter()
	{
		Die();
	}
	
	void Die()
	{
		// Contacts while orbiting are ignored, so dying needs the dive to have started.
		if (state != State.Idle)
		{
			if (deathEffect)
			{
				Instantiate(deathEffect, transform.position, Quaternion.identity);
			}
			
			gameCamera.SetShake(  shakeMagnitude, shakeJitterDuration );
			Destroy (gameObject);
		}
	}
}
