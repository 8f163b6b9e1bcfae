// Stand-in for 2D Toolkit (tk2d): sprites, text meshes and UI items, only the members the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color { get; set; }
	public Vector3 scale { get; set; }
	public tk2dSpriteCollectionData Collection { get; set; }
	public void SetSprite(string spriteName) { throw new NotImplementedException("issue 3"); }
	public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName) { throw new NotImplementedException("issue 3"); }
	public Bounds GetBounds() { throw new NotImplementedException("issue 3"); }
	public void MakePixelPerfect() { throw new NotImplementedException("issue 3"); }
}

public class tk2dSprite : tk2dBaseSprite
{
	public static GameObject CreateFromTexture(Texture texture, tk2dSpriteCollectionSize size, Rect region, Vector2 anchor) { throw new NotImplementedException("issue 3"); }
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	public Rect ClipRect { get; set; }
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
	public int GetSpriteIdByName(string name, int defaultValue) { throw new NotImplementedException("issue 3"); }
}

public class tk2dSpriteCollectionSize
{
	public static tk2dSpriteCollectionSize ForResolution(float orthoSize, float width, float height) { throw new NotImplementedException("issue 3"); }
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
	public tk2dSpriteAnimation Library { get; set; }
	public void Play(string name) { throw new NotImplementedException("issue 3"); }
	public void Stop() { throw new NotImplementedException("issue 3"); }
}

public class tk2dFontData : MonoBehaviour
{
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text { get; set; }
	public Vector3 scale { get; set; }
	public Color color { get; set; }
	public Color color2 { get; set; }
	public bool useGradient { get; set; }
	public tk2dFontData font { get; set; }
	public void Commit() { throw new NotImplementedException("issue 3"); }
}

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnClick;
}

public class tk2dUIToggleButton : MonoBehaviour
{
	public bool IsOn { get; set; }
	public event Action<tk2dUIToggleButton> OnToggle;
}

public class tk2dUIProgressBar : MonoBehaviour
{
	public float Value { get; set; }
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public GameObject contentContainer;
	public float ContentLength { get; set; }
	public float MeasureContentLength() { throw new NotImplementedException("issue 3"); }
	public void SetScrollPercentWithoutEvent(float newScrollPercent) { throw new NotImplementedException("issue 3"); }
}

public class tk2dUIManager : MonoBehaviour
{
	public static tk2dUIManager Instance { get; set; }
	public Camera UICamera { get; set; }
}

public class tk2dCamera : MonoBehaviour
{
	public static tk2dCamera Instance { get; set; }
}

