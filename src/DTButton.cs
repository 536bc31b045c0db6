/*
 * Passes this object's hover, press and drag callbacks to the game's mouse handlers. Dragging over
 * or out counts as hovering.
 */
using UnityEngine;

public class DTButton : MonoBehaviour
{
	void OnHover(bool isOver)
	{
		if (isOver)
			Game.Instance.OnMouseOver(gameObject);
		else
			Game.Instance.OnMouseOut(gameObject);
	}
	
	void OnPress(bool pressed)
	{
		if (pressed)
			Game.Instance.OnMouseDown(gameObject);
		else
			Game.Instance.OnMouseUp(gameObject);
	}
	
	void OnDragOver(GameObject go)
	{
		Game.Instance.OnMouseOver(gameObject);
	}
	
	void OnDragOut(GameObject go)
	{
		Game.Instance.OnMouseOut(gameObject);
	}
}
