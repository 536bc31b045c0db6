/*
 * When triggered, plays the pipe's steam animation and its steam sound through
 * Game.Instance.PlaySFX.
 */
using UnityEngine;

public class Pipe : DTMonoBehaviour
{
  public AudioClip m_SteamSound;
  DTFlashAnimator m_Animator;

  void Awake ()
  {
    m_Animator = GetComponent<DTFlashAnimator>();
  }

  public void Trigger ()
  {
    m_Animator.PlayAnim("pipe_steam");
    Game.Instance.PlaySFX(m_SteamSound);
  }
}
