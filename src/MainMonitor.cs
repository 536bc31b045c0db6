/*
 * Drives a monitor with two animators: its own for drop, lift and idle motion, and a screen
 * animator whose end events decide what shows next. A criteria change plays a transition, then the
 * colour animation for that criteria, replayed each time a screen animation ends. Laugh, scream
 * and neutral animations also hand back to that colour. Die switches the end path to looping idle
 * until Drop or InstantDrop clears the dead flag.
 */
using UnityEngine;

public class MainMonitor : DTMonoBehaviour
{
  public DTFlashAnimator m_MainScreen;
  public AudioSource m_LaughSound;
  public AudioSource m_ScreamSound;
  public AudioClip m_DropSound;
  public AudioClip m_LiftSound;

  int m_iCriteria;

  string m_szScreenAnim;

  bool m_bDead;

  DTFlashAnimator m_Animator;
  string m_szAnim;

  void Awake ()
  {
    m_Animator = GetComponent<DTFlashAnimator>();
    // Only the screen animator is subscribed, so OnAnimEnded follows screen animations only.
    m_MainScreen.AddEventListener(DTFlashAnimator.Event_AnimEnded, this);
  }

  public void SetCriteria (int iCriteria)
  {
    m_iCriteria = iCriteria;
    PlayScreenAnim("monitorscreen_Transition");
  }

  /// <summary>
  /// A criteria value matching none of the six constants plays nothing.
  /// </summary>
  public void PlayCriteriaAnim ()
  {
    if (m_iCriteria == Game.Criteria_Orange)
    {
      PlayScreenAnim("monitorscreen_Orange");
    }
    else if (m_iCriteria == Game.Criteria_Green)
    {
      PlayScreenAnim("monitorscreen_Green");
    }
    else if (m_iCriteria == Game.Criteria_Brown)
    {
      PlayScreenAnim("monitorscreen_Brown");
    }
    else if (m_iCriteria == Game.Criteria_Yellow)
    {
      PlayScreenAnim("monitorscreen_Yellow");
    }
    else if (m_iCriteria == Game.Criteria_Red)
    {
      PlayScreenAnim("monitorscreen_Red");
    }
    else if (m_iCriteria == Game.Criteria_White)
    {
      PlayScreenAnim("monitorscreen_White");
    }
  }

  void PlayAnim (string szAnim)
  {
    m_szAnim = szAnim;
    m_Animator.PlayAnim(szAnim);
  }

  public void PlayScreenAnim (string szAnim)
  {
    m_szScreenAnim = szAnim;
    m_MainScreen.PlayAnim(m_szScreenAnim);
  }

  public override void OnEvent (DTEvent evt)
  {
    string szName = evt.GetName();
    if (szName == DTFlashAnimator.Event_AnimEnded)
    {
      OnAnimEnded();
    }
  }

  public void OnAnimEnded ()
  {
    // Once idle, or after Die, the screen keeps replaying idle; any other finished animation hands
    // back to the criteria colour.
    if (m_szScreenAnim == "monitorscreen_Idle" || m_bDead)
    {
      PlayScreenAnim("monitorscreen_Idle");
    }
    else
    {
      PlayCriteriaAnim();
    }
  }

  public void HideCriteria ()
  {
    PlayScreenAnim("monitorscreen_Neutral");
  }

  public void Drop ()
  {
    PlayAnim("monitor_drop");
    m_bDead = false;

    Game.Instance.PlaySFX(m_DropSound);
  }

  public void InstantDrop ()
  {
    PlayAnim("monitor_idle");
    m_bDead = false;
  }

  public void Lift ()
  {
    PlayAnim("monitor_lift");

    Game.Instance.PlaySFX(m_LiftSound);
  }

  public void Scream ()
  {
    PlayScreenAnim("monitorscreen_Angry");

    // Volume follows the player's sound setting at each play, so a muted player hears nothing
    // while the clip still runs; the laugh is stopped so only one voice sounds.
    m_ScreamSound.volume = (PlayerInfo.GetInstance().m_bSound) ? 1 : 0;
    m_ScreamSound.Play();
    m_LaughSound.Stop();
  }

  public void Die ()
  {
    PlayScreenAnim("monitorscreen_Angry");

    m_ScreamSound.volume = (PlayerInfo.GetInstance().m_bSound) ? 1 : 0;
    m_ScreamSound.Play();
    m_LaughSound.Stop();

    m_bDead = true;
  }

  public void Laugh ()
  {
    PlayScreenAnim("monitorscreen_Happy");

    m_LaughSound.volume = (PlayerInfo.GetInstance().m_bSound) ? 1 : 0;
    m_LaughSound.Play();
    m_ScreamSound.Stop();
  }
}
