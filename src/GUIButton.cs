/*
 * Base for on-screen buttons. Start scales the size and offset set in the editor from an 800x480
 * reference to the current screen, builds a hit rectangle centred on the transform position plus
 * the offset, registers it with InputManager, and then calls the virtual Setup. Subclasses react
 * through Press and Release.
 */
using UnityEngine;

public class GUIButton : MonoBehaviour {

	public float width;
	public float height;
	public float offsetX;
	public float offsetY;
	
	private float originalWidth;
	private float originalHeight;
	private float originalOffsetX;
	private float originalOffsetY;
	private Rect hitRect;
	
	// Use this for initialization
	void Start () {
		// Scaling always starts from the values set in the editor, kept here.
		originalWidth = width;
		originalHeight = height;
		originalOffsetX = offsetX;
		originalOffsetY = offsetY;
		
		// On a 1600x960 screen both factors are 2, so a width of 100 becomes 200 and an x offset
		// of 10 becomes 20.
		float xScale = Screen.width/800.0f;
        float yScale = Screen.height/480.0f;
		
		width = originalWidth * xScale;
		height = originalHeight * yScale;
		offsetX = originalOffsetX * xScale;
		offsetY = originalOffsetY * yScale;
		
		// The transform position is read as the button's centre in the same coordinates as the hit
		// rectangle.
		float x = transform.position.x-width/2.0f + offsetX;
		float y = transform.position.y-height/2.0f + offsetY;
		hitRect.x = x;
		hitRect.y = y;
		hitRect.width = width;
		hitRect.height = height;
		
		RegisterButton();
		Setup();
	}
	
	public void RegisterButton()
	{
		InputManager input = InputManager.Instance;
		input.RegisterUIButton(this, hitRect);
	}
	
	public void UnregisterButton()
	{
		InputManager input = InputManager.Instance;
		input.UnregisterUIButton(this);
	}
	
	public virtual void Setup()
	{
	}
	
	public virtual void Press(InputManager.KeyEventType type)
	{
	}
	
	public virtual void Release(bool touchCameUp)
	{
	}

	public bool Enabled
	{
		get
		{
			return gameObject.activeInHierarchy;
		}
	}
}
