using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs the knight along its right, turning it at walls, and jumps, slides, swings the sword and
/// raises the shield from the keys within the abilities its KnightInventory allows. A hit is
/// answered as DummyKnightMotion answers it; a hit that the knight takes is first offered to the
/// registered TakeHitDelegates and kills the knight when none of them absorbs it.
/// </summary>
public class KnightMotion : MonoBehaviour
{
	public enum MovementStyle
	{
		Idle,
		Run,
		Jump,
		DoubleJump,
		Slide,
		Death,
	}

	public enum AttackType
	{
		None,
		Sword,
		ShieldUp,
	}

	// Returns true when the hit is absorbed
	public delegate bool TakeHitDelegate(HitRecord.HitType type);

	public GameObject shieldUpVolume;
	public GameObject swordVolume;

	public float runSpeed = 5.0f;
	public float jumpSpeed = 10.0f;
	public float slideDuration = 0.6f;
	public float swordDuration = 0.3f;
	// Distance from the knight's position down to its feet, and on to a wall in front
	public float groundDistance = 0.5f;
	public float wallDistance = 0.5f;

	private MovementStyle style = MovementStyle.Run;
	private AttackType attack = AttackType.None;
	private KnightInventory inventory;
	private List<TakeHitDelegate> takeHitDelegates = new List<TakeHitDelegate>();
	private float speedMultiplier = 1.0f;
	private float slideEndTime;
	private float swordEndTime;
	private bool doubleJumped;
	private bool frozen;

	public MovementStyle Style { get { return style; } }
	public AttackType Attack { get { return attack; } }

	void Start()
	{
		inventory = GetComponent<KnightInventory>();
		UpdateVolumes();
	}

	void Update()
	{
		if (frozen || style == MovementStyle.Death)
		{
			return;
		}

		InputManager input = InputManager.Instance;
		int solid = Constants.MakeLayerMask(Constants.Layers.SolidToPlayer, Constants.Layers.SolidToPlayerOnly,
			Constants.Layers.SolidToPlayerTriggerTouch);
		Vector3 velocity = rigidbody.velocity;

		// The ray reaches a little below the feet so a knight standing on the ground keeps finding it
		RaycastHit groundHit = new RaycastHit();
		bool grounded = velocity.y <= 0 && Physics.Raycast(transform.position, -Vector3.up, out groundHit, groundDistance * 1.2f, solid);
		if (grounded)
		{
			velocity.y = 0;
			transform.position = new Vector3(transform.position.x, groundHit.point.y + groundDistance, transform.position.z);
			doubleJumped = false;
			if (style != MovementStyle.Slide)
			{
				style = MovementStyle.Run;
			}
		}
		else if (style == MovementStyle.Run || style == MovementStyle.Slide)
		{
			style = MovementStyle.Jump;
		}

		bool wall = Physics.Raycast(transform.position, transform.right, wallDistance, solid);
		if (wall && grounded)
		{
			TurnAround();
			wall = false;
		}

		if (input.GetTriggered(InputManager.KeyType.Button1) && inventory.JumpAllowed)
		{
			if (grounded)
			{
				velocity.y = jumpSpeed;
				style = MovementStyle.Jump;
			}
			else if (wall && inventory.WallJumpAllowed)
			{
				TurnAround();
				wall = false;
				velocity.y = jumpSpeed;
				style = MovementStyle.Jump;
			}
			else if (!doubleJumped && inventory.DoubleJumpAllowed)
			{
				doubleJumped = true;
				velocity.y = jumpSpeed;
				style = MovementStyle.DoubleJump;
			}
		}
		else if (grounded && style == MovementStyle.Run && input.GetTriggered(InputManager.KeyType.Down) && inventory.SlideAllowed)
		{
			style = MovementStyle.Slide;
			slideEndTime = Time.time + slideDuration;
		}
		if (style == MovementStyle.Slide && Time.time >= slideEndTime)
		{
			style = MovementStyle.Run;
		}

		InputManager.KeyEventType shieldKey = input.GetKeyStatus(InputManager.KeyType.Up);
		bool shieldHeld = shieldKey == InputManager.KeyEventType.Triggered || shieldKey == InputManager.KeyEventType.Pressed;
		if (shieldHeld && inventory.ShieldAllowed)
		{
			attack = AttackType.ShieldUp;
			swordEndTime = 0;
		}
		else
		{
			if (input.GetTriggered(InputManager.KeyType.Button2) && inventory.AttackAllowed)
			{
				swordEndTime = Time.time + swordDuration;
			}
			attack = Time.time < swordEndTime ? AttackType.Sword : AttackType.None;
		}
		UpdateVolumes();

		velocity.x = wall ? 0 : transform.right.x * runSpeed * speedMultiplier;
		rigidbody.velocity = velocity;
	}

	void TurnAround()
	{
		transform.right = -transform.right;
	}

	void UpdateVolumes()
	{
		shieldUpVolume.SetActive(attack == AttackType.ShieldUp);
		swordVolume.SetActive(attack == AttackType.Sword);
	}

	/// <summary>
	/// Answers HitResponse by DummyKnightMotion's rules: true when the knight took the hit itself (its
	/// blocked flag), false when the sword or the raised shield turned the hit on the other object.
	/// </summary>
	void Hit(HitRecord hit)
	{
		bool tookHit = true;
		bool harmful = false;
		if (hit.Type == HitRecord.HitType.KillInstantly || hit.Type == HitRecord.HitType.Water
			|| hit.Type == HitRecord.HitType.Pit || hit.Type == HitRecord.HitType.TimeOver)
		{
			harmful = true;
		}
		else if (hit.Type == HitRecord.HitType.DisconnectCamera)
		{
			GameObject followRig = GameObject.FindWithTag("MainCamera");
			if (followRig != null)
			{
				FollowCameraScript follower = followRig.GetComponent<FollowCameraScript>();
				if (follower)
				{
					follower.FollowTarget = null;
				}
			}
		}
		else if (hit.Type == HitRecord.HitType.Normal
			|| hit.Type == HitRecord.HitType.ShieldBlockable
			|| hit.Type == HitRecord.HitType.Enemy)
		{
			Vector3 bounceOffset = (transform.position - hit.Other.transform.position) / 3.0f;
			bounceOffset += hit.Other.transform.position;

			bool damaged = false;
			bool successful = false;
			if (hit.Type == HitRecord.HitType.ShieldBlockable)
			{
				damaged = shieldUpVolume.activeInHierarchy;
				successful = damaged;
			}
			else
			{
				bool shieldSide = hit.Collider == shieldUpVolume.collider;
				bool swordSide = hit.Collider == swordVolume.collider;
				if (hit.Collision != null)
				{
					for (int index = 0; index < hit.Collision.contacts.Length; ++index)
					{
						ContactPoint contact = hit.Collision.contacts[index];
						shieldSide |= contact.thisCollider == shieldUpVolume.collider || contact.otherCollider == shieldUpVolume.collider;
						swordSide |= contact.thisCollider == swordVolume.collider || contact.otherCollider == swordVolume.collider;
					}
				}

				if (shieldUpVolume.activeInHierarchy && shieldSide)
				{
					// Something falling on the raised shield
					if (hit.Other.rigidbody && Mathf.Abs(hit.Other.rigidbody.velocity.y) > 0.001f
						&& Mathf.Sign(hit.Other.rigidbody.velocity.y) == Mathf.Sign(Physics.gravity.y))
					{
						damaged = true;
						successful = true;
					}
				}
				else if (swordVolume.activeInHierarchy)
				{
					damaged = swordSide || hit.Type == HitRecord.HitType.Enemy;
					successful = swordSide && hit.Type == HitRecord.HitType.Enemy;
				}
			}

			if (successful)
			{
				gameObject.SendMessage("ActionSuccessful", bounceOffset, SendMessageOptions.DontRequireReceiver);
			}
			tookHit = !damaged;
			harmful = !damaged;
		}
		else
		{
			gameObject.SendMessage("ReceivedHit", hit.Type, SendMessageOptions.DontRequireReceiver);
		}

		if (harmful)
		{
			TakeHit(hit.Type);
		}
		hit.Other.SendMessage("HitResponse", tookHit, SendMessageOptions.DontRequireReceiver);
	}

	void TakeHit(HitRecord.HitType type)
	{
		// A wearable that absorbs a hit may take itself off, and so unregister, while the list is walked
		foreach (TakeHitDelegate takeHit in takeHitDelegates.ToArray())
		{
			if (takeHit(type))
			{
				return;
			}
		}

		if (type == HitRecord.HitType.TimeOver)
		{
			gameObject.SendMessage("ReceivedHit", type, SendMessageOptions.DontRequireReceiver);
		}
		else if (style != MovementStyle.Death)
		{
			style = MovementStyle.Death;
			attack = AttackType.None;
			UpdateVolumes();
			rigidbody.velocity = new Vector3(0, rigidbody.velocity.y, 0);
		}
	}

	public void RegisterTakeHitDelegate(TakeHitDelegate takeHit)
	{
		takeHitDelegates.Add(takeHit);
	}

	public void UnregisterTakeHitDelegate(TakeHitDelegate takeHit)
	{
		takeHitDelegates.Remove(takeHit);
	}

	/// <summary>
	/// Stops the knight where it stands; it no longer moves or answers the keys.
	/// </summary>
	public void Freeze()
	{
		frozen = true;
		style = MovementStyle.Idle;
		attack = AttackType.None;
		UpdateVolumes();
		rigidbody.velocity = Vector3.zero;
		rigidbody.isKinematic = true;
	}

	public void SnapToPosition(Vector3 position)
	{
		transform.position = position;
		rigidbody.velocity = Vector3.zero;
		style = MovementStyle.Run;
	}

	public void SetSpeedMultiplier(float multiplier)
	{
		speedMultiplier = multiplier;
	}
}
