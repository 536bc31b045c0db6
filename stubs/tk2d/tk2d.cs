// Stand-in for 2D Toolkit (tk2d): the sprite's colour, the sprite animator and the platform setting
// that src/ calls.
using UnityEngine;

public class tk2dSprite : MonoBehaviour
{
	public Color color = Color.white;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
}

public static class tk2dSystem
{
	public static string CurrentPlatform;
}
