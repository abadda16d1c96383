// Stand-in for the sprite library the game's sprite scripts drive (not the original library): a
// manager that hands out quads on its material's sprite sheet, and the sprites it hands out. The UV
// arithmetic is real; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class SpriteManager : MonoBehaviour
{
	public Material material;
	readonly List<Sprite> sprites = new List<Sprite>();
	public Bounds bounds;

	Texture Sheet { get { return material.mainTexture; } }

	/// <summary>Sheet pixels, origin at the top left, to UV coordinates, origin at the bottom left.</summary>
	public Vector2 PixelCoordToUVCoord(int x, int y)
	{
		return new Vector2(x / (float)Sheet.width, 1.0f - y / (float)Sheet.height);
	}

	public Vector2 PixelSpaceToUVSpace(int width, int height)
	{
		return new Vector2(width / (float)Sheet.width, height / (float)Sheet.height);
	}

	/// <summary>A sprite of width by height world units at the client object, showing the sheet
	/// rectangle whose lower-left pixel is (left, bottom).</summary>
	public Sprite AddSprite(GameObject client, float width, float height, int left, int bottom, int pixelWidth, int pixelHeight, bool billboarded)
	{
		var sprite = new Sprite();
		sprite.client = client;
		sprite.width = width;
		sprite.height = height;
		sprite.billboarded = billboarded;
		sprite.lowerLeftUV = PixelCoordToUVCoord(left, bottom);
		sprite.uvDimensions = PixelSpaceToUVSpace(pixelWidth, pixelHeight);
		sprite.Transform();
		sprites.Add(sprite);
		return sprite;
	}

	public void HideSprite(Sprite sprite) { sprite.hidden = true; }

	public void ShowSprite(Sprite sprite) { sprite.hidden = false; }

	/// <summary>Bounds that hold the corners of every sprite.</summary>
	public void UpdateBounds()
	{
		if (sprites.Count == 0) return;
		Vector3 min = sprites[0].corners[0], max = min;
		foreach (Sprite s in sprites)
		{
			foreach (Vector3 c in s.corners)
			{
				min = Vector3.Min(min, c);
				max = Vector3.Max(max, c);
			}
		}
		bounds = new Bounds((min + max) * 0.5f, max - min);
	}
}

public class Sprite
{
	public GameObject client;
	public float width, height;
	public bool billboarded;
	public bool hidden;
	public Vector2 lowerLeftUV;
	public Vector2 uvDimensions;
	/// <summary>Upper-left, lower-left, lower-right, upper-right, in world space.</summary>
	public Vector3[] corners = new Vector3[4];

	public Transform clientTransform { get { return client.transform; } }

	/// <summary>Places the quad's corners by the client's transform.</summary>
	public void Transform()
	{
		float w = width / 2f, h = height / 2f;
		Transform t = client.transform;
		corners[0] = t.TransformPoint(new Vector3(-w, h, 0));
		corners[1] = t.TransformPoint(new Vector3(-w, -h, 0));
		corners[2] = t.TransformPoint(new Vector3(w, -h, 0));
		corners[3] = t.TransformPoint(new Vector3(w, h, 0));
	}
}
