using UnityEngine;
using System;

/// <summary>
/// Each physics step while the player matches the required style, sends Activate to every collider
/// on the layer within radius of the player and shakes the camera.
/// </summary>
public class ItemActivateRadius : MonoBehaviour 
{
	// Collider radius
	public float radius;
	
	// Layer to check for interactions
	public Constants.Layers layer;

	// Constrained by movement style
	public Boolean requireMovementStyle;
	public KnightMotion.MovementStyle style;

	// Shake Effect
	public float shakeMagnitude;
	public float shakeJitterDuration;

	private KnightMotion motion;
	private FollowCameraScript gameCamera;

	private void Start()
	{
		GameObject player = GameObject.FindWithTag("Player");
		if(player)
		{
			motion = player.GetComponent<KnightMotion>();
		}

		// The camera is looked up only when shaking is configured; a scene without a
		// MainCamera-tagged object then throws here.
		if(shakeMagnitude != 0)
		{
			GameObject camera = GameObject.FindWithTag("MainCamera");
			gameCamera = camera.GetComponent<FollowCameraScript>();
		}
	}
	
	private void FixedUpdate()
	{
		// Make sure we have a motion component to activate us...
		if(motion != null)
		{
			int mask = Constants.MakeLayerMask(new Constants.Layers[]{layer});

			// See if we need to limit ourselves to a movement style
			if(!requireMovementStyle || (motion.Style == style))
			{
				// Search radius for pertinent objects to activate 
				Collider[] hits = Physics.OverlapSphere(motion.transform.position, radius, mask);
				for(int i = 0; i < hits.Length; i++)
				{
					hits[i].gameObject.SendMessageUpwards("Activate", true, SendMessageOptions.DontRequireReceiver);
					Debug.DrawLine(transform.position, hits[i].transform.position, Color.green);
				}

				// Notify our game camera to shake...
				if(gameCamera)
				{
					// Shake strength is random each physics step, between 0 and shakeMagnitude.
					gameCamera.SetShake(UnityEngine.Random.value * shakeMagnitude, shakeJitterDuration);
				}
			}
		}
	}
	
	private void Shutdown()
	{
		motion = null;
	}
}
