/*
 * Sets the sibling DTFlashAnimator's speed from a ratio: a ratio of 0 gives speed 1, and 1 gives
 * 11.
 */
using UnityEngine;

public class Engine : DTMonoBehaviour {
	private DTFlashAnimator m_Animator;
	
	void Awake()
	{
		m_Animator = GetComponent<DTFlashAnimator>();
	}
	
	public void SetSpeedRatio( float fRatio )
	{
		m_Animator.m_fAnimSpeed = 1 + fRatio * 10;
	}
	
}
