// Small working replacement of the 2D Toolkit plug-in (tk2d), written from the game's calls: sprites keep
// their name, colour, scale and sorting order; art is a blank placeholder of one unit square. Not tk2d's code.
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dSprite : MonoBehaviour
{
	public string spriteName;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public int SortingOrder;

	public tk2dSpriteDefinition CurrentSprite { get { return new tk2dSpriteDefinition { name = spriteName }; } }

	public void SetSprite(string name) { spriteName = name; }

	/// <summary>The placeholder is one unit square, times scale.</summary>
	public Bounds GetBounds() { return new Bounds(Vector3.zero, new Vector3(scale.x, scale.y, scale.z)); }
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text;
}

public class tk2dCamera : MonoBehaviour { }
