using UnityEngine;

/// <summary>
/// Casts a ray along the player's right axis and freezes the first thing hit if it is on the target
/// layer.
/// </summary>
public class ItemFreezeEnemies : MonoBehaviour 
{
	// Raycast distance
	public float distance;
	
	// Layer to check for interactions
	public Constants.Layers layer;
	
	// Constrain to player's attack if set
	public bool requireAttack;
	public KnightMotion.AttackType attack;
	
	private KnightMotion motion;
	
	private void Start()
	{
		GameObject player = GameObject.FindWithTag("Player");
		if(player)
		{
			motion = player.GetComponent<KnightMotion>();
		}
	}

	private void FixedUpdate()
	{
		// Make sure we have a motion component to activate us...
		if(motion != null)
		{
			// See if we need to limit ourselves to an attack
			if(!requireAttack || (motion.Attack == attack))
			{
				Vector3 right = motion.transform.right;

				// Solid layers are included so walls block the ray; a wall in front of an enemy
				// means no freeze.
				int mask = Constants.MakeLayerMask(new Constants.Layers[]{layer, Constants.Layers.SolidToPlayer, 
					Constants.Layers.SolidToPlayerOnly, Constants.Layers.SolidToPlayerTriggerTouch});

				RaycastHit hitInfo;
				if(Physics.Raycast(motion.transform.position, right, out hitInfo, distance, mask))
				{
					// Make sure our raycast hit something in the intended layer
					if(hitInfo.transform.gameObject.layer == (int)layer)
					{
						hitInfo.transform.gameObject.SendMessage("Freeze", null, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}
	
	private void Shutdown()
	{
		motion = null;
	}
}
