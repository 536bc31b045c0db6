/*
 * Shakes the camera on x and y. AddShake queues named shakes. Each frame, Update puts the camera
 * back at its stored rest position, then UpdateShake advances every shake's timer and jitters the
 * camera by the strongest current intensity. A shake ramps up over its fade-in, holds, ramps down
 * over its fade-out, and is dropped once its timer passes all three. StopShake restarts matching
 * shakes as a fade-out from full intensity.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameCamera : DTMonoBehaviour
{
  List<CameraShake> m_Shakes;

  float m_fShakeIntensity;
  float m_fShakeDuration;
  float m_fShakeFadeInDuration;
  float m_fShakeFadeOutDuration;
  float m_fShakeTimer;

  Vector3 m_vPreShakeLocation;

  void Awake ()
  {
    m_Shakes = new List<CameraShake>();
    Reset();
  }

  public void Reset ()
  {
    transform.position = Vector3.zero;
    m_fShakeTimer = 0;
    m_fShakeDuration = 0;
    m_fShakeFadeInDuration = 0;
    m_fShakeFadeOutDuration = 0;

    m_Shakes.Clear();
  }

  void Update ()
  {
    // Returning to the rest position first keeps each frame's random offset from adding onto the
    // last one's.
    transform.position = m_vPreShakeLocation;
    m_vPreShakeLocation = transform.position;

    UpdateShake(Time.deltaTime);
  }

  public void UpdateShake (float fDeltaTime)
  {
    float fMaxIntensity = 0;

    for (int shakeIndex = 0; shakeIndex < m_Shakes.Count; shakeIndex++)
    {
      CameraShake shake = m_Shakes[shakeIndex];

      float fIntensity = 0;

      // A duration of -1 marks an endless shake: full intensity, no timer advance and never
      // removed here, until StopShake turns it into a finite fade-out.
      if (shake.m_fShakeDuration == -1)
      {
        fIntensity = shake.m_fShakeIntensity;
      }
      else
      {
        if (shake.m_fShakeTimer < shake.m_fShakeFadeInDuration + shake.m_fShakeDuration + shake.m_fShakeFadeOutDuration)
        {
          if (shake.m_fShakeTimer < shake.m_fShakeFadeInDuration)
          {
            fIntensity = ((shake.m_fShakeTimer/shake.m_fShakeFadeInDuration) * shake.m_fShakeIntensity);
          }
          else if (shake.m_fShakeTimer > (shake.m_fShakeFadeInDuration + shake.m_fShakeDuration))
          {
            // Linear ramp from full to zero, reached only with a positive fade-out. With fade-in
            // 0.2, duration 1, fade-out 0.5 and timer 1.45: 1 + (1 - 1.25)/0.5 = 0.5, so half
            // intensity.
            fIntensity = ((1+((shake.m_fShakeDuration - (shake.m_fShakeTimer - shake.m_fShakeFadeInDuration))/shake.m_fShakeFadeOutDuration) ) * shake.m_fShakeIntensity);
          }
          else
          {
            fIntensity = shake.m_fShakeIntensity;
          }

          shake.m_fShakeTimer += fDeltaTime;
        }
        else
        {
          m_Shakes.RemoveAt(shakeIndex);
          // Step back so the entry that slid into this index is not skipped.
          shakeIndex--;
        }
      }

      if (fIntensity > fMaxIntensity)
      {
        fMaxIntensity = fIntensity;
      }
    }

    if (fMaxIntensity > 0)
    {
      // Overlapping shakes don't add; the strongest sets the jitter, a random offset in
      // [-intensity, intensity] on x and y.
      transform.position = new Vector3(transform.position.x + (Random.value*2-1)*fMaxIntensity, transform.position.y + (Random.value*2-1)*fMaxIntensity, transform.position.z);
    }
  }

  public CameraShake AddShake (string szName, float fIntensity, float fFadeInDuration, float fDuration, float fFadeOutDuration)
  {
    CameraShake shake = new CameraShake();

    shake.m_szShakeName = szName;
    shake.m_fShakeIntensity = fIntensity;
    shake.m_fShakeDuration = fDuration;
    shake.m_fShakeFadeInDuration = fFadeInDuration;
    shake.m_fShakeFadeOutDuration = fFadeOutDuration;
    shake.m_fShakeTimer = 0;

    m_Shakes.Add(shake);

    return shake;
  }

  public void StopShake (string szName, float fFadeOutDuration)
  {
    for (int shakeIndex = 0; shakeIndex < m_Shakes.Count; shakeIndex++)
    {
      CameraShake shake = m_Shakes[shakeIndex];

      // Names are not unique, so every shake with this name is restarted.
      if (shake.m_szShakeName == szName)
      {
        shake.m_fShakeDuration = 0;
        shake.m_fShakeFadeInDuration = 0;
        shake.m_fShakeFadeOutDuration = fFadeOutDuration;
        shake.m_fShakeTimer = 0;
      }
    }
  }
}
