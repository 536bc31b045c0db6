/*
 * Uses the SpeedMeter animation as a gauge, frozen at a fraction of its length.
 */
using UnityEngine;

public class SpeedMeter : DTMonoBehaviour
{
  DTFlashAnimator m_Animator;

  float m_fAnimDuration;

  void Awake ()
  {
    m_Animator = GetComponent<DTFlashAnimator>();
  }

  void Start ()
  {
    m_fAnimDuration = (m_Animator.GetAnim("SpeedMeter").m_fDuration / 30);
  }

  public void SetSpeedRatio (float fRatio)
  {
    // Before Start the duration is 0, so every ratio seeks to the beginning.
    m_Animator.PlayAnim("SpeedMeter", false, fRatio*m_fAnimDuration);
    m_Animator.m_fAnimSpeed = 0;
  }
}
