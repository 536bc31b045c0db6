/*
 * Holds one parsed key frame: its frame time, target part name, offset, position, skew, scale,
 * alpha, brightness, tween flag and event names.
 */
using UnityEngine;
using System.Collections.Generic;

public class DTFlashAnimKeyFrame : ScriptableObject
{
	public float			m_fTime;
	public string			m_szObjectName = string.Empty;
	public float			m_fTransformX;
	public float			m_fTransformY;
	public float			m_fPosX;
	public float			m_fPosY;
	public float			m_fSkewX;
	public float			m_fSkewY;
	public float			m_fScaleX;
	public float			m_fScaleY;
	public float			m_fAlpha;
	public float			m_fBrightness;
	public bool				m_bTween;
	public List<string>		m_Events;
}
