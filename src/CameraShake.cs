/*
 * Plain data for one named camera shake: its strength, its durations and a running timer.
 */
using UnityEngine;

public class CameraShake
{
	public string m_szShakeName;
	public float m_fShakeIntensity;
	public float m_fShakeDuration;
	public float m_fShakeFadeInDuration;
	public float m_fShakeFadeOutDuration;
	public float m_fShakeTimer;
}
