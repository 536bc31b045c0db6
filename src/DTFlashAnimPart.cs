/*
 * Caches what the animator needs to pose a part each frame: its transform, an optional child
 * sprite's mesh with its rest vertices and colours, the composed matrix and colour, and any nested
 * animator.
 */
using UnityEngine;

public class DTFlashAnimPart : MonoBehaviour
{
	[System.NonSerialized]
	public Transform		m_Transform;
	[System.NonSerialized]
	public tk2dSprite		m_Sprite;
	[System.NonSerialized]
	public Mesh				m_Mesh;
	[System.NonSerialized]
	public Vector3[]		m_Vertices;
	[System.NonSerialized]
	public Color[]			m_Colors;
	[System.NonSerialized]
	public Matrix4x4		m_mTransformMatrix;
	[System.NonSerialized]
	public Color			m_Color = new Color(1, 1, 1, 1);
	[System.NonSerialized]
	public Vector2			m_vScale = Vector2.one;
	[System.NonSerialized]
	public DTFlashAnimator	m_Animator;
	
	void Awake()
	{
		Init();
	}
	
	public void Init()
	{
		m_Transform = transform;

		// sprite
		Transform child = transform.Find("Sprite");
		if(child)
		{
			m_Sprite = transform.Find("Sprite").GetComponent<tk2dSprite>();
			m_Mesh = m_Sprite.GetComponent<MeshFilter>().mesh;
			// Rest vertices are kept so each frame's matrix is applied to the original pose rather
			// than to the last frame's result.
			m_Vertices = m_Mesh.vertices;
			m_Colors = m_Mesh.colors;
		}

		// animator
		m_Animator = GetComponent<DTFlashAnimator>();
	}
}
