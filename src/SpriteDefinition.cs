/*
 * Holds a serialized sprite-sheet animation: frame rectangles in sheet pixels and a duration for
 * each frame. It drives one sprite from a `SpriteManager`. `Create` must run first, because it
 * allocates the sprite and totals the durations. After that, `FrameAdvance` steps the frames by
 * time according to the play mode, `SetFrame` jumps to a frame directly, and `GetFrameFromTime`
 * maps a time to a frame index.
 */
using System;
using UnityEngine;

[Serializable]
public class SpriteDefinition
{
	public enum PlayMode
	{
		Once,
		Clamp,
		Loop,
		Manual
	}
	
	[Serializable]
	public
	class AnimationFrame
	{
		public int left;
		public int top;
		public int width;
		public int height;
		public float duration;
		
		public Vector2 lowerLeftUV(SpriteManager spriteMan)
		{
			// Passes `top + height`, the bottom edge of the frame in sheet pixels, so the result
			// is the frame's lower-left corner in UV space.
			return spriteMan.PixelCoordToUVCoord (left, top + height);
		}
	}
	
	[Serializable]
	public class SpriteAnimation
	{
		public PlayMode playMode = PlayMode.Clamp;
		public AnimationFrame[] frames;
	}
	
	public string name;
	public GameObject position;
	public float width;
	public float height;
	public SpriteAnimation animation;
	
	private Sprite sprite;
	private float nextFrameTime;
	private float duration;
	/// <summary>
	/// Starts at -1 so that the first advance moves to frame 0. `nextFrameTime` starts at 0, so
	/// that advance happens on the first call once `Time.time` is above 0.
	/// </summary>
	private int currentFrame = -1;
	
	public int CurrentFrame { get { return currentFrame; } }
	public Transform ClientTransform { get { return sprite.clientTransform; } }
	public Sprite InternalSprite { get { return sprite; } }
	public GameObject Position { get { return position; } }
	public bool Visible { get { return !sprite.hidden; } }
	public int FrameCount { get { return animation.frames.Length; } }
	
	// returns true if the frame changed
	public bool FrameAdvance(SpriteManager spriteMan)
	{
		bool didChange = false;
		// `Manual` never advances on its own. A `nextFrameTime` of -1 marks an animation that has
		// stopped.
		if (animation.playMode != SpriteDefinition.PlayMode.Manual && nextFrameTime > -1 && Time.time > nextFrameTime)
		{
			if (currentFrame + 1 >= animation.frames.Length && animation.playMode == SpriteDefinition.PlayMode.Loop)
			{
				currentFrame = 0;
				didChange = true;
			}
			else if (currentFrame + 1 < animation.frames.Length)
			{
				currentFrame++;
				didChange = true;
			}
			else if (animation.playMode == SpriteDefinition.PlayMode.Once)
			{
				spriteMan.HideSprite(sprite);
				nextFrameTime = -1;
			}
		}
		
		if (didChange)
		{
			SetFrame(currentFrame, spriteMan);
		}
		
		return didChange;
	}
	
	public void Create(SpriteManager spriteMan)
	{
		// The sprite is created showing frame 0's rectangle, with its lower-left corner given as
		// `top + height`, which matches `lowerLeftUV`.
		sprite = spriteMan.AddSprite(position, width, height, animation.frames[0].left,
			animation.frames[0].top + animation.frames[0].height, animation.frames[0].width,
			animation.frames[0].height, false);
		duration = 0;
		for (int i = 0; i < animation.frames.Length; ++i)
		{
			duration += animation.frames[i].duration;
		}
	}
	
	public void SetFrame(int frame, SpriteManager spriteMan)
	{
		currentFrame = frame;
		sprite.lowerLeftUV = animation.frames[currentFrame].lowerLeftUV(spriteMan);
		
		// Each frame schedules the next change from the current time, so a late call pushes every
		// later frame back by the same delay.
		nextFrameTime = Time.time + animation.frames[currentFrame].duration;
	}
	
	public int GetFrameFromTime(float time)
	{
		float t = time;
		int frame = -1;
		if (time >= duration)
		{
			if (animation.playMode == PlayMode.Loop)
			{
				// For looping clips, time beyond the total wraps around. For example, with
				// durations 0.1, 0.2 and 0.3 (total 0.6), a time of 0.7 becomes 0.1.
				t = time % duration;
			}
			else
			{
				frame = animation.frames.Length - 1;
			}
		}
		else if (time < 0)
		{
			frame = 0;
		}
		
		if (frame == -1)
		{
			float accum = 0;
			for (int n = 0; n < animation.frames.Length; ++n)
			{
				// Finds the first frame whose end is strictly after `t`. For example, with
				// durations 0.1, 0.2 and 0.3, `t` = 0.25 gives frame 1, and `t` = 0.1 also gives
				// frame 1, because the boundary belongs to the next frame.
				if (accum + animation.frames[n].duration > t)
				{
					frame = n;
					break;
				}
				
				accum += animation.frames[n].duration;
			}
		}
		
		return frame;
	}
	
	public void Hide()
	{
		sprite.hidden = true;
		// Hiding also deactivates the anchor object, and `Show` reverses both steps.
		position.SetActive(false);
	}
	
	public void Show()
	{
		sprite.hidden = false;
		position.SetActive(true);
	}
}
