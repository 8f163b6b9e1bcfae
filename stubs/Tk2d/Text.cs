// Stand-in for 2D Toolkit (tk2d) text meshes and fonts: Commit hands the text to the host's output.
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
}

[RequireComponent(typeof(Renderer))]
public class tk2dTextMesh : MonoBehaviour
{
	string meshText = "";
	Vector3 meshScale = Vector3.one;
	Color meshColor = Color.white, meshColor2 = Color.white;
	bool gradient;
	tk2dFontData meshFont;

	public string text { get { return meshText; } set { meshText = value; } }
	public Vector3 scale { get { return meshScale; } set { meshScale = value; } }
	public Color color { get { return meshColor; } set { meshColor = value; } }
	public Color color2 { get { return meshColor2; } set { meshColor2 = value; } }
	public bool useGradient { get { return gradient; } set { gradient = value; } }
	public tk2dFontData font { get { return meshFont; } set { meshFont = value; } }
	/// <summary>
	/// No mesh is built here, unlike tk2d; the written line leaves out scale, colors and font.
	/// </summary>
	public void Commit() { EngineHost.Write("text " + EngineHost.PathOf(gameObject) + ": " + meshText); }
}
