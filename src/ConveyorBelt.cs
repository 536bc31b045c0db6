using UnityEngine;

public class ConveyorBelt : DTMonoBehaviour
{
	private DTFlashAnimator m_Animator;
	public float SpeedRatio = 0.1f;

	// Use this for initialization
	void Awake ()
	{
		// Fetched in Awake so SetSpeedRatio works from other objects' Start.
		m_Animator = GetComponent<DTFlashAnimator>();	
	}
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	public void SetSpeedRatio(float fSpeed)
	{
	    // With the default 0.1, speed 5 plays the belt at 0.5.
	    m_Animator.m_fAnimSpeed = fSpeed * SpeedRatio;
	}
}
