/*
 * Plays or stops the attached legacy animation, either by flipping its state or from a flag.
 */
using UnityEngine;

public class AnimationToggle: MonoBehaviour
{
	void ToggleOnOff( )
	{
		if ( !animation.isPlaying )
			animation.Play();
		else
			animation.Stop();
	}
	
	void SetOnOff( bool onOff )
	{
		if ( onOff )
			animation.Play();
		else
			animation.Stop();		
	}
}
