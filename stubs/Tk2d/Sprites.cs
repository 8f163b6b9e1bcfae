// Stand-in for 2D Toolkit (tk2d) sprites, collections and animators: they keep their values and draw nothing.
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	Color spriteColor = Color.white;
	Vector3 spriteScale = Vector3.one;
	tk2dSpriteCollectionData collection;

	public Color color { get { return spriteColor; } set { spriteColor = value; } }
	public Vector3 scale { get { return spriteScale; } set { spriteScale = value; } }
	static tk2dSpriteCollectionData defaultCollection;

	// Every sprite belongs to a collection: one not given one gets a shared blank collection.
	public tk2dSpriteCollectionData Collection
	{
		get
		{
			if (collection == null)
			{
				if (defaultCollection == null)
				{
					GameObject go = new GameObject("tk2dSpriteCollection");
					DontDestroyOnLoad(go);
					defaultCollection = go.AddComponent<tk2dSpriteCollectionData>();
				}
				collection = defaultCollection;
			}
			return collection;
		}
		set { collection = value; }
	}
	public void SetSprite(string spriteName) { }

	public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		collection = newCollection;
	}

	// Art is blank: every sprite is 100 x 100 units before scaling.
	public Bounds GetBounds() { return new Bounds(Vector3.Scale(new Vector3(100, 100, 0), spriteScale)); }
	public void MakePixelPerfect() { }
}

public class tk2dSprite : tk2dBaseSprite
{
	public static GameObject CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor)
	{
		GameObject go = new GameObject("tk2dSpriteFromTexture");
		go.AddComponent<tk2dSprite>().SetSprite(go.AddComponent<tk2dSpriteCollectionData>(), "texture");
		return go;
	}
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	Rect clipRect = new Rect(0, 0, 1, 1);
	public Rect ClipRect { get { return clipRect; } set { clipRect = value; } }
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	readonly System.Collections.Generic.Dictionary<string, int> ids = new System.Collections.Generic.Dictionary<string, int>();

	// Art is blank, so any sprite name is known: each name gets its own id.
	public int GetSpriteIdByName(string name, int defaultValue)
	{
		if (string.IsNullOrEmpty(name)) return defaultValue;
		int id;
		if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count;
		return id;
	}
}

public class tk2dSpriteCollectionSize
{
	public static tk2dSpriteCollectionSize ForResolution(float orthoSize, float width, float height) { return new tk2dSpriteCollectionSize(); }
}

public class tk2dSpriteAnimationClip
{
	public string name;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	tk2dSpriteAnimation library;
	public tk2dSpriteAnimation Library { get { return library; } set { library = value; } }
	public void Play(string name) { }
	public void Stop() { }
}
