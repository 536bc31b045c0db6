/*
 * Plays named flash animations on the red light's animator; ResetFlash replaces whatever flash is
 * running with the idle animation.
 */
using UnityEngine;

public class RedLight : DTMonoBehaviour
{
  DTFlashAnimator m_Animator;

  void Awake ()
  {
    m_Animator = GetComponent<DTFlashAnimator>();
  }

  public void DoFlash ()
  {
    m_Animator.PlayAnim("redlight_Flash");
  }

  public void DoLongFlash ()
  {
    m_Animator.PlayAnim("redlight_LongFlash");
  }

  public void DoVeryLongFlash ()
  {
    m_Animator.PlayAnim("redlight_VeryLongFlash");
  }

  public void DoEndlessFlash ()
  {
    // The only call here that passes true as the second argument.
    m_Animator.PlayAnim("redlight_EndlessFlash", true);
  }

  public void ResetFlash ()
  {
    m_Animator.PlayAnim("redlight_Idle");
  }
}
