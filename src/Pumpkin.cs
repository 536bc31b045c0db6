/*
 * A crushable pumpkin that plays animations on its own animator and may carry one other pumpkin
 * stacked on top. ResetPumpkin returns it to idle with all per-run flags cleared. DoCrushHit
 * explodes the top of the stack first, or both on a super crush, and marks the pumpkin as tried,
 * so CanBeCrushed refuses further hits until the next reset. Idle and flash animations loop back
 * to idle when they end; other animations are not replayed.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pumpkin : DTMonoBehaviour
{
  [System.NonSerialized]
  public bool m_bCheckedFailure = false;

  [System.NonSerialized]
  public bool m_bCheckedActive = false;

  [System.NonSerialized]
  public bool m_bPossessed = false;

  [System.NonSerialized]
  public bool m_bScanned = false;

  [System.NonSerialized]
  public bool m_bMoving;

  public List<AudioClip> m_CrushSounds;

  public GameObject m_StackAnchor;

  [System.NonSerialized]
  public bool m_bCrushed = false;

  [System.NonSerialized]
  public bool m_bTriedCrushing = false;

  public string m_szIdleAnim;
  public List<string> m_szExplodeAnims;
  public string m_szFlashAnim;

  [System.NonSerialized]
  public bool m_bStackMode;
  Pumpkin m_StackedPumpkin;

  [System.NonSerialized]
  public string m_MCClass;

  DTFlashAnimator m_Animator;
  string m_szAnim;

  protected virtual void Awake ()
  {
    m_Animator = GetComponent<DTFlashAnimator>();
    m_Animator.AddEventListener(DTFlashAnimator.Event_AnimEnded, this);
  }

  public void Init (string szClass)
  {
    m_MCClass = szClass;
    ResetPumpkin();
  }

  public virtual void ResetPumpkin ()
  {
    PlayAnim(m_szIdleAnim);
    m_bCrushed = false;
    m_bTriedCrushing = false;
    m_bCheckedFailure = false;
    m_bCheckedActive = false;
    m_bScanned = false;
    m_bStackMode = false;
    m_bMoving = true;
    m_StackedPumpkin = null;
  }

  void Update ()
  {
  }

  public virtual bool CanBeCrushed ()
  {
    return !m_bCrushed && !m_bTriedCrushing;
  }

  public void DoCrushHit (bool bSuperCrush)
  {
    // With nothing stacked, or on a super crush, this pumpkin explodes itself.
    if (bSuperCrush || m_StackedPumpkin == null)
    {
      PlayAnim(m_szExplodeAnims[Maths.RandomInt(m_szExplodeAnims.Count)]);
      Game.Instance.PlaySFX(m_CrushSounds[Maths.RandomInt(m_CrushSounds.Count)]);
    }

    bool bCrushedAny = (m_StackedPumpkin != null);
    if (m_StackedPumpkin != null)
    {
      m_StackedPumpkin.PlayAnim(m_szExplodeAnims[Maths.RandomInt(m_szExplodeAnims.Count)]);
      Game.Instance.PlaySFX(m_CrushSounds[Maths.RandomInt(m_CrushSounds.Count)]);
      m_StackedPumpkin = null;
    }

    m_bTriedCrushing = true;
    // Three outcomes: with no stack, crushed is true; a normal hit on a stack removes only the top
    // pumpkin and leaves this one uncrushed; a super crush with a stack explodes both and sets
    // crushed true. Tried is set in every case.
    m_bCrushed = !bCrushedAny || bSuperCrush;
  }

  public override void OnEvent (DTEvent evt)
  {
    string szName = evt.GetName();
    if (szName == DTFlashAnimator.Event_AnimEnded)
    {
      OnAnimEnded();
    }
  }

  protected virtual void OnAnimEnded ()
  {
    if (m_szAnim == m_szIdleAnim || m_szAnim == m_szFlashAnim)
    {
      PlayAnim(m_szIdleAnim);
    }
  }

  public float GetStackHeight ()
  {
    // Vertical offset from the pumpkin's origin to its stack anchor; positive when the anchor is
    // above.
    return (m_StackAnchor.transform.position.y - transform.position.y);
  }

  public void SetStackedPumpkin (Pumpkin pumpkin)
  {
    m_StackedPumpkin = pumpkin;
  }

  public void PlayAnim (string szAnim)
  {
    m_szAnim = szAnim;
    m_Animator.PlayAnim(szAnim);
  }

  public void Flash ()
  {
    m_Animator.PlayAnim(m_szFlashAnim);
    if (m_StackedPumpkin != null)
    {
      m_StackedPumpkin.PlayAnim(m_StackedPumpkin.m_szFlashAnim);
    }
  }
}
