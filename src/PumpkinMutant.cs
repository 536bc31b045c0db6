/*
 * A pumpkin that cannot be crushed once it starts morphing. After the morph animation ends, it
 * loops its walk animation and Update slides it left each frame until ResetPumpkin clears the
 * morph flags.
 */
using UnityEngine;
using System.Collections.Generic;

public class PumpkinMutant : Pumpkin
{
  public string m_szMorphAnim;
  public string m_szWalkAnim;

  bool m_bMorphed = false;
  bool m_bMorphing = false;

  public List<AudioClip> m_HitSounds;

  static float MoveSpeed = 70;

  protected override void Awake ()
  {
    base.Awake();
  }

  public override void ResetPumpkin ()
  {
    base.ResetPumpkin();

    m_bMorphed = false;
    m_bMorphing = false;
  }

  public override bool CanBeCrushed ()
  {
    if (m_bMorphing || m_bMorphed)
      return false;

    return base.CanBeCrushed();
  }

  public void Morph ()
  {
    Game.Instance.PlaySFX(m_CrushSounds[Maths.RandomInt(m_CrushSounds.Count)]);
    Game.Instance.PlaySFX(m_HitSounds[Maths.RandomInt(m_HitSounds.Count)]);

    m_bMorphing = true;
    PlayAnim(m_szMorphAnim);
  }

  void Update ()
  {
    if (m_bMorphed)
    {
      // Scaled by frame time: at 70 units per second and a 1/60 s frame it moves about 1.17 units.
      transform.position = new Vector3(transform.position.x - MoveSpeed*Time.deltaTime, transform.position.y, transform.position.z);
    }
  }

  protected override void OnAnimEnded ()
  {
    if (m_bMorphing)
    {
      m_bMorphed = true;
      m_bMorphing = false;

      PlayAnim(m_szWalkAnim);
    }
    else if (m_bMorphed)
    {
      PlayAnim(m_szWalkAnim);
    }

    // Base handling still runs, so idle and flash names loop as they do for any pumpkin.
    base.OnAnimEnded();
  }
}
