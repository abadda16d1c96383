using UnityEngine;

/// <summary>
/// While the player holds the shield up, tells every trigger-layer collider within radius to seek
/// toward the player, each physics step.
/// </summary>
public class ItemCoinMagnetShield : MonoBehaviour 
{
	// Collider radius
	public float radius;
	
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
			int mask = Constants.MakeLayerMask(new Constants.Layers[]{Constants.Layers.TriggerPlayer});

			// See if the shield is up
			if(motion.Attack == KnightMotion.AttackType.ShieldUp)
			{
				// Search radius for pertinent objects to seek
				Collider[] hits = Physics.OverlapSphere(motion.transform.position, radius, mask);
				for(int i = 0; i < hits.Length; i++)
				{
					hits[i].gameObject.SendMessageUpwards("SeekToTarget", motion.transform, SendMessageOptions.DontRequireReceiver);
					Debug.DrawLine(transform.position, hits[i].transform.position, Color.green);
				}
			}
		}
	}
	
	private void Shutdown()
	{
		motion = null;
	}
}
