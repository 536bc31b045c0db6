// Stand-in for NGUI: the widgets, button, progress bar, popup list, grid and tools that src/ calls.
// NGUI's event system is not rebuilt: the player sends OnPress to a button as NGUI would.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;

	public float alpha { get { return color.a; } set { color.a = value; } }
}

public class UILabel : UIWidget
{
	public string text;
}

public class UIButton : MonoBehaviour
{
}

public class UIProgressBar : MonoBehaviour
{
	public float value;
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public string value;
}

public class UIGrid : MonoBehaviour
{
	public List<Transform> GetChildList()
	{
		List<Transform> list = new List<Transform>();
		foreach (Transform child in transform)
			list.Add(child);
		return list;
	}
}

public class UIAtlas : MonoBehaviour
{
}

public class UIFont : MonoBehaviour
{
}

public static class NGUITools
{
	public static void Destroy(Object obj) { Object.Destroy(obj); }

	/// <summary>
	/// The first active camera whose culling mask takes in the layer.
	/// </summary>
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (GameObject go in World.Objects())
			if (go.activeInHierarchy && go.GetComponent<Camera>() is Camera cam && (cam.cullingMask & (1 << layer)) != 0)
				return cam;
		return null;
	}
}
