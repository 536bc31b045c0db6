/*
 * A pumpkin that stops moving while its edge explosion plays and starts moving again when any of
 * its animations ends.
 */
using UnityEngine;

public class PumpkinBomb : Pumpkin
{
  public AudioClip m_EdgeExplosionSound;

  protected override void Awake ()
  {
    base.Awake();
  }

  public void DoEdgeBoom ()
  {
    m_bMoving = false;

    Game.Instance.PlaySFX(m_EdgeExplosionSound);
    PlayAnim("pumpkinbomb_edgeboom");
  }

  protected override void OnAnimEnded ()
  {
    base.OnAnimEnded();

    m_bMoving = true;
  }
}
