/*
 * Creates each sprite definition via spriteMan at Start, then advances every one a frame each
 * Update.
 */
using System;
using UnityEngine;

public class AnimPlayer: MonoBehaviour
{
	public SpriteManager spriteMan;
   
    public SpriteDefinition[] sprites;
	
	public bool randomizeStartFrame = true;

	
	void Start( )
	{
		CreateSprites();
	}

    void CreateSprites( )
    {
		for (int i=0; i<sprites.Length; i++)
		{
			sprites[i].Create(spriteMan);
			// Random.Range with ints excludes the max, so the frame stays below FrameCount.
			if( randomizeStartFrame )
				sprites[i].SetFrame( UnityEngine.Random.Range(0, sprites[i].FrameCount), spriteMan );
		}
    }
	
    void Update( )
    {
		for (int i=0; i<sprites.Length; i++)
		   sprites[i].FrameAdvance(spriteMan);
	}
}
