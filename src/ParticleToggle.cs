/*
 * Flips, or sets to a given value, the emit flag of every emitter in emitters.
 */
using UnityEngine;

public class ParticleToggle : MonoBehaviour
{
	public ParticleEmitter[] emitters;

	private void ToggleOnOff()
	{
		for (int i = 0; i < emitters.Length; i++)
		{
			emitters[i].emit = !emitters[i].emit;
		}	
	}
	
	private void SetOnOff(bool onOff)
	{
		for (int i = 0; i < emitters.Length; i++)
		{
			emitters[i].emit = onOff;
		}
	}
}
